// Stand-in for the DevExpress interface DevExpress.Mvvm.UI.Native.ViewGenerator.Model.IModelItem.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.UI.Native.ViewGenerator.Model {
	public interface IModelItem {
		string Name { get; set; }
		Type ItemType { get; }
		IModelItem Parent { get; }
		IModelPropertyCollection Properties { get; }
		IModelEditingContext Context { get; }
		object GetCurrentValue();
		IModelEditingScope BeginEdit(string description);
	}

	public interface IModelProperty {
		string Name { get; }
		bool IsReadOnly { get; }
		IModelItem Value { get; }
		IModelItemCollection Collection { get; }
		void SetValue(object value);
		void ClearValue();
	}

	public interface IModelPropertyCollection {
		IModelProperty this[string propertyName] { get; }
		IModelProperty Find(string propertyName);
	}

	public interface IModelItemCollection : IEnumerable<IModelItem> {
		IModelItem Add(object value);
		void Clear();
	}

	public interface IModelEditingScope : IDisposable {
		void Update();
		void Complete();
		void Revert();
	}

	public interface IModelEditingContext {
		IModelItem CreateItem(Type itemType);
	}
}
