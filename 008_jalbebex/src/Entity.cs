using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using Jalbebex.Gizmo.Storage.Reflection;

namespace Jalbebex.Gizmo.Storage
{
	/// <summary>
	/// Holds the reserved key characters and key validation. ITableEntity members are explicit, so
	/// they are reached only through an ITableEntity reference.
	/// </summary>
	public abstract class Entity : ITableEntity
	{
		/// <summary>The use of the ':' char is reserved.</summary>
		public const char Separator = ':';
		/// <summary>The use of the '*' char is reserved.</summary>
		public const char Index = '*';
		/// <summary>The use of the '~' char is reserved.</summary>
		public const char Alt = '~';

		/// <summary>
		/// Hooks behind the explicit ITableEntity.ReadEntity and WriteEntity below;
		/// Entity&lt;TModel&gt; implements them.
		/// </summary>
		protected abstract void ReadEntity(IDictionary<string, EntityProperty> properties, OperationContext operationContext);
		protected abstract IDictionary<string, EntityProperty> WriteEntity(OperationContext operationContext);
		string ITableEntity.PartitionKey { get; set; }
		string ITableEntity.RowKey { get; set; }
		DateTimeOffset ITableEntity.Timestamp { get; set; }
		string ITableEntity.ETag { get; set; }

		/// <remarks>
		///   Refer here for more information about table entity key constraints:
		///   https://msdn.microsoft.com/en-us/library/azure/dd179338.aspx#Anchor_1
		/// </remarks>
		public static bool IsValidKeyChar(char c)
		{
			// ':', '*' and '~' are rejected because built keys use them as delimiters and markers;
			// otherwise "a:b" + ':' + "c" and "a" + ':' + "b:c" would both give "a:b:c".
			switch (c)
			{
				// forbidden by gizmo
				case Separator:
				case Index:
				case Alt:

				// forbidden by azure
				case '/':
				case '\\':
				case '#':
				case '?':
					return false;
				default:
					// other azure forbidden chars
					if (c < 0x20 || (c >= 0x7F && c <= 0x9F))
						return false;
					return true;
			}
		}

		/// <remarks>
		///   Refer here for more information about table entity key constraints:
		///   https://msdn.microsoft.com/en-us/library/azure/dd179338.aspx#Anchor_1
		/// </remarks>
		public static bool IsValidKey(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return false;
			// Leading or trailing white space is rejected, e.g. " 12" has length 3 but trims to
			// length 2.
			if (text.Length != text.Trim().Length)
				return false;
			if (!text.All(IsValidKeyChar))
				return false;
			return true;
		}

		void ITableEntity.ReadEntity(IDictionary<string, EntityProperty> properties, OperationContext operationContext)
		{
			ReadEntity(properties, operationContext);
		}

		IDictionary<string, EntityProperty> ITableEntity.WriteEntity(OperationContext operationContext)
		{
			return WriteEntity(operationContext);
		}
	}

	/// <summary>
	///   Wrapper class that allows a POCO to be serialized and deserialized
	///   into an Azure storage table entity. Simply define this class with your POCO as
	///   the <typeparamref name="TModel"/> generic parameter.
	/// </summary>
	/// <remarks>
	///   <para>
	///     IMPORTANT: This class will not serialize any properties that are flagged with the
	///     <see cref="IgnoreDataMemberAttribute"/> attribute.
	///   </para>
	/// </remarks>
	public abstract class Entity<TModel> : Entity
		where TModel : class, new()
	{
		private const bool IgnoreMissingMembers = true;
		private static readonly Dictionary<string, PropertyAccessor> Accessors;
		private readonly TModel underlyingModel;

		static Entity()
		{
			// Runs once per closed generic type, so each model type builds its own Accessors map
			// by reflection only once.
			Accessors = new Dictionary<string, PropertyAccessor>();
			GenerateAccessors();
		}

		/// <summary>Allows azure to instatiate the entity when it is deserialized from the table.</summary>
		[Obsolete("Do not call this constructor manually, it is for internal use only.")]
		protected Entity()
		{
			// Deserialization fills this fresh model through ReadEntity; the keys arrive through
			// the ITableEntity setters.
			this.underlyingModel = new TModel();
		}

		/// <summary>Creates an entity containing a new instance of the underlying model.</summary>
		/// <param name="partitionKey">Required. Sets the Partition key of the table record.</param>
		/// <param name="rowKey">Optional. Sets the Row key of the table record.</param>
		protected Entity(string partitionKey, string rowKey = null)
		{
			// Only the partition key is required; a null row key is stored as given.
			if (partitionKey == null)
				throw new ArgumentNullException(nameof(partitionKey));

			this.underlyingModel = new TModel();
			SetAzureKeys(partitionKey, rowKey);
		}

		/// <summary>Creates an entity wrapping the provided model.</summary>
		/// <param name="model">The model to use for this entity.</param>
		/// <param name="partitionKey">Required. Sets the Partition key of the table record.</param>
		/// <param name="rowKey">Optional. Sets the Row key of the table record.</param>
		protected Entity(TModel model, string partitionKey, string rowKey = null)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));
			if (partitionKey == null)
				throw new ArgumentNullException(nameof(partitionKey));

			// The model is wrapped, not copied, so later changes to it show up in the next
			// WriteEntity.
			this.underlyingModel = model;
			SetAzureKeys(partitionKey, rowKey);
		}

		/// <summary>Gets or sets a property on the underlying model instance.</summary>
		/// <param name="propertyName">The name of the property to get or set.</param>
		public object this[string propertyName]
		{
			get
			{
				// Unknown names read as null, and writes to them are ignored, so extra table
				// columns don't break reads.
				if (Accessors.TryGetValue(propertyName, out var accessor))
				{
					var value = accessor.GetValue(this.underlyingModel);
					// Enum values come back as their name and decimals as text. An enum value with
					// no defined name gives null.
					if (value is Enum)
						return Enum.GetName(accessor.PropertyType, value);
					if (value is decimal)
						return value.ToString();
					return value;
				}
				return null;
			}
			set
			{
				if (Accessors.TryGetValue(propertyName, out var accessor))
				{
					// Strings for non-string properties are parsed with the invariant culture,
					// e.g. "1.5" becomes 1.5 under any culture; text that doesn't parse throws.
					if (value is string text && accessor.PropertyType != typeof(string))
						value = TypeDescriptor.GetConverter(accessor.PropertyType).ConvertFromInvariantString(text);
					// Other values are cast to the property type; a boxed value of another type
					// throws InvalidCastException.
					accessor.SetValue(this.underlyingModel, value);
				}
			}
		}

		private void SetAzureKeys(string partitionKey, string rowKey)
		{
			((ITableEntity)this).PartitionKey = partitionKey;
			((ITableEntity)this).RowKey = rowKey;
		}

		private static void GenerateAccessors()
		{
			var type = typeof(TModel);
			var properties = type.GetTypeInfo().GetProperties(BindingFlags.Public | BindingFlags.Instance);
			// Properties marked IgnoreDataMember get no accessor, so they are never read or
			// written.
			var visible = properties.Where(p => p.GetCustomAttribute<IgnoreDataMemberAttribute>() == null);
			foreach (var property in visible)
				GenerateAccessor(type, property.PropertyType, property.Name);
		}

		private static void GenerateAccessor(Type type, Type propertyType, string propertyName)
		{
			// The same constructor delegate serves every property. The new() constraint guarantees
			// the public parameterless constructor it looks for.
			var ctor = GenerateConstructor(type);
			var getter = GenerateGetter(type, propertyName);
			var setter = GenerateSetter(type, propertyName);
			var accessor = new PropertyAccessor(propertyType, ctor, getter, setter);
			// Indexer assignment lets a later property with the same name replace an earlier one
			// instead of throwing.
			Accessors[propertyName] = accessor;
		}

		private static Func<object> GenerateConstructor(Type type)
		{
			// Compiles "new TModel()" once instead of reflecting on every call.
			return System.Linq.Expressions.Expression.Lambda<Func<object>>(System.Linq.Expressions.Expression.New(type.GetTypeInfo().GetConstructors(BindingFlags.Public | BindingFlags.Instance).First(c => c.GetParameters().Length == 0))).Compile();
		}

		private static Func<object, object> GenerateGetter(Type type, string propertyName)
		{
			var property = type.GetTypeInfo().GetDeclaredProperty(propertyName);
			var instance = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
			return System.Linq.Expressions.Expression.Lambda<Func<object, object>>(System.Linq.Expressions.Expression.Convert(System.Linq.Expressions.Expression.MakeMemberAccess(System.Linq.Expressions.Expression.Convert(instance, type), property), typeof(object)), new[] { instance }).Compile();
		}

		private static Action<object, object> GenerateSetter(Type type, string propertyName)
		{
			var property = type.GetTypeInfo().GetDeclaredProperty(propertyName);
			// Read-only properties get a no-op setter, so table values for them are dropped.
			if (property.SetMethod == null)
				return (a, b) => { };
			var instance = System.Linq.Expressions.Expression.Parameter(typeof(object), "instance");
			var instanceCast = System.Linq.Expressions.Expression.Convert(instance, type);
			var value = System.Linq.Expressions.Expression.Parameter(typeof(object), "value");
			var valueCast = System.Linq.Expressions.Expression.Convert(value, property.PropertyType);
			return System.Linq.Expressions.Expression.Lambda<Action<object, object>>(System.Linq.Expressions.Expression.Call(instanceCast, property.SetMethod, valueCast), instance, value).Compile();
		}

		/// <summary>Casts an entity to its underlying model.</summary>
		/// <param name="value">The entity to cast to the model it represents.</param>
		public static explicit operator TModel(Entity<TModel> value)
		{
			if (value == null)
				return null;
			// Returns the wrapped instance itself, not a copy.
			return value.underlyingModel;
		}

		/// <inheritdoc/>
		protected override void ReadEntity(IDictionary<string, EntityProperty> properties, OperationContext operationContext)
		{
			// A null dictionary leaves the model at its defaults.
			if (properties == null)
				return;
			foreach (var property in properties)
				this[property.Key] = property.Value.PropertyAsObject;
		}

		/// <inheritdoc/>
		protected override IDictionary<string, EntityProperty> WriteEntity(OperationContext operationContext)
		{
			var properties = new Dictionary<string, EntityProperty>();
			// Writes one column per accessor, null values included, taken straight from the model.
			foreach (var accessor in Accessors)
			{
				var key = accessor.Key;
				var value = EntityProperty.CreateEntityPropertyFromObject(accessor.Value.GetValue(this.underlyingModel));
				properties.Add(key, value);
			}
			return properties;
		}
	}
}
