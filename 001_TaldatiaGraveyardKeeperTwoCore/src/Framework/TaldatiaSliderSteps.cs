using System;
using System.Linq;

namespace Taldatia.GraveyardKeeperTwo.Core.Framework
{
    /// <summary>
    /// How far a slider's arrow keys move it, and how many decimals its
    /// value is written with.
    /// </summary>
    public static class TaldatiaSliderSteps
    {
        //The count of steps the range is cut into where the values are
        //neither whole nor carry decimals.
        public const int LeastSteps = 100;

        //Past this a step is so small the nudge reads nowhere, and the
        //binding text stops being wanted.
        private const int _maxDecimals = 4;

        //At or past this a number is taken to carry no decimals.
        private const float _largestExact = 1e15f;

        /// <summary>
        /// How many decimals the slider's value is written with, so every
        /// given value is written exactly, none where the values are whole.
        /// </summary>
        public static int Decimals(bool wholeNumbers, float min, float max, params float[] others)
        {
            if (wholeNumbers) return 0;
            // The widest of min, max and the others wins. For example, 0, 2.5 and 0.125 give 3.
            return others.Append(min).Append(max).Max(DecimalPlaces);
        }

        /// <summary>
        /// How far an arrow key moves the slider: one on a slider that only
        /// holds whole numbers; 1E-N for a slider whose values carry N
        /// decimals; and one hundredth the farthest the slider travels,
        /// rounded to a tidy number - a range of 500 to 1000 going up at
        /// 5 - where the values run on another way.
        /// </summary>
        public static float StepSize(bool wholeNumbers, int decimals, float min, float max)
        {
            if (wholeNumbers) return 1;
            // For example, 2 decimals give 0.01.
            if (decimals > 0) return (float)Math.Pow(10, -decimals);

            double range = (double)max - min;
            // A reversed, empty or infinite range falls back to 1.
            if (!Double.IsFinite(range) || range <= 0) return 1;
            // For example, 500 to 1000 gives 5, power 1 and step 5. 0 to 4300 gives 43, power 10
            // and step 10.
            double large = range / LeastSteps;
            //An epsilon, so a range that is exactly a power of ten - or as
            //close to one as its two endpoints have reached - is read as
            //that power, and not the one below it.
            double power = Math.Pow(10, Math.Floor(Math.Log10(large) + 1e-9));
            //To one place - fifty, or five hundred, rather than the forty-three
            //and change the progression between the endpoints would work out.
            return (float)(large >= 5 * power * 0.999999999 ? 5 * power : power);
        }

        /// <summary>
        /// The decimals a number is written to, at most four, measured
        /// through its decimal value.
        /// </summary>
        public static int DecimalPlaces(float number)
        {
            // NaN, infinities and numbers from 1e15 up count as having no decimals.
            if (!float.IsFinite(number) || Math.Abs(number) >= _largestExact) return 0;

            // Going through decimal writes 0.1f as 0.1 rather than its binary expansion. The
            // format stops at four places.
            string text = ((decimal)number).ToString("0.####",
                System.Globalization.CultureInfo.InvariantCulture);
            int point = text.IndexOf('.');
            // For example, "1.25" has its point at index 1 in a length of 4, which gives 2.
            return point < 0 ? 0 : Math.Min(_maxDecimals, text.Length - point - 1);
        }
    }
}
