using System.Windows.Forms;
using System.Drawing;

namespace SkySonde_Server
{
    public partial class SignalStrengthControl : UserControl
    {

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

            var x = 2;
            var y = 2;
            // The bar runs horizontally, so its length comes from Width and its thickness from
            // Height, each inset 2 px inside the border.
            var height = Width - 4;
            var eachWidth = Height - 4;
             
            // For example, Min 0, Max 100, Signal 25 and Width 204 give 0.25 * 200 = 50 px.
            var displayHeight = (SignalValue - MinValue) / (MaxValue - MinValue) * height;
            if (displayHeight < 0) displayHeight = 0;
            if (displayHeight > height) displayHeight = height;

            g.FillRectangle(b, (int)(y), (int)(x), (int)displayHeight, eachWidth);
            b.Dispose();
            g.DrawRectangle(p, (int)(y), (int)(x), (int)height, eachWidth);
        }
    }
}
