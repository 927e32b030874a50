using System;
using System.ComponentModel;
using Jalbebex.Ttg.Engine.Diagnostics;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Beschreibt eine Option.</summary>
  public sealed class Option : INotifyPropertyChanged
  {
    /// <summary>
    /// The default is fixed at construction and used only by IsDefaultValue. Its type may differ
    /// from the value's type.
    /// </summary>
    private readonly object defaultValue;

    private object value;

    /// <summary>Initialisiert eine neue Instanz der <see cref="Option"/>-Klasse.</summary>
    /// <param name="key">Der Schlüssel.</param>
    /// <param name="title">Der Titel.</param>
    /// <param name="value">Der Wert.</param>
    /// <param name="defaultValue">Der Standardwert.</param>
    public Option(string key, string title, object value, object defaultValue)
    {
      Release.Validate<ArgumentNullException>(key != null);
      Release.Validate<ArgumentNullException>(title != null);
      Release.Validate<ArgumentNullException>(value != null);
      Release.Validate<ArgumentNullException>(defaultValue != null);

      Key = key;
      Title = title;
      // Goes through the setter while the field is still null, so the first value fixes the
      // option's type.
      Value = value;
      this.defaultValue = defaultValue;
    }

    /// <summary>Gibt den Schlüssel zurück.</summary>
    /// <returns>Der Schlüssel.</returns>
    public string Key { get; private set; }

    /// <summary>Gibt den Titel zurück.</summary>
    /// <returns>Der Titel.</returns>
    public string Title { get; private set; }

    /// <summary>Gibt den Wert zurück oder legt ihn fest.</summary>
    /// <returns>Der Wert.</returns>
    public object Value
    {
      get
      {
        return value;
      }
      set
      {
        Release.Validate<ArgumentNullException>(value != null);

        var convertedValue = value;
        // A new value of another type is converted to the current value's type. For example, the
        // string "5" becomes the int 5. If conversion fails, ChangeType throws and the old value
        // stays.
        if (this.value != null && this.value.GetType() != convertedValue.GetType())
        {
          convertedValue = Convert.ChangeType(convertedValue, this.value.GetType());
        }
        // The comparison is by reference, so an equal but separately boxed value still raises both
        // events. Only the very same instance is skipped.
        if (!ReferenceEquals(this.value, convertedValue))
        {
          this.value = convertedValue;
          RaisePropertyChanged("Value");
          // IsDefaultValue depends on Value, so bindings to it must be notified as well.
          RaisePropertyChanged("IsDefaultValue");
        }
      }
    }

    /// <summary>Gibt true zurück, wenn der <see cref="Value"/> vom Typ <see cref="bool"/> ist, andernfalls false.</summary>
    /// <returns>true, wenn der Typ des <see cref="Value"/> ein <see cref="bool"/> ist, andernfalls false.</returns>
    public bool IsBool
    {
      get { return Value is bool; }
    }

    /// <summary>Gibt true zurück, wenn der <see cref="Value"/> vom Typ <see cref="int"/> ist, andernfalls false.</summary>
    /// <returns>true, wenn der Typ des <see cref="Value"/> ein <see cref="int"/> ist, andernfalls false.</returns>
    public bool IsInt
    {
      get { return Value is int; }
    }

    /// <summary>Gibt true zurück, wenn der <see cref="Value"/> vom Typ <see cref="decimal"/> ist, andernfalls false.</summary>
    /// <returns>true, wenn der Typ des <see cref="Value"/> ein <see cref="decimal"/> ist, andernfalls false.</returns>
    public bool IsDecimal
    {
      get { return Value is decimal; }
    }

    /// <summary>Gibt true zurück, wenn der <see cref="Value"/> vom Typ <see cref="string"/> ist, andernfalls false.</summary>
    /// <returns>true, wenn der Typ des <see cref="Value"/> ein <see cref="string"/> ist, andernfalls false.</returns>
    public bool IsString
    {
      get { return Value is string; }
    }

    /// <summary>Gibt true zurück, wenn der aktuelle <see cref="Value"/> der <see cref="defaultValue"/> ist, andernfalls false.</summary>
    /// <returns>true, wenn der <see cref="Value"/> dem <see cref="defaultValue"/> entspricht, andernfalls false.</returns>
    public bool IsDefaultValue
    {
      get
      {
        // Boxed values of different types never compare equal (an int 5 is not equal to a long 5),
        // so the default is converted first. This throws if the default cannot be converted.
        var convertedDefaultValue = Value.GetType() != defaultValue.GetType() ? Convert.ChangeType(defaultValue, Value.GetType()) : defaultValue;
        return Value.Equals(convertedDefaultValue);
      }
    }

    /// <summary>Wird ausgelöst, wenn <see cref="Value"/> geändert wurde.</summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Gibt die für die aktuelle Option spezifische Zeichenfolgendarstellung zurück.</summary>
    /// <returns>Eine zeichenfolgenformatierte Darstellung dieser Instanz.</returns>
    public override string ToString()
    {
      return Title;
    }

    private void RaisePropertyChanged(string propertyName)
    {
      // Copies the handler to a local so that a handler removed between the check and the call
      // cannot cause a NullReferenceException.
      var handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
