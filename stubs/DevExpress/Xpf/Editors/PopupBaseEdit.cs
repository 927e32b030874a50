// Stand-in for DevExpress.Xpf.Editors (DevExpress.Xpf.Core.v18.2): an editor with a popup that can be opened and closed.
using System;

namespace DevExpress.Xpf.Editors
{
    public class PopupBaseEdit : BaseEdit
    {
        public event EventHandler PopupOpened;

        public bool IsPopupOpen { get; private set; }

        public bool StaysPopupOpen { get; set; }

        public void ShowPopup()
        {
            IsPopupOpen = true;
            PopupOpened?.Invoke(this, EventArgs.Empty);
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
        }
    }
}
