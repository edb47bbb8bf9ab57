/*
 * Wraps one shared Random behind static helpers for float, int and bool values, and Init must run
 * before any of them because the generator starts out null.
 */
using System;

namespace DraroNix
{
    public static class LWRandomizer
    {
        private static Random m_random;

        public static void Init()
        {
            m_random = new Random();
        }

        public static float GetRandomNumber(float fMax, float fMin)
        {
            if (fMax < fMin)  // typo alert ! Switch 'em !
            {
                float fAlt = fMax;
                fMax = fMin;
                fMin = fAlt;
            }

            double dblRange = fMax - fMin;
            double dblRand = m_random.NextDouble();
            // The result lies in [fMin, fMax); for example, bounds 2 and 5 with NextDouble 0.5
            // give 0.5 * 3 + 2 = 3.5.
            double dblWidth = (dblRand * dblRange) + fMin;
            return (float)dblWidth;
        }

        public static int GetRandomNumber(int intMax, int intMin)
        {
            if (intMax < intMin)  // typo alert ! Switch 'em !
            {
                int intAlt = intMax;
                intMax = intMin;
                intMin = intAlt;
            }

            // Next excludes intMax, so bounds (6, 1) yield 1 to 5, and equal bounds return that
            // value.
            return m_random.Next(intMin, intMax);
        }

        public static bool GetRandomBool()
        {
            int Range = m_random.Next(0, 2);
            if (1 == Range)
            {
                return true;
            }
            return false;
        }
    }
}
