namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	public partial class CreateTemplateViewModel
	{
		/// <summary>
		/// Fortfahren geht mit einer Bezeichnung und, wenn von einer Vorlage geerbt wird, einer gewählten Vorlage.
		/// </summary>
		private void UpdateCanProceed()
		{
			this.CanProceed = !string.IsNullOrWhiteSpace(this.Name) && (!this.IsInherited || this.SelectedTemplate != null);
		}
	}
}
