/*
 * Holds DynamicModel items and describes their columns to DevExpress data binding and reporting.
 * GetItemProperties combines T's static properties with the dynamic keys of the first non-null
 * item, sorts them by alias and caches the result. GetFieldDisplayName maps a column name to its
 * alias and memoizes the answer in localizedDataMembers. GetFieldNameFromDisplayName searches that
 * memo backwards. Subclasses supply the aliases by overriding GetPropertyNameAlias, and
 * DisableLocalization makes both name methods pass raw names through.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using DevExpress.Data;
using Jalbebex.Ttg.Extensions;
using Jalbebex.Ttg.Reporting;

namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public class DynamicModelCollection<T> : ObservableCollection<T>, ITypedList, IDisplayNameProvider, ILocalizableDataSource where T : DynamicModel
	{
		private readonly Dictionary<string, string> localizedDataMembers;
		[SuppressMessage("Microsoft.Security", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "propertyDescriptorCollection")]
		private PropertyDescriptorCollection propertyDescriptorCollection;
		/// <summary>
		/// Localization starts enabled; only the two public switches change it.
		/// </summary>
		private bool isLocalizationEnabled = true;

		public DynamicModelCollection(IEnumerable<T> models = null)
		{
			if (models != null)
			{
				this.Fill(models);
			}

			localizedDataMembers = new Dictionary<string, string>();
		}

		protected virtual string ListName
		{
			get { return "Daten"; }
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return ListName;
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// The descriptors are built once and never rebuilt. Keys added later, or items added
			// after a call on an empty collection, never show up as columns.
			if (propertyDescriptorCollection != null)
			{
				return propertyDescriptorCollection;
			}

			List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();
			propertyDescriptors.AddRange(TypeDescriptor.GetProperties(typeof(T)).Cast<PropertyDescriptor>().Where(p => p.Name != "Item"));

			// Only the first non-null item's keys are used, so every item is expected to carry the
			// same dynamic keys.
			T dynamicModel = this.FirstOrDefault(m => m != null);
			if (dynamicModel != null)
			{
				propertyDescriptors.AddRange(dynamicModel.GetDynamicProperties().Select(p => new DynamicModelPropertyDescriptor<DynamicModel>(p.Key, p.Value)));
			}

			// Columns are ordered by alias where one exists, else by raw name; for example
			// "SchoolName" sorts as "Schulname".
			propertyDescriptorCollection = new PropertyDescriptorCollection(propertyDescriptors.OrderBy(d => GetPropertyNameAlias(d.Name) ?? d.Name).ToArray());

			return propertyDescriptorCollection;
		}

		public string GetFieldDisplayName(string[] fieldAccessors)
		{
			// An empty accessor path gives null; otherwise only the first accessor is considered.
			if (fieldAccessors.Length == 0)
			{
				return null;
			}

			string actualName = fieldAccessors[0];

			if (!isLocalizationEnabled)
			{
				return actualName;
			}

			string displayName;

			// A memoized null means "no alias", so repeated lookups return the raw name without
			// calling GetPropertyNameAlias again.
			if (localizedDataMembers.TryGetValue(actualName, out displayName))
			{
				return displayName ?? actualName;
			}

			string aliasName = GetPropertyNameAlias(actualName);
			localizedDataMembers.Add(actualName, aliasName);
			return aliasName ?? actualName;
		}

		public string GetFieldNameFromDisplayName(string displayName)
		{
			if (!isLocalizationEnabled)
			{
				return displayName;
			}

			// Only names resolved earlier through GetFieldDisplayName can be mapped back; any
			// other display name comes back unchanged.
			return localizedDataMembers.Where(p => p.Value == displayName).Select(p => p.Key).FirstOrDefault() ?? displayName;
		}

		public string GetDataSourceDisplayName()
		{
			return ListName;
		}

		public void EnableLocalization()
		{
			isLocalizationEnabled = true;
		}

		public void DisableLocalization()
		{
			isLocalizationEnabled = false;
		}

		protected virtual string GetPropertyNameAlias(string propertyName)
		{
			// These cover the keys the DynamicModel constructor adds plus "Term" and
			// "NextSchoolYear"; any other name returns null.
			switch (propertyName)
			{
				case "SchoolName":
					return "Schulname";
				case "CurrentDate":
					return "Aktuelles Datum";
				case "SchoolStreet":
					return "Schule Straße";
				case "SchoolZipCode":
					return "Schule PLZ";
				case "SchoolPlace":
					return "Schule Ort";
				case "SchoolYear":
					return "Schuljahr";
				case "TermText":
					return "Halbjahr Text";
				case "Term":
					return "Halbjahr";
				case "TermNumber":
					return "Halbjahr Nummer";
				case "NextSchoolYear":
					return "Folgeschuljahr";
			}

			return null;
		}
	}
}
