using System;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Beschreibt ein Update.</summary>
  public sealed class Update
  {
    /// <summary>Initialisiert eine neue Instanz der <see cref="Update"/>-Klasse.</summary>
    /// <param name="address">Die Addresse.</param>
    /// <param name="version">Die Version.</param>
    /// <param name="isRequired">Gibt an, ob das Update erforderlich ist.</param>
    public Update(string address, Version version, bool isRequired)
    {
      // The arguments are stored without checks, so address and version may be null. All setters
      // are private, so the values are fixed for the instance's lifetime.
      Address = address;
      Version = version;
      IsRequired = isRequired;
    }

    /// <summary>Gibt die Adresse zurück.</summary>
    /// <returns>Die Adresse.</returns>
    public string Address { get; private set; }

    /// <summary>Gibt die Version zurück.</summary>
    /// <returns>Die Version.</returns>
    public Version Version { get; private set; }

    /// <summary>Gibt an, ob das Update erforderlich ist.</summary>
    /// <returns>true, wenn das Update erforderlich ist, andernfalls false.</returns>
    public bool IsRequired { get; private set; }
  }
}
