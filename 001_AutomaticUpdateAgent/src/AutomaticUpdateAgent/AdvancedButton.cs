/*
 * Makes a Label act as an image button: it swaps its Image among four caller-assigned pictures by
 * hover, left-button and Enabled state. Mouse-enter and mouse-leave record the hover flag, and
 * each mouse and enabled-change override calls the base first, then UpdateButtonImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AutomaticUpdateAgent
{
    public class AdvancedButton : Label
    {
        /// <summary>
        /// Public fields set by the caller; one left null shows no image in its state.
        /// </summary>
        public Image ButtonImage;
        public Image ButtonDisabledImage;
        public Image ButtonHoverImage;
        public Image ButtonPressedImage;

        /// <summary>
        /// Only the enter and leave overrides change this, so hover and pressed images need the
        /// pointer to have entered.
        /// </summary>
        private bool mouseIn;

        public AdvancedButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.Cursor = Cursors.Hand;
            this.Text = "";//no text
            this.BackColor = System.Drawing.Color.White;
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            UpdateButtonImage();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            UpdateButtonImage();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            mouseIn = true;
            base.OnMouseEnter(e);
            UpdateButtonImage();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            mouseIn = false;
            base.OnMouseLeave(e);
            UpdateButtonImage();
        }


        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            UpdateButtonImage();
        }

        /// <summary>
        /// Assigning the image fields does not refresh the label, so callers can call this
        /// afterwards to apply them.
        /// </summary>
        public void UpdateButtonImage()
        {
            if (mouseIn)
            {
                if (Enabled)
                {
                    if (mouseIn)
                    {
                        // Form.MouseButtons is the current global mouse state, so Left plus
                        // another held button compares unequal and shows the hover image.
                        if (Form.MouseButtons == MouseButtons.Left)
                        {
                            Image = ButtonPressedImage;
                        }
                        else
                        {
                            Image = ButtonHoverImage;
                        }
                    }
                    else
                    {
                        Image = ButtonImage;
                    }
                }
                else
                {
                    Image = ButtonDisabledImage;
                }
            }
            else
            {
                // Pointer outside: e.g. Enabled false gives ButtonDisabledImage, whatever buttons
                // are held.
                if (Enabled)
                {
                    Image = ButtonImage;
                }
                else
                {
                    Image = ButtonDisabledImage;
                }
            }
        }

    }
}
