#region Using-Direktiven

using System;
using System.Globalization;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Text;
using Jalbebex.Ttg.Engine.UI;

#endregion

namespace Jalbebex.Ttg.ViewModels
{
  /// <summary>
  /// Represents the view-model for the select server dialog.
  /// </summary>
  public sealed class SelectServerViewModel : ViewModelBase
  {
    #region Fields

    private String selectedServer;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the SelectServerViewModel class.
    /// </summary>
    public SelectServerViewModel()
    {
      Title = "Angaben zum Netzwerkserver";
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the selected server.
    /// </summary>
    /// <value>The selected server.</value>
    public String SelectedServer
    {
      get { return this.selectedServer; }
      [NotNull]
      set
      {
        if (this.selectedServer != value)
        {
          this.selectedServer = value;
          RaisePropertyChanged("SelectedServer");
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// When implemented in a derived class, validates a property for the specified property name.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    /// <returns>An error string.</returns>
    protected override String ValidateProperty(String propertyName)
    {
      if (propertyName == "SelectedServer")
      {
        // Value must not be null or empty.
        if (String.IsNullOrEmpty(this.SelectedServer))
          return "Bitte geben Sie die IP-Adresse des Netzwerkservers ein.";

        // Must contain 4 parts separated by a point.
        var parts = this.SelectedServer.Split('.');
        // Split keeps empty entries, so "1.2.3." gives four parts; the empty last part fails
        // TryParse below and gets the range message.
        if (parts.Length != 4)
          return "Die IP-Adresse muss aus vier Zahlen bestehen, jeweils getrennt durch einen Punkt (z.B. 192.168.1.1).";

        // Each part must be a number from 0 to 255.
        foreach (var part in parts)
        {
          int value;
          // NumberStyles.Integer accepts surrounding whitespace and a leading sign, so " 10" or
          // "+10" pass; the sign symbols come from the current culture.
          if (!Int32.TryParse(part, NumberStyles.Integer, CultureInfo.CurrentCulture.NumberFormat, out value) || value < 0 || value > 255)
            return "Jede Zahl der IP-Adresse muss zwischen 0 und 255 liegen.";
        }
      }

      // Null means no error; every property other than SelectedServer is always reported valid.
      return null;
    }

    #endregion
  }
}
