using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Text.Resources;

namespace Jalbebex.Ttg.Engine.BusinessLogicLayer
{
    /// <summary>
    /// Base class of all objects that are stored in the database.
    /// </summary>
    /// <remarks>
    /// Every property marked <see cref="PersistentAttribute"/> is a column of the table named by the
    /// <see cref="BusinessObjectAttribute"/> of the class.
    /// </remarks>
    public abstract class BusinessObject : INotifyPropertyChanged, IDataErrorInfo
    {
        private const char TagSeparator = ';';

        private Guid id;
        private string tags;
        private TagList tagList;

        protected BusinessObject()
        {
            this.id = Guid.NewGuid();
            IsNew = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [Persistent]
        [PrimaryKey]
        public Guid Id
        {
            get { return this.id; }
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    OnPropertyChanged("Id");
                }
            }
        }

        [Persistent]
        public string Tags
        {
            get { return this.tags; }
            set
            {
                if (this.tags != value)
                {
                    this.tags = value;
                    OnPropertyChanged("Tags");
                    OnPropertyChanged("TagList");
                    OnPropertyChanged("ReadableTags");
                }
            }
        }

        /// <summary>
        /// Gets the tags as a list; changes of the list are written to <see cref="Tags"/>.
        /// </summary>
        public TagList TagList
        {
            get { return this.tagList ?? (this.tagList = new TagList(this)); }
            set
            {
                if (value != null && !ReferenceEquals(value, TagList))
                {
                    var newTags = value.Cast<string>().ToArray();
                    ClearAllTags();
                    foreach (var tag in newTags)
                    {
                        SetTag(tag);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the tags as the user reads them, separated by commas.
        /// </summary>
        public string ReadableTags
        {
            get { return string.Join(", ", GetAllTags()); }
        }

        /// <summary>
        /// Gets a value indicating whether the object has not been stored yet.
        /// </summary>
        public bool IsNew { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the object has been loaded into its repository.
        /// </summary>
        public bool IsLoaded { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether the object is being loaded from the database.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether a property has changed since the object was loaded or saved.
        /// </summary>
        public bool HasChanged { get; set; }

        /// <summary>
        /// Gets a value indicating whether the object has been deleted.
        /// </summary>
        public bool IsDeleted { get; protected set; }

        /// <summary>
        /// Gets the validation errors of all persistent properties; empty if the object is valid.
        /// </summary>
        public string Error
        {
            get
            {
                var errors = GetPersistentProperties(GetType())
                    .Select(p => ValidatePropertyValue(p.Name, p.GetValue(this, null)))
                    .Where(e => !string.IsNullOrEmpty(e));

                return string.Join(Environment.NewLine, errors);
            }
        }

        public string this[string columnName]
        {
            get
            {
                var property = GetType().GetProperty(columnName);

                return property == null ? null : ValidatePropertyValue(columnName, property.GetValue(this, null));
            }
        }

        /// <summary>
        /// Gets the German name of a property, or the name itself where none is known.
        /// </summary>
        public static string GetLocalizedName(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return propertyName;
            }

            return Strings.ResourceManager.GetString(propertyName, Strings.Culture) ?? propertyName;
        }

        /// <summary>
        /// Validates the value of a property.
        /// </summary>
        /// <returns> Returns the error message, or <b>null</b> if the value is valid. </returns>
        public virtual string ValidatePropertyValue(string propertyName, object propertyValue)
        {
            return null;
        }

        public abstract void Load([NotNull] IDataReader reader);

        public abstract void Save();

        public abstract void Delete();

        /// <summary>
        /// Replaces the <b>null</b> values of the persistent properties by defaults, so the object can be stored.
        /// </summary>
        public abstract void CorrectNullValues();

        /// <summary>
        /// Copies the persistent properties to another object of the same type.
        /// </summary>
        /// <param name="target"> The object to copy to. </param>
        /// <param name="copyPrimaryKey"> Specifies whether the <see cref="Id"/> is copied. </param>
        /// <param name="copyForeignKeys"> Specifies whether the references to other business objects are copied. </param>
        public void CopyTo([NotNull] BusinessObject target, bool copyPrimaryKey, bool copyForeignKeys)
        {
            Release.Validate<ArgumentNullException>(target != null, "target");
            Release.Validate<ArgumentException>(target.GetType() == GetType(), "target");

            foreach (var property in GetPersistentProperties(GetType()))
            {
                if (!copyPrimaryKey && property.IsDefined(typeof(PrimaryKeyAttribute), true))
                {
                    continue;
                }

                if (!copyForeignKeys && property.IsDefined(typeof(ForeignKeyAttribute), true))
                {
                    continue;
                }

                property.SetValue(target, property.GetValue(this, null), null);
            }
        }

        #region Tags

        public void SetTag(string tag)
        {
            if (string.IsNullOrWhiteSpace(tag) || IsTagSet(tag))
            {
                return;
            }

            Tags = string.Join(TagSeparator.ToString(), GetAllTags().Concat(new[] { tag.Trim() }));
        }

        public bool ClearTag(string tag)
        {
            if (!IsTagSet(tag))
            {
                return false;
            }

            Tags = string.Join(TagSeparator.ToString(), GetAllTags().Where(t => !IsSameTag(t, tag)));
            return true;
        }

        public void ClearAllTags()
        {
            Tags = string.Empty;
        }

        public bool IsTagSet(string tag)
        {
            return tag != null && GetAllTags().Any(t => IsSameTag(t, tag));
        }

        public int GetTagCount()
        {
            return GetAllTags().Count();
        }

        public IEnumerable<string> GetAllTags()
        {
            return (Tags ?? string.Empty)
                .Split(new[] { TagSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim())
                .Where(t => t.Length > 0)
                .ToArray();
        }

        private static bool IsSameTag(string tag, string other)
        {
            return string.Compare(tag, other.Trim(), StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            if (!IsLoading)
            {
                HasChanged = true;
            }

            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets the persistent properties from the columns of the current record.
        /// </summary>
        /// <remarks>
        /// References to other business objects are looked up in the repository of their type,
        /// binary data is read from Base64 text.
        /// </remarks>
        protected void LoadFromDataReader([NotNull] IDataReader reader)
        {
            Release.Validate<ArgumentNullException>(reader != null, "reader");

            IsLoading = true;
            try
            {
                var properties = GetPersistentProperties(GetType()).ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

                for (var i = 0; i < reader.FieldCount; i++)
                {
                    PropertyInfo property;
                    if (!properties.TryGetValue(reader.GetName(i), out property) || !property.CanWrite)
                    {
                        continue;
                    }

                    property.SetValue(this, ConvertValue(property, reader.GetValue(i)), null);
                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        private static object ConvertValue(PropertyInfo property, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            var foreignKey = (ForeignKeyAttribute)property.GetCustomAttributes(typeof(ForeignKeyAttribute), true).FirstOrDefault();
            if (foreignKey != null)
            {
                var id = value is Guid ? (Guid)value : new Guid(value.ToString());
                var repository = (IEnumerable)foreignKey.BusinessObjectType.GetProperty("Repository", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);

                return repository.Cast<BusinessObject>().FirstOrDefault(b => b.Id == id);
            }

            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;

            if (type == typeof(byte[]))
            {
                return value as byte[] ?? Convert.FromBase64String(value.ToString());
            }

            if (type == typeof(string))
            {
                return value.ToString().Replace("&#39;", "'");
            }

            if (type == typeof(Guid))
            {
                return value is Guid ? value : new Guid(value.ToString());
            }

            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }

            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
        }

        private static IEnumerable<PropertyInfo> GetPersistentProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.IsDefined(typeof(PersistentAttribute), true) && p.GetIndexParameters().Length == 0);
        }
    }
}
