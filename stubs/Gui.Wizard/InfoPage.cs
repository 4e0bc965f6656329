// Stand-in for the Gui.Wizard control library, which no package registry serves.
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// A welcome or closing page: the image down the left side, the title and text beside it.
    /// </summary>
    public class InfoPage : UserControl
    {
        private string pageTitle = "";
        private string pageText = "";
        private Image image;

        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; Invalidate(); }
        }

        public string PageText
        {
            get { return pageText; }
            set { pageText = value; Invalidate(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (image != null)
            {
                e.Graphics.DrawImage(image, 0, 0, 164, Height);
            }
            using (Font titleFont = new Font(Font.FontFamily, 12, FontStyle.Bold))
            {
                e.Graphics.DrawString(pageTitle, titleFont, Brushes.Black,
                    new RectangleF(172, 16, Width - 180, 48));
            }
            e.Graphics.DrawString(pageText, Font, Brushes.Black,
                new RectangleF(172, 72, Width - 180, Height - 80));
        }
    }
}
