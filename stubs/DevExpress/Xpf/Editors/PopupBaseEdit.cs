// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): an editor with a popup that can be opened and closed.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class PopupBaseEdit : BaseEdit
    {
        public event RoutedEventHandler PopupOpened;

        public bool IsPopupOpen { get; private set; }

        public bool StaysPopupOpen { get; set; }

        public void ShowPopup()
        {
            IsPopupOpen = true;
            PopupOpened?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Here this only clears the flag; DevExpress also raises its popup closing events.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
        }
    }
}
