// Stand-in for wyDay.Controls.SplitButton, an outside control that NuGet does not serve. Written
// from its callers (frmLogin's instance button, Form1's export button): a Button that, with
// ShowSplit on, draws an arrow at its right edge; a press on the arrow opens the button's
// ContextMenuStrip below it instead of raising Click. Elsewhere it is a plain Button.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace wyDay.Controls
{
    public class SplitButton : Button
    {
        private const int SplitWidth = 18;
        private bool showSplit;
        private bool menuOpened;

        public bool ShowSplit
        {
            get { return showSplit; }
            set
            {
                showSplit = value;
                // The right padding keeps the text off the arrow and widens an AutoSize button.
                Padding = new Padding(Padding.Left, Padding.Top, value ? SplitWidth : Padding.Left, Padding.Bottom);
                Invalidate();
            }
        }

        private bool InSplit(Point location)
        {
            return showSplit && location.X >= Width - SplitWidth;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            menuOpened = e.Button == MouseButtons.Left && InSplit(e.Location) && ContextMenuStrip != null;
            if (menuOpened)
            {
                ContextMenuStrip.Show(this, new Point(0, Height));
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            menuOpened = false;
        }

        protected override void OnClick(EventArgs e)
        {
            // The press that opened the menu is not a click of the button itself.
            if (!menuOpened) base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!showSplit) return;
            int left = Width - SplitWidth;
            int middle = Height / 2;
            using (var pen = new Pen(SystemColors.ControlDark))
            {
                pevent.Graphics.DrawLine(pen, left, 4, left, Height - 5);
            }
            using (var brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
            {
                pevent.Graphics.FillPolygon(brush, new[]
                {
                    new Point(left + 5, middle - 2), new Point(left + 13, middle - 2), new Point(left + 9, middle + 2)
                });
            }
        }
    }
}
