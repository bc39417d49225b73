using System;
using System.Windows.Forms;

namespace SkySonde_Server
{
    /// <summary>
    /// Numeric up/down control that fixes the mousewheel scrolling behavior on the control
    /// </summary>
    public class NumericUpDownFix : NumericUpDown
    {
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // block the Handled event so the mouse doesn't scroll the form
            if (e is HandledMouseEventArgs ev)
            {
                ev.Handled = true;
            }

            // Only the sign of Delta counts: one Increment per event, clamped because Value throws
            // outside Minimum..Maximum. The base handler is never called.
            if (e.Delta > 0)
            {
                // Wheel rolled up
                Value = Math.Min(Maximum, Value + Increment);
            }
            else if (e.Delta < 0)
            {
                // Wheel rolled down
                Value = Math.Max(Minimum, Value - Increment);
            }
        }
    }
}
