using System;

namespace Jalbebex.Ttg.Engine.UI
{
    public sealed class CloseEventArgs : EventArgs
    {
        public CloseEventArgs(bool? result)
        {
            Result = result;
        }

        /// <summary>
        /// <b>true</b>, wenn bestätigt, <b>false</b>, wenn abgebrochen wurde, sonst <b>null</b>.
        /// </summary>
        public bool? Result { get; private set; }
    }
}
