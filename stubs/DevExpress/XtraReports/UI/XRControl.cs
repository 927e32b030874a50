// Stand-in for DevExpress.XtraReports.UI (DevExpress.XtraReports.v18.2): a report control with its plain properties and child controls; nothing is drawn.
// Its text is filled from the report's current data row: a "Text" data binding, else each [Field] in the text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public abstract class XRControl : Component
    {
        private XRControlCollection controls;
        private string name = string.Empty;

        public string Name
        {
            get { return name; }
            set { name = value ?? string.Empty; }
        }

        public object Tag { get; set; }

        public virtual string Text { get; set; } = string.Empty;

        public bool Visible { get; set; } = true;

        public Font Font { get; set; } = new Font("Times New Roman", 9.75f);

        public Color ForeColor { get; set; } = Color.Black;

        public Color BackColor { get; set; } = Color.Transparent;

        public Color BorderColor { get; set; } = Color.Black;

        public float BorderWidth { get; set; } = 1f;

        public BorderSide Borders { get; set; }

        public BorderDashStyle BorderDashStyle { get; set; }

        public PaddingInfo Padding { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public bool Multiline { get; set; }

        public bool WordWrap { get; set; } = true;

        public bool CanGrow { get; set; } = true;

        public bool KeepTogether { get; set; }

        public string StyleName { get; set; } = string.Empty;

        public StylePriority StylePriority { get; } = new StylePriority();

        public float Angle { get; set; }

        public PointF LocationF { get; set; }

        public SizeF SizeF { get; set; } = new SizeF(100f, 25f);

        public float LeftF
        {
            get { return LocationF.X; }
            set { LocationF = new PointF(value, LocationF.Y); }
        }

        public float TopF
        {
            get { return LocationF.Y; }
            set { LocationF = new PointF(LocationF.X, value); }
        }

        public float WidthF
        {
            get { return SizeF.Width; }
            set { SizeF = new SizeF(value, SizeF.Height); }
        }

        public virtual float HeightF
        {
            get { return SizeF.Height; }
            set { SizeF = new SizeF(SizeF.Width, value); }
        }

        public float BottomF
        {
            get { return TopF + HeightF; }
        }

        public int Left
        {
            get { return (int)LeftF; }
            set { LeftF = value; }
        }

        public int Top
        {
            get { return (int)TopF; }
            set { TopF = value; }
        }

        public int Width
        {
            get { return (int)WidthF; }
            set { WidthF = value; }
        }

        public int Height
        {
            get { return (int)HeightF; }
            set { HeightF = value; }
        }

        public XRBindingCollection DataBindings { get; } = new XRBindingCollection();

        public XRControl Parent { get; internal set; }

        public XRControlCollection Controls
        {
            get { return controls ?? (controls = new XRControlCollection(this)); }
        }

        public XtraReport Report
        {
            get
            {
                var control = this;
                while (control != null && !(control is XtraReport))
                    control = control.Parent;
                return (XtraReport)control;
            }
        }

        public IEnumerable<T> AllControls<T>() where T : XRControl
        {
            foreach (var child in Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (var grandChild in child.AllControls<T>())
                    yield return grandChild;
            }
        }

        internal virtual VisualBrick CreateBrick()
        {
            // Unlike DevExpress, nothing is drawn here. The brick is a plain label, or a panel
            // holding its visible children's bricks, and it carries only text, font, border width
            // and bounds, with no colors, borders or alignment.
            var brick = Controls.Count > 0 ? new PanelBrick() : (VisualBrick)new LabelBrick();
            return FillBrick(brick);
        }

        private string FillText()
        {
            var report = Report;
            if (report == null)
                return Text;
            var binding = DataBindings.FirstOrDefault(b => b.PropertyName == "Text");
            if (binding != null)
                return Convert.ToString(report.GetFieldValue(binding.DataMember)) ?? string.Empty;
            // In this stub each [name] is looked up as a field of the current row, with the
            // report's Field!Format rule. A name that is not found stays in the text with its
            // brackets. With no report above the control, the text comes back as written.
            return Regex.Replace(Text ?? string.Empty, @"\[([^\[\]]+)\]", match =>
            {
                object value;
                return report.TryGetFieldValue(match.Groups[1].Value, out value) ? Convert.ToString(value) : match.Value;
            });
        }

        internal VisualBrick FillBrick(VisualBrick brick)
        {
            brick.BrickOwner = this;
            brick.Text = FillText();
            brick.Font = Font;
            brick.BorderWidth = BorderWidth;
            brick.Rect = new RectangleF(LocationF, SizeF);
            var panel = brick as PanelBrick;
            if (panel != null)
            {
                foreach (var control in Controls)
                {
                    if (control.Visible)
                        panel.InnerBricks.Add(control.CreateBrick());
                }
            }
            return brick;
        }
    }
}
