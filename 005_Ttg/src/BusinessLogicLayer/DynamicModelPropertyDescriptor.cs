/*
 * Exposes one DynamicModel key as a writable PropertyDescriptor. Binding code reads and writes it
 * through the model's string indexer, and the descriptor reports the value type it was given at
 * construction.
 */
using System;
using System.ComponentModel;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public class DynamicModelPropertyDescriptor<T> : PropertyDescriptor where T : DynamicModel
	{
		private readonly Type propertyType;

		public DynamicModelPropertyDescriptor(string propertyName, Type propertyType) : base(propertyName, null)
		{
			Release.Validate<ArgumentNullException>(propertyName != null);
			Release.Validate<ArgumentNullException>(propertyType != null);

			this.propertyType = propertyType;
		}

		public override Type ComponentType
		{
			get { return typeof(T); }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get { return propertyType; }
		}

		public override object GetValue(object component)
		{
			// A component that is not a T throws InvalidCastException. A key missing from the
			// model reads as null through the indexer.
			return ((T) component)[Name];
		}

		public override void SetValue(object component, object value)
		{
			((T) component)[Name] = value;
		}

		public override bool CanResetValue(object component)
		{
			// Resetting is not supported: CanResetValue reports false, and ResetValue throws.
			return false;
		}

		public override void ResetValue(object component)
		{
			throw new NotSupportedException();
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
