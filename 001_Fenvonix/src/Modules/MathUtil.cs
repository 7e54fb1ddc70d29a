using System;

namespace Fenvonix.Modules
{
    internal static class MathUtil
    {
        /// <summary>
        /// 올림함수
        /// </summary>
        /// <param name="input">대상숫자</param>
        /// <param name="places">자릿수</param>
        /// <returns>올림 결과인 실수(double)형</returns>
        public static double RoundUp(double input, int places)
        {
            // 10^places. For example, RoundUp(1.231, 2) is Ceiling(123.1) / 100 = 1.24. A negative
            // places works on tens: RoundDown(1234, -2) = 1200.
            double multiplier = Math.Pow(10, Convert.ToDouble(places));
            // Ceiling goes toward positive infinity, so RoundUp(-1.25, 1) = -1.2.
            return Math.Ceiling(input * multiplier) / multiplier;
        }

        /// <summary>
        /// 버림함수
        /// </summary>
        /// <param name="input">대상숫자</param>
        /// <param name="places">자릿수</param>
        /// <returns>버림 결과인 실수(double)형</returns>
        public static double RoundDown(double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places));
            return Math.Floor(input * multiplier) / multiplier;
        }
    }
}
