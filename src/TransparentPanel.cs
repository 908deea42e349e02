/*
 * A panel that lets what lies behind it show through, then paints a BackColor tint at a set
 * opacity with an optional image on top.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FogofDM
{
    public class TransparentPanel : Panel
    {
        /// <summary>
        /// This extended window style is added in CreateParams, so windows beneath this one paint
        /// before it does.
        /// </summary>
        private const int WS_EX_TRANSPARENT = 32;
        private Image _Image;
        private int opacity = 50;
        public TransparentPanel() 
        {
            // Opaque stops the background from being erased, which would hide what is behind the
            // panel.
            SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);   
        }
        public TransparentPanel(System.ComponentModel.IContainer container) : this()
        {
            container.Add(this);
        }
        [DefaultValue(50)]
        public int Opacity
        {
            get { return opacity; }
            set
            {
                // Opacity is a percentage: 0 and 100 are allowed, and anything outside that range
                // throws.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentException("value must be between 0 and 100");
                }
                opacity = value;
            }
        }
        public Image Image
        {
            get { return _Image; }
            set { _Image = value; }
        }
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TRANSPARENT;
                return cp;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // The percentage becomes alpha by integer division, so 50 gives 50 * 255 / 100 = 127.
            using (SolidBrush b = new SolidBrush(Color.FromArgb(opacity * 255 / 100, this.BackColor)))
            {
                e.Graphics.FillRectangle(b, this.ClientRectangle);
            }
            // The image is drawn at the top-left corner at its own size, not scaled to the panel.
            if (_Image != null) e.Graphics.DrawImage(_Image, new Point(0, 0));
            base.OnPaint(e);
        }
    }
}
