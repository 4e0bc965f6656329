// Stand-in for the Gui.Wizard control library, which no package registry serves.
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// A page's top band: the title in bold, the description below it, the image on the right.
    /// </summary>
    public class Header : UserControl
    {
        private string title = "";
        private string description = "";
        private Image image;

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; Invalidate(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                e.Graphics.DrawString(title, bold, Brushes.Black, 8, 8);
            }
            e.Graphics.DrawString(description, Font, Brushes.Black,
                new RectangleF(16, 26, Width - 80, Height - 28));
            if (image != null)
            {
                e.Graphics.DrawImage(image, Width - 56, 8, 48, 48);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
