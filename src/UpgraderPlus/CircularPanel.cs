/*
 * Draws a red disc with a black ring, and each paint clips the panel to an ellipse slightly larger
 * than the drawn outline.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
namespace UpgraderPlus
{
    public class CircularPanel : Panel
    {
        public CircularPanel()
        {
            BackColor = Color.Red;
            Size = new Size(30, 30);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GraphicsPath path = new GraphicsPath();
            // smaller edges to fit big one
            Rectangle rc = ClientRectangle;
            // With the default 30x30 size, shrinking by 10 per side gives a 10x10 ellipse at
            // (10,10), and the clip region below uses 12x12 at (9,9).
            rc.Inflate(-10, -10);
            Pen p = new Pen(Brushes.Black);
            p.Width = 2.5f;
            e.Graphics.DrawEllipse(p, rc);
            // make a circular region                
            rc.Inflate(1, 1);
            path.AddEllipse(rc);
            Region = new Region(path);

            base.OnPaint(e);
        }
    }
}
