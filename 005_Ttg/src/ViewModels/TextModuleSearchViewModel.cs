namespace Jalbebex.Ttg.ViewModels
{
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Framework;
	using System.Collections.Generic;

	/// <summary>
	/// Searches the given text modules on their "Text" property only. Description returns the
	/// German user-facing text shown for this search.
	/// </summary>
	public class TextModuleSearchViewModel : SearchViewModel
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="TextModuleSearchViewModel"/> class.
		/// </summary>
		public TextModuleSearchViewModel(IEnumerable<TextModule> textModules)
			: base(textModules, new string[] { "Text" })
		{
		}

		#endregion Constructors 

		#region Properties (1) 

		/// <summary>
		/// Gets the description what the search does.
        /// </summary>
		public override string Description
		{
			get
			{
				return "Der Suchvorgang wird für das aktuell gewählte Paket durchgeführt.";
			}
		}

		#endregion Properties 
	}
}
