// Stand-in for the windowing part of the MathNet.Filtering library, which no package registry
// here serves: the 14 windows SkySonde Server picks from, with their shapes taken from
// MathNet.Numerics.Window.

namespace MathNet.Filtering.Windowing
{
    /// <summary>
    /// Window of a settable width; Precompute computes the coefficients for the current width.
    /// </summary>
    public abstract class Window
    {
        private double[] coefficients;

        public int Width { get; set; }

        public void Precompute()
        {
            coefficients = ComputeWindowCoefficients(Width);
        }

        /// <summary>
        /// Returns a copy of the Width coefficients, computing them first if the width changed.
        /// </summary>
        public double[] CopyToArray()
        {
            if (coefficients == null || coefficients.Length != Width)
            {
                Precompute();
            }
            return (double[])coefficients.Clone();
        }

        protected abstract double[] ComputeWindowCoefficients(int width);
    }

    public class BartlettHannWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.BartlettHann(width);
    }

    public class BartlettWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Bartlett(width);
    }

    public class BlackmanHarrisWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.BlackmanHarris(width);
    }

    public class BlackmanNuttallWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.BlackmanNuttall(width);
    }

    public class BlackmanWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Blackman(width);
    }

    public class CosineWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Cosine(width);
    }

    public class FlatTopWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.FlatTop(width);
    }

    public class GaussWindow : Window
    {
        private readonly double sigma;

        public GaussWindow(double sigma)
        {
            this.sigma = sigma;
        }

        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Gauss(width, sigma);
    }

    public class HammingWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Hamming(width);
    }

    public class HannWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Hann(width);
    }

    public class LanczosWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Lanczos(width);
    }

    public class NuttallWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Nuttall(width);
    }

    public class RectangularWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Dirichlet(width);
    }

    public class TriangularWindow : Window
    {
        protected override double[] ComputeWindowCoefficients(int width) => Numerics.Window.Triangular(width);
    }
}
