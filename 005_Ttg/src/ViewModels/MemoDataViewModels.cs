/*
 * Event arguments with a writable RichEditControl property, so one side of the event can set the
 * rich-edit control and the other side can read it.
 */
using DevExpress.Xpf.RichEdit;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.UI;
using System;

namespace Jalbebex.Ttg.ViewModels
{
    public sealed class GetRtfTextEventArgs : EventArgs
    {
        public GetRtfTextEventArgs()
        {

        }

        public RichEditControl RichEditControl
        {
            get;
            set;
        }
    }
}
