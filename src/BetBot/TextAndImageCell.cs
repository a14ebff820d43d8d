using System.Drawing;
using System.Windows.Forms;

namespace BetBot
{
    /// <summary>
    /// A grid text cell that can also show an image (market status, P/L reasons) at its left,
    /// with the text moved right of it.
    /// </summary>
    public class TextAndImageCell : DataGridViewTextBoxCell
    {
        private Image image;

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Style.Padding = new Padding(image == null ? 0 : image.Width + 4, 0, 0, 0);
                if (DataGridView != null)
                {
                    DataGridView.InvalidateCell(this);
                }
            }
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (image != null)
            {
                graphics.DrawImage(image, cellBounds.Left + 2, cellBounds.Top + (cellBounds.Height - image.Height) / 2, image.Width, image.Height);
            }
        }
    }
}
