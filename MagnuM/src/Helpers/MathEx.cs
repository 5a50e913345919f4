/*
 * Finds, by repeatedly halving the range 0 to 100, an input whose func output lies within 0.1 of
 * y.
 */
using System;

namespace MagnuM.Helpers
{
    public static class MathEx
    {
        public static double CalcInvertValue(this double y, Func<double, double> func)
        {
            var min = 0d;
            var max = 100d;
            var avg = (max + min) / 2d;

            var funcResultY = func(avg);
            // Assumes func decreases over that range and the loop ends only once the tolerance is
            // met; for 100 - x and y 30 it tries 50, 75 and 62.5, and stops at about 69.92.
            while (Math.Abs(funcResultY - y) > 0.1)
            {
                if (funcResultY < y)
                {
                    max = avg;
                    avg = (min + avg) / 2;
                }
                else
                {
                    min = avg;
                    avg = (max + avg) / 2;
                }
                funcResultY = func(avg);
            }

            return avg;
        }
    }
}
