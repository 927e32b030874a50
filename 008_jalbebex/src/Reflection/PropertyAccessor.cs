using System;

namespace Jalbebex.Gizmo.Storage.Reflection
{
	/// <summary>
	///   Stored metadata about a specific POCO property and delegates used to
	///   write to and read from objects containing properties of this type.
	/// </summary>
	public sealed class PropertyAccessor
	{
		/// <summary>
		/// The type and every delegate are required; null throws here, so later calls never meet a
		/// null delegate. CreateNewInstance builds the declaring model, not a PropertyType value.
		/// </summary>
		public PropertyAccessor(Type propertyType, Func<object> ctor, Func<object, object> getter, Action<object, object> setter)
		{
			this.PropertyType = propertyType ?? throw new ArgumentNullException(nameof(propertyType));
			this.CreateNewInstance = ctor ?? throw new ArgumentNullException(nameof(ctor));
			this.GetValue = getter ?? throw new ArgumentNullException(nameof(getter));
			this.SetValue = setter ?? throw new ArgumentNullException(nameof(setter));
		}

		/// <summary>Returns the POCO property type associated with this accessor.</summary>
		public Type PropertyType { get; }

		/// <summary>Returns a new instance of the POCO containing the property.</summary>
		public Func<object> CreateNewInstance { get; }

		/// <summary>Returns a getter delegate associated with this property.</summary>
		public Func<object, object> GetValue { get; }

		/// <summary>Returns a setter delegate associated with this property.</summary>
		public Action<object, object> SetValue { get; }
	}
}
