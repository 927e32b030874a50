/*
 * Lets the user choose which of a given set of business objects to delete. Each object is wrapped
 * in a SelectableBusinessObject that carries an IsSelected flag. DeleteCommand is enabled while at
 * least one object is flagged, and it calls Delete on each flagged object. The constructor sets a
 * title and a description for SchoolClass, Student and TextModule.
 */
namespace Jalbebex.Ttg.ViewModels
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;
	using Engine.BusinessLogicLayer;
	using Engine.Diagnostics;
	using Engine.UI;
	using BusinessLogicLayer.Models;

	#endregion

	public sealed class DeleteViewModel<T> : ViewModelBase where T : BusinessObject
	{
		#region Fields

		private readonly List<SelectableBusinessObject> businessObjects;
		private string description;
		private string businessObjectTitle;


		private ICommand deleteCommand;

		#endregion
		#region Constructors

		/// <summary>
		/// The sequence is enumerated once here, so later changes to it are not seen. A null
		/// sequence fails with ArgumentNullException.
		/// </summary>
		public DeleteViewModel(IEnumerable<T> businessObjects)
		{
			Release.Validate<ArgumentNullException>(businessObjects != null);

			this.businessObjects = new List<SelectableBusinessObject>(businessObjects.Select(o => new SelectableBusinessObject(o)));



			if (typeof(T) == typeof(SchoolClass)) {
				BusinessObjectTitle = "Klassen";
				}

			if (typeof(T) == typeof(Student)) {
				BusinessObjectTitle = "Schüler";
				}

			if (typeof(T) == typeof(TextModule)) {
				BusinessObjectTitle = "Textbausteine";
				}

			// Title and Description are set only for the three known types; for any other T they
			// are not set here, and BusinessObjectTitle stays null.
			if (BusinessObjectTitle != null) {
				Title = $"{BusinessObjectTitle} löschen";

				BusinessObjectTitle = BusinessObjectTitle;
				Description = $"Bitte wählen Sie aus, welche {BusinessObjectTitle} gelöscht werden sollen.";
			}
		}

		#endregion
		#region Properties

		public List<SelectableBusinessObject> BusinessObjects => businessObjects;

		public string Description
		{
			get => description;
			set {
				if (description != value) {
					description = value;
					RaisePropertyChanged("Description");
				}
			}
		}

		public string BusinessObjectTitle
		{
			get => businessObjectTitle;
			set {
				if (businessObjectTitle != value) {
					businessObjectTitle = value;
					RaisePropertyChanged("BusinessObjectTitle");
				}
			}
		}

		#endregion
		#region Commands

		public ICommand DeleteCommand => deleteCommand ?? (deleteCommand = new RelayCommand(Delete, CanDelete));

		#endregion
		#region Methods

		private void Delete(object parameter)
		{
			// Objects are deleted in list order; if one Delete throws, the remaining objects are
			// not deleted.
			foreach (var o in BusinessObjects.Where(o => o.IsSelected).Select(o => o.BusinessObject)) {
				o.Delete();
			}
		}

		private bool CanDelete(object parameter)
		{
			return BusinessObjects.Any(o => o.IsSelected);
		}

		#endregion
		#region SelectableBusinessObject

		/// <summary>
		/// Pairs one business object with a selection flag; a null object is refused.
		/// </summary>
		public class SelectableBusinessObject
		{
			#region Fields

			private readonly T businessObject;

			#endregion
			#region Constructors

			public SelectableBusinessObject(T businessObject)
			{
				Release.Validate<ArgumentNullException>(businessObject != null);
				this.businessObject = businessObject;
			}

			#endregion
			#region Properties

			public T BusinessObject => businessObject;

			public bool IsSelected { get; set; }

			#endregion
		}

		#endregion
	}
}
