using System;
using System.Collections.Generic;

namespace MathNet.Filtering.FIR
{
    /// <summary>
    /// A direct-form realtime/online FIR filter.
    /// </summary>
    public class OnlineFirFilterFloat
    {
        /// <summary>
        /// The first half holds b0..bN-1 and the second half repeats them, so the dot product can
        /// start anywhere in the first half and read N straight entries without wrapping.
        /// </summary>
        private readonly float[] _coefficients;
        private readonly float[] _buffer;
        private int _offset;
        private readonly int _size;

        /// <param name="coefficients">Array of coefficients [b0, b1, b2, ..], i.e. b0 is coefficients[0]</param>
        public OnlineFirFilterFloat(IList<float> coefficients)
        {
            _size = coefficients.Count;
            _buffer = new float[_size];
            _coefficients = new float[_size << 1];

            // duplicate to unroll buffer wrapping
            for (var i = 0; i < _size; i++)
            {
                _coefficients[i] = _coefficients[_size + i] = coefficients[i];
            }
        }

        /// <summary>Processes and filters one sample.</summary>
        /// <param name="sample">The sample value.</param>
        /// <returns>The processed, filtered sample.</returns>
        public float ProcessSample(float sample)
        {
            // The write position walks backwards through the ring, so the newest sample always
            // sits at _offset and older ones follow it. With 4 taps, offsets go 3, 2, 1, 0, 3...
            _offset = _offset != 0 ? _offset - 1 : _size - 1;
            _buffer[_offset] = sample;

            float output = 0;
            var j = 0;
            // Starting at _size - _offset pairs _buffer[_offset] (newest) with b0. Example: size
            // 4, offset 1 gives k = 3..6, so buffer[1] meets coefficient[4], which is b0.
            var k = _size - _offset;
            while (j < _size)
            {
                output += _buffer[j++]*_coefficients[k++];
            }

            return output;
        }

        /// <summary>
        /// Resets all internal state, i.e. delay buffers. Filter coefficients are kept.
        /// </summary>
        public void Reset()
        {
            // Only the history is cleared; _offset keeps its value, which is harmless because
            // every slot is zero.
            for (var i = 0; i < _buffer.Length; i++)
            {
                _buffer[i] = 0;
            }
        }
    }
}
