/*
 * Holds a set of keyed options for type T and stores them in AppConfig under keys of the form
 * "OptionsViewModel.<GUID of T>.<key>", so each T has its own stored set. Options must be added
 * with AddOption before Load, because Load only updates options that already exist.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Framework;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Jalbebex.Ttg.Engine.Core;
	using Jalbebex.Ttg.Engine.Diagnostics;

	public class OptionsViewModel<T> : ViewModelBase, IPersistent where T : class
	{
		private const string AppConfigKey = "OptionsViewModel.{0}.{1}";

		private readonly Guid id;
		private readonly OptionsCollection options;

		public OptionsViewModel()
		{
			// The type's GUID keeps stored values apart for different T.
			this.id = typeof(T).GUID;
			this.options = new OptionsCollection();
		}

		/// <summary>
		/// Returns a snapshot array, so callers cannot change the collection through it.
		/// </summary>
		public IEnumerable<Option> Options => this.options.ToArray();

		public int Count => this.options.Count;

		public object this[string key]
		{
			get
			{
				Release.Validate<ArgumentNullException>(key != null);

				// An unknown key reads as null, while writing to an unknown key throws
				// InvalidOperationException.
				if (!this.options.Contains(key))
					return null;

				return this.options[key].Value;
			}

			set
			{
				Release.Validate<ArgumentNullException>(key != null);
				Release.Validate<ArgumentNullException>(value != null);

				if (!this.options.Contains(key))
					throw new InvalidOperationException("The specified key does not exist.");

				this.options[key].Value = value;
			}
		}

		public void AddOption(string key, string title, object defaultValue)
		{
			Release.Validate<ArgumentNullException>(key != null);
			Release.Validate<ArgumentNullException>(title != null);
			Release.Validate<ArgumentNullException>(defaultValue != null);

			// The default value also becomes the starting current value.
			this.options.Add(new Option(key, title, defaultValue, defaultValue));
			this.RaisePropertyChanged(nameof(this.Options));
			this.RaisePropertyChanged(nameof(this.Count));
		}

		public bool Load()
		{
			foreach (var option in this.options)
			{
				var value = AppConfig.GetValue(string.Format(AppConfigKey, this.id, option.Key));

				// Keys with no stored value keep their current value.
				if (value != null)
					option.Value = value;
			}

			return true;
		}

		public bool Save()
		{
			foreach (var option in this.options)
				AppConfig.SetValue(string.Format(AppConfigKey, this.id, option.Key), option.Value);

			// Writes the configuration after every option has been set.
			AppConfig.Save();
			return true;
		}
	}
}
