// Stand-in for the DevExpress class DevExpress.Mvvm.DataAnnotations.CommandAttribute.
using System;

namespace DevExpress.Mvvm.DataAnnotations {
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute {
		public CommandAttribute() : this(true) {
		}
		public CommandAttribute(bool isCommand) {
			IsCommand = isCommand;
		}
		public bool IsCommand { get; private set; }
		public string Name { get; set; }
		public string CanExecuteMethodName { get; set; }
		public bool UseCommandManager { get; set; } = true;
	}
}
