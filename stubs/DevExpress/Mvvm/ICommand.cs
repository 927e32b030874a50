// Stand-in for the DevExpress interface DevExpress.Mvvm.ICommand.
using System.Windows.Input;

namespace DevExpress.Mvvm {
	public interface ICommand<T> : ICommand {
		void Execute(T param);
		bool CanExecute(T param);
	}
}
