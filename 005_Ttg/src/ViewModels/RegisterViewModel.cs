/*
 * Holds a serial number that data bindings can observe through change notifications.
 */
using System;
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.ViewModels
{
  public sealed class RegisterViewModel : ViewModelBase
  {
    private String serialNumber;

    public String SerialNumber
    {
      get { return this.serialNumber; }
      set
      {
        // Strings compare by value here, so assigning the same text again raises no notification.
        if (this.serialNumber != value)
        {
          this.serialNumber = value;
          RaisePropertyChanged("SerialNumber");
        }
      }
    }

    public RegisterViewModel()
    {
      
    }
  }
}
