/*
 * Wraps the given templates in selectable items for a multi-select list, with commands that tick
 * or clear every item at once.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using System.Collections.ObjectModel;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Framework;

	public sealed class TemplateSelectionViewModel : ViewModelBase
	{
		private readonly ObservableCollection<SelectableObject<TemplateInfo>> templates;
		private ICommand selectAllCommand;
		private ICommand selectNoneCommand;

		public TemplateSelectionViewModel(IEnumerable<TemplateInfo> availableTemplates)
		{
			// The input is enumerated once here, so later changes to the source are not reflected,
			// and a null source makes Select throw ArgumentNullException.
			this.templates = new ObservableCollection<SelectableObject<TemplateInfo>>(availableTemplates.Select(t => new SelectableObject<TemplateInfo>(t)));
			this.Templates = new ReadOnlyObservableCollection<SelectableObject<TemplateInfo>>(this.templates);
		}

		public ReadOnlyObservableCollection<SelectableObject<TemplateInfo>> Templates { get; private set; }

		/// <summary>
		/// Both commands are created on first access and then reused.
		/// </summary>
		public ICommand SelectAllCommand => this.selectAllCommand ?? (this.selectAllCommand = new RelayCommand(this.SelectAll));

		public ICommand SelectNoneCommand => this.selectNoneCommand ?? (this.selectNoneCommand = new RelayCommand(this.SelectNone));


		private void SelectAll(object parameter)
		{
			foreach (var templates in this.Templates)
				templates.IsSelected = true;
		}

		private void SelectNone(object parameter)
		{
			foreach (var templates in this.Templates)
				templates.IsSelected = false;
		}
	}
}
