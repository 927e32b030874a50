// Stand-in for DevExpress.Xpf.Bars.BarItem (DevExpress.Xpf.Core.v18.2): a command of a bar or ribbon with its caption; clicking raises ItemClick.
using System;
using System.Windows;
using System.Windows.Input;

namespace DevExpress.Xpf.Bars
{
    public class BarItem : FrameworkContentElement
    {
        public event EventHandler ItemClick;

        public object Content { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public void PerformClick()
        {
            ItemClick?.Invoke(this, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }
}
