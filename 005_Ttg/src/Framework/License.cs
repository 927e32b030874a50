using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Jalbebex.Ttg.Framework
{
  /// <summary>Beschreibt eine Software-Lizenz.</summary>
  [Serializable]
  public sealed class License
  {
    /// <summary>Gibt den Zeitstempel der aktuellen Lizenz zurück oder legt ihn fest.</summary>
    public long Timestamp { get; set; }

    /// <summary>Gibt die Schulnummer der aktuellen Lizenz zurück oder legt sie fest.</summary>
    public string SchoolNumber { get; set; }

    /// <summary>Gibt den Schulnamen der aktuellen Lizenz zurück oder legt ihn fest.</summary>
    public string SchoolName { get; set; }

    /// <summary>Gibt das Bundesland der aktuellen Lizenz zurück oder legt es fest.</summary>
    public FederalState FederalState { get; set; }

    /// <summary>Gibt die Schulform der aktuellen Lizenz zurück oder legt sie fest.</summary>
    public SchoolType SchoolType { get; set; }

    /// <summary>Gibt den Lizenztyp der aktuellen Lizenz zurück oder legt ihn fest.</summary>
    public LicenseType Type { get; set; }

    /// <summary>Gibt den Lizenzinhaber der aktuellen Lizenz zurück oder legt ihn fest.</summary>
    public string Owner { get; set; }

    /// <summary>Gibt an, ob die aktuelle Lizenz ein Abo ist.</summary>
    /// <returns>true, wenn die aktuellen Lizenz ein Abo ist, andernfalls false.</returns>
    public bool IsSubscription { get; set; }

    /// <summary>Gibt allgemein an, ob in der aktuellen Lizenz das Netzwerkmodul enthalten ist.</summary>
    /// <returns>true, wenn das Netzwerkmodul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    public bool HasNetworkModule { get; set; }

    /// <summary>Gibt die Anzahl der maximalen Netzwerkclients der aktuellen Lizenz zurück oder legt sie fest.</summary>
    public int MaximumNetworkClients { get; set; }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz das Berichtsmodul enthält.</summary>
    /// <returns>true, wenn das Berichtsmodul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    public bool HasReportModule { get; set; }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz das Verweismodul enthält.</summary>
    /// <returns>true, wenn das Verweismodul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    public bool HasReferenceModule { get; set; }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz das Dokumentationsmodul enthält.</summary>
    /// <returns>true, wenn das Dokumentationsmodul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    public bool HasDocumentationModule { get; set; }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz eines der Module enthält.</summary>
    /// <returns>true, wenn ein Modul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    [XmlIgnore]
    public bool HasAnyModule
    {
      // The derived properties are marked XmlIgnore so they are not serialized. HasScoreModule is
      // not part of this check, so a license with only the score module counts as having no
      // module. HasScoreModule is marked OptionalField, so older binary streams without it still
      // deserialize, leaving it false.
      get { return HasReportModule || HasReferenceModule || HasDocumentationModule || HasNetworkModule; }
    }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz ein aktives Abo ist.</summary>
    /// <returns>true, wenn die aktuelle Lizenz ein aktives Abo ist, andernfalls false.</returns>
    [XmlIgnore]
    public bool IsActiveSubscription
    {
      // Timestamp is read as DateTime ticks and marks the last active day. Today has no time part,
      // so the subscription stays active through that whole day. This check does not look at
      // IsSubscription. A Timestamp of 0 is DateTime.MinValue, which is never active. Negative or
      // too large ticks throw ArgumentOutOfRangeException.
      get { return DateTime.Today <= new DateTime(Timestamp); }
    }

    /// <summary>Gibt allgemein an, ob die aktuelle Lizenz das Notenmodul enthält.</summary>
    /// <returns>true, wenn das Notenmodul in der aktuellen Lizenz enthalten ist, andernfalls false.</returns>
    [OptionalField(VersionAdded = 2)]
    public bool HasScoreModule;
  }
}
