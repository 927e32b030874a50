// Stand-in for the DevExpress class DevExpress.Xpf.Utils.Themes.ThemeKeyExtensionGeneric.
using System;
using System.Windows;
using System.Windows.Markup;
using DevExpress.Mvvm.Native;

namespace DevExpress.Xpf.Utils.Themes {
	public abstract class ThemeKeyExtensionGeneric : MarkupExtension {
		public string ThemeName { get; set; }
		public abstract object ResourceKeyObject { get; }
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		public override bool Equals(object obj) {
			var other = obj as ThemeKeyExtensionGeneric;
			return other != null && other.GetType() == GetType() && Equals(other.ResourceKeyObject, ResourceKeyObject) && other.ThemeName == ThemeName;
		}
		public override int GetHashCode() {
			return (ResourceKeyObject == null ? 0 : ResourceKeyObject.GetHashCode()) ^ GetType().GetHashCode();
		}
	}

	public abstract class ThemeKeyExtensionBase<T> : ThemeKeyExtensionGeneric {
		public T ResourceKey { get; set; }
		public override object ResourceKeyObject { get { return ResourceKey; } }
	}
}
