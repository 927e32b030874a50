/*
 * Wraps a BusinessObject as a dynamic property bag. The constructor copies each public property
 * that carries AliasAttribute into a string-keyed dictionary. It then adds the school address
 * settings, school year, term number and term text, and today's date. The indexer and the
 * DynamicObject member hooks read and write that same dictionary, and each write raises
 * PropertyChanged with the key. GetDynamicProperties reports every key with the runtime type of
 * its value. The collection and property-descriptor classes use it to expose the keys as bindable
 * columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Framework;

namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public class DynamicModel : DynamicObject, INotifyPropertyChanged
	{
		private readonly Dictionary<string, object> dynamicProperties;

		public DynamicModel(BusinessObject model)
		{
			Release.Validate<ArgumentNullException>(model != null);

			dynamicProperties = new Dictionary<string, object>();

			foreach (PropertyInfo propertyInfo in model.GetType().GetProperties())
			{
				// The attribute is looked up with inherit set to true, so an AliasAttribute
				// declared on an overridden base property also qualifies.
				if (propertyInfo.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault() != null)
				{
					this[propertyInfo.Name] = propertyInfo.GetValue(model, null);
				}
			}

			this["SchoolName"] = Setting.Get("School.Name");
			this["SchoolStreet"] = Setting.Get("School.Street");
			this["SchoolZipCode"] = Setting.Get("School.ZipCode");
			this["SchoolPlace"] = Setting.Get("School.Place");
			// A null "Term" setting falls back to Promotion.GetCorrectTerm(). A non-null setting
			// must be a boxed int, or the unboxing cast throws InvalidCastException.
			int termNumber = (int?) Setting.Get("Term") ?? Promotion.GetCorrectTerm();
			this["SchoolYear"] = Setting.Get("SchoolYear");
			this["TermNumber"] = termNumber;
			// Only term 1 gets the first-term text; any other number, for example 2, yields "1.
			// und 2. Halbjahr".
			this["TermText"] = termNumber == 1 ? "1. Halbjahr" : "1. und 2. Halbjahr";
			this["CurrentDate"] = MyDateTime.Today;

			UnderlyingModel = model;
		}

		public BusinessObject UnderlyingModel { get; private set; }

		public event PropertyChangedEventHandler PropertyChanged;

		public object this[string propertyName]
		{
			[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
			get
			{
				Release.Validate<ArgumentNullException>(propertyName != null);

				object value;
				// An unknown key yields null here, while TryGetMember reports failure for the same
				// key, so dynamic access to an absent name throws instead.
				if (!dynamicProperties.TryGetValue(propertyName, out value))
				{
					value = null;
				}

				return value;
			}

			[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "0#")]
			set
			{
				Release.Validate<ArgumentNullException>(propertyName != null);

				// Existing keys are replaced and new keys are appended. Both paths notify
				// listeners, so adding a column also raises PropertyChanged.
				if (dynamicProperties.ContainsKey(propertyName))
				{
					dynamicProperties[propertyName] = value;
				}
				else
				{
					dynamicProperties.Add(propertyName, value);
				}

				RaisePropertyChanged(propertyName);
			}
		}

		public Dictionary<string, Type> GetDynamicProperties()
		{
			// A null value has no runtime type, so it is reported as System.Drawing.Image.
			return dynamicProperties.ToDictionary(p => p.Key, p => p.Value == null ? typeof(System.Drawing.Image) : p.Value.GetType());
		}

		public override IEnumerable<string> GetDynamicMemberNames()
		{
			// The keys are copied to a list, so callers can enumerate them while properties are
			// being added.
			return dynamicProperties.Keys.ToList();
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			return dynamicProperties.TryGetValue(binder.Name, out result);
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			string name = binder.Name;
			if (dynamicProperties.ContainsKey(name))
			{
				dynamicProperties[name] = value;
			}
			else
			{
				dynamicProperties.Add(name, value);
			}

			RaisePropertyChanged(name);

			return true;
		}

		private void RaisePropertyChanged(string propertyName)
		{
			// Copying the handler to a local keeps the null check and the call on the same
			// delegate, even if a subscriber detaches in between.
			PropertyChangedEventHandler changed = PropertyChanged;
			if (changed != null)
			{
				changed(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
