/*
 * Draws a horizontal bar gauge: on each paint, SignalValue is mapped linearly from the MinValue to
 * MaxValue range onto the inner width, filled in DisplayColor and outlined in black.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SkySonde_Server
{
    public partial class SignalStrengthControl : UserControl
    {

        /// <summary>
        /// Setting this does not repaint by itself; the bar changes on the next paint.
        /// </summary>
        public double SignalValue { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public Color DisplayColor { get; set; }

        public SignalStrengthControl()
        {
            MaxValue = 100;
            MinValue = 0;
            DisplayColor = Color.Green;

            InitializeComponent();
        }

        private void SignalStrengthControl_Paint(object sender, PaintEventArgs e)
        {

            var g = e.Graphics;

            var p = Pens.Black;
            var b = new SolidBrush(DisplayColor);

            var left = 2;
            var top = 2;
            var length = Width - 4;
            var thickness = Height - 4;
             
            // With width 104 the length is 100, so range 0 to 100 and value 30 give a 30 pixel
            // fill; values outside the range clamp to empty or full.
            var displayLength = (SignalValue - MinValue) / (MaxValue - MinValue) * length;
            if (displayLength < 0) displayLength = 0;
            if (displayLength > length) displayLength = length;

            g.FillRectangle(b, left, top, (int)displayLength, thickness);
            b.Dispose();
            g.DrawRectangle(p, left, top, length, thickness);
        }
    }
}
