using System.Windows.Forms;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// An image animation and the control that shows the image.
    /// </summary>
    public class ImageAnimator
    {
        public Control Control { get; set; }
    }
}
