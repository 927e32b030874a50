// Stand-in for DevExpress.XtraReports.UserDesigner (DevExpress.XtraReports.v18.2.Extensions): the designer window: a form with the designer panel and a save button that runs the save command.
using System.Windows.Forms;

namespace DevExpress.XtraReports.UserDesigner
{
    public class XRDesignFormEx : Form
    {
        public XRDesignFormEx()
        {
            Text = "Vorlage bearbeiten";
            DesignPanel = new XRDesignPanel { Dock = DockStyle.Fill };
            var saveButton = new Button { Text = "Speichern", Dock = DockStyle.Bottom };
            saveButton.Click += (sender, args) => DesignPanel.ExecCommand(ReportCommand.SaveFile, new object[0]);
            Controls.Add(DesignPanel);
            Controls.Add(saveButton);
        }

        public XRDesignPanel DesignPanel { get; }
    }
}
