/*
 * Stores named settings as pairs of a type name and a text value, and turns them back into typed
 * values when read. Every loaded or saved setting sits in one static repository, which callers see
 * only through the read-only Repository view. Get and Set both search that view by name. Set
 * writes the value's text and its type name and saves at once, while Get rebuilds the value from
 * that pair and returns null for anything it cannot resolve. Save and Delete open a database
 * connection only when none is open, and close only the one they opened.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
	[BusinessObject("Settings")]
	public sealed class Setting : BusinessObject
	{
		#region Fields

		/// <summary>
		/// Writable store behind the public read-only Repository; Load and Save add to it and
		/// Delete removes from it.
		/// </summary>
		private static readonly Repository<Setting> repository;

		private string name;
		private string typeName;
		private string value;

		#endregion

		#region Constructors

		/// <summary>
		/// Wraps the single private repository so outside code can enumerate settings but cannot
		/// add or remove them directly.
		/// </summary>
		static Setting()
		{
			repository = new Repository<Setting>();

			Repository = new ReadOnlyRepository<Setting>(repository);
		}

		#endregion

		#region Properties

		[NotNull]
		public static ReadOnlyRepository<Setting> Repository { get; private set; }

		[Persistent]
		public string Name
		{
			get { return name; }
			set
			{
				if(name != value)
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		[Persistent]
		public string TypeName
		{
			get { return typeName; }
			set
			{
				if(typeName != value)
				{
					typeName = value;
					OnPropertyChanged("TypeName");
				}
			}
		}

		[Persistent]
		public string Value
		{
			get { return this.value; }
			set
			{
				if(this.value != value)
				{
					this.value = value;
					OnPropertyChanged("Value");
				}
			}
		}

		#endregion

		#region Methods

		public static void LoadRepository()
		{
			DataAccessManager.Provider.LoadRepository<Setting>();
		}

		[DebuggerStepThrough]
		public static object Get([NotNull] string name)
		{
			Release.Validate<ArgumentNullException>(name != null);

			var setting = Repository.Where(s => s.Name == name).FirstOrDefault();

			// A missing setting, or one whose type or value was never set, reads as null rather
			// than throwing.
			if (setting == null || setting.TypeName == null || setting.Value == null)
			{
				return null;
			}

			Type type;

			try
			{
				// The stored name must resolve to a loadable type; an unresolvable name makes Get
				// return null.
				type = Type.GetType(setting.TypeName, true);
			}
            catch (Exception)
            {
                return null;
            }

			object result = null;

			try
			{
				var value = setting.Value;

				// Guid and Color get their own parsing because Convert.ChangeType cannot produce
				// them from a string; the fallback below runs only when neither branch set a
				// result.
				if (type == typeof(Guid))
				{
					result = new Guid(value);
				}

				// Compared by full name so that Get itself refers to no presentation type.
				if (type.FullName == "System.Windows.Media.Color")
				{
					result = ConvertFromColorString(value);
				}

                if (result == null)
                {
                    // Enums are parsed from their member text, e.g. the text Monday with type
                    // DayOfWeek gives DayOfWeek.Monday; other types go through Convert.ChangeType,
                    // which parses with the current culture, the same culture that ToString used
                    // in Set.
                    result = type.BaseType == typeof(Enum) ? Convert.ChangeType(Enum.Parse(type, value), type) : Convert.ChangeType(value, type);
                }
			}
			catch (InvalidCastException)
			{
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}
			catch (ArgumentException)
			{
			}

			// Still null here when any of the four caught conversion failures occurred, so a
			// malformed value reads like a missing one.
			return result;
		}

		// Apart from Get, so that the presentation assembly is loaded only when a colour is read.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static object ConvertFromColorString(string value)
		{
			return System.Windows.Media.ColorConverter.ConvertFromString(value);
		}

		[DebuggerStepThrough]
		public static void Set([NotNull] string name, [NotNull] object value)
		{
			Release.Validate<ArgumentNullException>(name != null);
			Release.Validate<ArgumentNullException>(value != null);

			// Find the setting with the given name.
			var setting = Repository.Where(s => s.Name == name).FirstOrDefault();

			// An unknown name gets a fresh setting, which is added to the repository on its first
			// Save below.
			if (setting == null)
			{
				// Create a new setting instead.
				setting = CreateNew();
				setting.Name = name;
			}
			
			// Tags is reset on every write, for existing settings too.
			setting.Tags = string.Empty;
			setting.Value = value.ToString();

			var type = value.GetType();

            // A type whose full name begins with Jalbebex is stored as full name plus assembly
            // simple name; any other type, such as System.Decimal, gets its full
            // assembly-qualified name so that Type.GetType in Get can still find it.
            var typeName = $"{type}, {type.Assembly.GetName().Name}";
            var typeNameQualified = type.AssemblyQualifiedName;

            setting.TypeName = typeName.StartsWith("Jalbebex") ? typeName : typeNameQualified;

            // Writes and registers the setting immediately, so each Set is its own database round
            // trip.
            setting.Save();
		}

		/// <summary>
		/// Without correctNullValues every string property starts as null; pass true to start with
		/// empty strings instead.
		/// </summary>
		[NotNull]
		public static new Setting CreateNew(bool correctNullValues = false)
		{
			var setting = new Setting();

			if(correctNullValues)
			{
				CorrectNullValues(setting);
			}

			return setting;
		}

		public static void CorrectNullValues(Setting setting)
		{
			setting.Tags = string.Empty;
			setting.Name = string.Empty;
			setting.TypeName = string.Empty;
			setting.Value = string.Empty;
		}

		public override void CorrectNullValues()
		{
			CorrectNullValues(this);
		}

		/// <summary>
		/// Fills the object from a data row, and a deleted setting cannot be reloaded. Only the
		/// first load registers the instance in the repository, so reloading never adds it twice;
		/// afterwards it counts as saved and unchanged.
		/// </summary>
		public override void Load([NotNull] System.Data.IDataReader reader)
		{
			if (IsDeleted)
			{
				throw new InvalidOperationException();
			}

			LoadFromDataReader(reader);

			if (!IsLoaded)
			{
				repository.Add(this);
				IsLoaded = true;
			}

			IsNew = false;
			HasChanged = false;
		}

		public override void Save()
		{
			// Remembered so that the finally block closes the connection only if this call opened
			// it, leaving a caller's open connection alone.
			var isConnectionOpen = DataAccessManager.Provider.IsConnectionOpen;

			try
			{
				if (!isConnectionOpen)
				{
					DataAccessManager.Provider.OpenConnection(true);
				}

				// Only changed objects are written, but a new object is still added to the
				// repository even when nothing was written.
				if (HasChanged)
				{
					DataAccessManager.Provider.SaveBusinessObject(this);
					HasChanged = false;
				}

				if (IsNew)
				{
					repository.Add(this);
					IsNew = false;
				}

				IsDeleted = false;
			}
			finally
			{
				if (!isConnectionOpen)
				{
					DataAccessManager.Provider.CloseConnection();
				}
			}
		}
		public override void Delete()
		{
			// Deleting twice does nothing.
			if (IsDeleted)
			{
				return;
			}

			var isConnectionOpen = DataAccessManager.Provider.IsConnectionOpen;

			try
			{
				if (!isConnectionOpen)
				{
					DataAccessManager.Provider.OpenConnection(true);
				}

				// A never-saved setting is in neither the database nor the repository, so only the
				// flags below change.
				if (!IsNew)
				{
					DataAccessManager.Provider.DeleteBusinessObject(this);
					repository.RemoveReference(this);
				}
			}
			finally
			{
				if (!isConnectionOpen)
				{
					DataAccessManager.Provider.CloseConnection();
				}
			}

			// Marking it new again means a later Save adds it to the repository once more.
			IsNew = true;
			IsDeleted = true;
			HasChanged = false;
		}
		#endregion
	}
}
