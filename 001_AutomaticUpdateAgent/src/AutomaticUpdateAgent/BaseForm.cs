/*
 * Draws a borderless white form with rounded corners, a system drop shadow and a drag-to-move top
 * strip. OnPaint first floods the client area with the designer's TransparencyKey color, then
 * fills a rounded path over it in white, so the corners outside the path become see-through.
 * Dragging only works on controls passed to AssignHandlers: a left press within the top 29 pixels
 * sets captionPressed, and the next left-button move hands the drag to Windows as a title-bar
 * press.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AutomaticUpdateAgent
{
    public partial class BaseForm : Form
    {
        private const int CS_DROPSHADOW = 0x00020000;
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        public const int WM_ENTERSIZEMOVE = 0x231;
        
        public BaseForm()
        {
            InitializeComponent();
        }



        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Same color as TransparencyKey, so every pixel the rounded path leaves uncovered is
            // shown as transparent.
            e.Graphics.Clear(Color.FromArgb(253,0,0));
            Rectangle r = this.ClientRectangle;
            // Shrinks the rectangle by one pixel so the border stroke on the right and bottom
            // edges stays inside the client area instead of being clipped.
            r.Width -= 1;
            r.Height -= 1;
            using (Pen borderPen = new Pen(Color.FromArgb(223, 223, 223)))
                RoundRectangle(e.Graphics, r, 8, "", Color.White, Color.White,  Color.Black, borderPen, false, null, null,false,false);

        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cParms = base.CreateParams;
                // The class style is read when the window handle is created, so the shadow applies
                // only to handles created after this getter runs.
                cParms.ClassStyle |= CS_DROPSHADOW;
                return cParms;
            }
        }



        /// <summary>
        /// Builds a closed path clockwise from the bottom-left. Each corner is an arc of an ellipse
        /// rad wide and tall, so rad 8 gives corners of radius 4, and GraphicsPath links
        /// consecutive arcs with straight lines. leftScip or rightScip replaces that side's two
        /// corners with a straight edge.
        /// </summary>
        public static void RoundRectangle(Graphics gr, Rectangle rect, int rad, string text, Color col1, Color col2,
                                          Color textColor, Pen borderPen, bool showOutLine, StringFormat sf, Font f,
                                          Boolean leftScip, Boolean rightScip)
        {
            // A 90-degree angle makes the gradient run from col1 at the top to col2 at the bottom;
            // OnPaint passes white twice, giving a flat fill.
            LinearGradientBrush b = new LinearGradientBrush(rect, col1, col2, 90.0f);
            System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
            #region drawing
            if (!leftScip)
            {
                p.AddArc(rect.X, rect.Bottom - rad, rad, rad, 90, 100);
                p.AddArc(rect.X, rect.Y, rad, rad, 180, 100);
            }
            else
            {
                p.AddLine(rect.X, rect.Bottom, rect.X, rect.Y);
            }
            if (!rightScip)
            {
                p.AddArc(rect.Right - rad, rect.Y, rad, rad, 270, 100);
                p.AddArc(rect.Right - rad, rect.Bottom - rad, rad, rad, 0, 100);
            }
            else
            {
                p.AddLine(rect.Right, rect.Y, rect.Right, rect.Bottom);
            }


            p.CloseFigure();
            gr.FillPath(b, p);
            gr.DrawPath(borderPen, p); 
            if (showOutLine)
            {
                // Adds a white highlight inset by rad/2 along the bottom and right edges, plus the
                // bottom-right corner arc.
                gr.DrawLine(Pens.White, rect.Left + rad / 2, rect.Bottom - 1, rect.Right - rad / 2, rect.Bottom - 1);
                gr.DrawLine(Pens.White, rect.Right - 1, rect.Y + rad / 2, rect.Right - 1, rect.Bottom - rad / 2);
                gr.DrawArc(Pens.White, rect.Right - rad - 1, rect.Bottom - rad - 1, rad, rad, 0, 100);
            }

            #endregion
            b.Dispose();
            p.Dispose();
            // Text is drawn only when a StringFormat and non-empty text are both given; rect is a
            // struct copy, so the 2-pixel shift does not reach the caller.
            if (sf != null && !String.IsNullOrEmpty(text))
            {
                rect.Y += 2;
                using (SolidBrush textBrush = new SolidBrush(textColor))
                    gr.DrawString(text, f, textBrush, rect, sf);
            }

        }


       


        #region dragable

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, uint wParam, uint lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Each call adds another pair of handlers, so passing a control twice subscribes it twice.
        /// </summary>
        public void AssignHandlers(Control[] c)
        {
            for (int i = 0; i < c.Length; i++)
            {
                c[i].MouseDown += new MouseEventHandler(OnMouseDown);
                c[i].MouseMove += new MouseEventHandler(OnMouseMove);

            }
        }

        // Set by a press in the top strip; only then does a move drag the window.
        private bool captionPressed;

        //events for moving the window
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            captionPressed = false;
            if (sender is Control)
            {
                // Converts the press into form client coordinates. Example: a press at Y 10 in a
                // control placed at form Y 25 gives 35, which is past 29, so no drag starts.
                if (this.PointToClient((sender as Control).PointToScreen(e.Location)).Y > 29) return;
            }
            captionPressed = true;
            this.BringToFront();
            Activate();
            
            ((Control)sender).Capture = false;
        }


        private void OnMouseMove(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && captionPressed)
            {
                // WM_NCLBUTTONDOWN with HT_CAPTION makes Windows run its own window-move loop, as
                // if the title bar had been pressed.
                BaseForm.SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }
        #endregion

        #region Visuals
        /// <summary>
        /// These boxes load images from resources but stay hidden, and sit outside the 421x232
        /// client area.
        /// </summary>
        public PictureBox minimizePressedSrcPictureBox;
        public PictureBox minimizeHoverSrcPictureBox;
        public PictureBox minimizeSrcPictureBox;
        public PictureBox closePressedSrcPictureBox;
        public PictureBox closeHoverSrcPictureBox;
        public PictureBox closeSrcPictureBox;
        public PictureBox viewPressedSrcPictureBox;
        public PictureBox viewHoverSrcPictureBox;
        public PictureBox viewSrcPictureBox;
        public PictureBox buttonImage4;
        public PictureBox buttonImage3;
        public PictureBox buttonImage2;
        public PictureBox buttonImage1;
        #endregion




    }
}
