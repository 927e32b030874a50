// Stand-in for the DevExpress class DevExpress.Data.Controls.ExpressionEditor.ParameterInfo.
using System;
using System.Collections.Generic;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Controls.ExpressionEditor {
	public class ParameterInfo {
		public ParameterInfo(IParameter parameter) : this(parameter.Name, parameter.Type) {
		}
		public ParameterInfo(string name, Type type) {
			Name = name;
			Type = type;
		}
		public string Name { get; private set; }
		public Type Type { get; private set; }
	}

	public class ColumnInfo {
		public ColumnInfo(string name, Type type) {
			Name = name;
			Type = type;
		}
		public string Name { get; private set; }
		public Type Type { get; private set; }
	}

	public class ExpressionEditorContext {
		public ExpressionEditorContext() {
			Parameters = new List<ParameterInfo>();
			Columns = new List<ColumnInfo>();
		}
		public List<ParameterInfo> Parameters { get; private set; }
		public List<ColumnInfo> Columns { get; private set; }
		public bool ShowFunctions { get; set; }
		public bool ShowOperators { get; set; }
		public bool ShowColumns { get; set; }
	}
}
