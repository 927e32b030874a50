/*
 * Backs the dialog that creates a template in a given category. It lists the existing template
 * files a new one can be based on, and it holds the chosen name, base template and inheritance
 * flag. Each of those three setters raises its change notification and then calls
 * UpdateCanProceed, so the proceed state is recomputed after every edit. Proceed and Abort both
 * return true.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Engine.Diagnostics;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.IO;

	public partial class CreateTemplateViewModel : ViewModelBase, IDialogControl, IProceedControl, IAbortControl
	{
		private readonly TemplateCategory category;
		private bool isInherited;
		private string name;
		private TemplateInfo selectedTemplate;
		private bool canProceed;

		public CreateTemplateViewModel(TemplateCategory category)
		{
			Release.Validate<ArgumentNullException>(category != null);

			this.category = category;

			// Looks in the category's directory with its Folder.DynamicTemplates part swapped for
			// RelativeFolder.StaticTemplates, keeps the files with the category's extension and
			// wraps each one in a TemplateInfo.
			var templates = MainData.GetFileList(this.category.Directory.Replace(Folder.DynamicTemplates, RelativeFolder.StaticTemplates), this.category.Extension).Select(f => new TemplateInfo(f));
			// The list is built once here, so template files added later do not appear until a new
			// view model is created.
			this.Templates = new ReadOnlyCollection<TemplateInfo>(templates.ToList());

			this.IsInherited = false;
		}


		public bool IsInherited
		{
			get { return this.isInherited; }
			set
			{
				if (this.isInherited != value)
				{
					this.isInherited = value;
					this.RaisePropertyChanged(nameof(this.IsInherited));

					this.UpdateCanProceed();
				}
			}
		}

		public string Name
		{
			get { return this.name; }
			set
			{
				if (this.name != value)
				{
					this.name = value;
					this.RaisePropertyChanged(nameof(this.Name));

					this.UpdateCanProceed();
				}
			}
		}

		public ReadOnlyCollection<TemplateInfo> Templates { get; private set; }

		public TemplateInfo SelectedTemplate
		{
			get { return this.selectedTemplate; }
			set
			{
				// Compares identity, so a different TemplateInfo instance for the same file still
				// counts as a change.
				if (!ReferenceEquals(this.selectedTemplate, value))
				{
					this.selectedTemplate = value;
					this.RaisePropertyChanged(nameof(this.SelectedTemplate));

					this.UpdateCanProceed();
				}
			}
		}


		#region IDialogControl members

		public bool CanProceed
		{
			get { return this.canProceed; }
			// Raises the notification on every assignment, even when the value is unchanged.
			private set
			{
				this.canProceed = value;
				this.RaisePropertyChanged(nameof(this.CanProceed));
			}
		}

		public bool CanAbort => true;

		public bool Proceed() => true;

		public bool Abort() => true;

		#endregion
	}
}
