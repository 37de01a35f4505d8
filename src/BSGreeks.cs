/*
 * Computes Black-Scholes-Merton sensitivities of a European option on an asset paying a continuous
 * yield d, each as a closed-form expression in d1, d2 and their normal terms. Every method is
 * static and stands alone. It runs the same input checks and returns NaN when they fail, then
 * recomputes d1 (and d2 where needed) from scratch and applies its formula, so there is no shared
 * state and no required call order. Methods whose result differs between calls and puts take a
 * type character, accepting 'c'/'C' or 'p'/'P'. The normal density is written out inline, while
 * cumulative values come from NormalDistribution.CDF.
 */
using System;

namespace LanreVel
{
    public static class BSGreeks
    {
        /// <summary>
        ///     Calculates a delta given an option
        /// </summary>
        public static double CalcDelta(double S, double K, double r, double d, double sigma,
            double t, char type)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            // S, K, sigma and t must exceed EPSILON_VALUE (1e-8) so that Log(S / K) and the
            // division by sigma * sqrtT stay finite; r and d may be zero or negative but must be
            // finite. Every later method repeats these checks.
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpDelta = double.NaN;
            // eAdt = e^(-d·t) scales results for the dividend yield; with d = 0.03 and t = 1 it is
            // about 0.9704, and with d = 0 it is exactly 1.
            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            // Worked example reused below: S = K = 100, r = 0.05, d = 0, sigma = 0.2, t = 1 gives
            // Log(1) = 0 and (0.05 + 0.02) * 1 = 0.07, so d1 = 0.07 / 0.2 = 0.35.
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            // nd1 is shared by both branches, so one CDF call serves calls and puts.
            var nd1 = NormalDistribution.CDF(d1);

            if (type == 'c' || type == 'C')
            {
                tmpDelta = nd1 * eAdt;
            }
            else if (type == 'p' || type == 'P')
            {
                // A put's delta is the call's delta minus eAdt for the same inputs; with d = 0 a
                // call delta of 0.64 becomes a put delta of -0.36.
                tmpDelta = (nd1 - 1.0) * eAdt;
            }
            else
            {
                // The type is checked only after the numbers are computed; any character other
                // than c, C, p or P gives NaN.
                return double.NaN;
            }
            return tmpDelta;
        }

        /// <summary>
        ///     Calculates the gamma for the given option
        /// </summary>
        public static double CalcGamma(double S, double K, double r, double d, double sigma, double t)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpGamma = double.NaN;
            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            // edn is the standard normal density at d1, written out as e^(-d1²/2) / sqrt(2π); for
            // d1 = 0.35 that is 0.9406 / 2.5066 ≈ 0.3752.
            var edn = Math.Exp(-0.5 * Math.Pow(d1, 2)) / Math.Sqrt(2 * Math.PI);

            // Gamma does not depend on the option type, hence no type argument; for the worked
            // example it is 0.3752 * 1 / (100 * 0.2 * 1) ≈ 0.01876.
            tmpGamma = edn * eAdt / (S * sigma * sqrtT);
            return tmpGamma;
        }

        /// <summary>
        ///     Calculates the theta for the given option
        /// </summary>
        public static double CalcTheta(double S, double K, double r, double d, double sigma, double t, char type)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            var nd1 = NormalDistribution.CDF(d1);
            var eRt = Math.Exp(-r * t);
            var edn = Math.Exp(-0.5 * Math.Pow(d1, 2)) / Math.Sqrt(2 * Math.PI);
            // d2 = d1 - sigma * sqrtT; in the worked example 0.35 - 0.2 = 0.15.
            var d2 = d1 - sigma * sqrtT;
            var nd2 = NormalDistribution.CDF(d2);
            var tmpTheta = double.NaN;

            if (type == 'c' || type == 'C')
            {
                // The first term is shared by calls and puts (about -3.752 in the worked example);
                // the call then adds the dividend term d * S * nd1 * eAdt and subtracts the
                // discounted-strike term r * K * eRt * nd2.
                tmpTheta = -(S * edn * sigma * eAdt) / (2.0 * sqrtT) + d * S * nd1 * eAdt - r * K * eRt * nd2;
            }
            else if (type == 'p' || type == 'P')
            {
                // The put mirrors the call with 1 - nd1 and 1 - nd2 in place of nd1 and nd2 and
                // the signs of the last two terms flipped.
                tmpTheta = -(S * edn * sigma * eAdt) / (2.0 * sqrtT) - d * S * (1.0 - nd1) * eAdt + r * K * eRt *
                           (1.0 - nd2);
            }
            else
            {
            }
            // An unrecognised type reaches here with the NaN that tmpTheta started with.
            return tmpTheta;
        }

        /// <summary>
        ///     Calculates the vega for the given option
        /// </summary>
        public static double CalcVega(double S, double K, double r, double d, double sigma, double t)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpVega = double.NaN;
            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);

            var edn = Math.Exp(-0.5 * Math.Pow(d1, 2)) / Math.Sqrt(2 * Math.PI);
            // Vega, like gamma, is the same for calls and puts; worked example: 100 * 1 * 0.3752 *
            // 1 ≈ 37.52.
            tmpVega = S * sqrtT * edn * eAdt;
            return tmpVega;
        }

        /// <summary>
        ///     Calculates the rho for the given option
        /// </summary>
        public static double CalcRho(double S, double K, double r, double d, double sigma, double t, char type)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpRho = double.NaN;
            // Rho discounts with the rate, e^(-r·t), not with the dividend factor eAdt.
            var eRt = Math.Exp(-r * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            var d2 = d1 - sigma * sqrtT;
            // Only d2 enters rho; d1 is computed solely to derive it.
            var nd2 = NormalDistribution.CDF(d2);

            if (type == 'c' || type == 'C')
            {
                // Call rho minus put rho always equals K * t * eRt; with K = 100, r = 0.05 and t =
                // 1 that difference is about 95.12.
                tmpRho = K * t * eRt * nd2;
            }
            else if (type == 'p' || type == 'P')
            {
                tmpRho = -K * t * eRt * (1.0 - nd2);
            }
            else
            {
            }
            // As in CalcTheta, any other type letter returns the initial NaN.
            return tmpRho;
        }

        /// <summary>
        ///     Calculates the psi for the given option
        /// </summary>
        public static double CalcPsi(double S, double K, double r, double d, double sigma, double t, char type)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpPsi = double.NaN;
            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            var nd1 = NormalDistribution.CDF(d1);

            if (type == 'c' || type == 'C')
            {
                // Call psi minus put psi always equals -S * t * eAdt; with S = 100, t = 1 and d =
                // 0 that difference is -100.
                tmpPsi = -S * t * eAdt * nd1;
            }
            else if (type == 'p' || type == 'P')
            {
                tmpPsi = S * t * eAdt * (1.0 - nd1);
            }
            else
            {
            }
            // Other type letters return the initial NaN.
            return tmpPsi;
        }

        /// <summary>
        ///     Calculates the vomma for the given option
        /// </summary>
        public static double CalcVomma(double S, double K, double r, double d, double sigma, double t)
        {
            // input checking
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var eAdt = Math.Exp(-d * t);
            var tmpVomma = double.NaN;
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            var d2 = d1 - sigma * sqrtT;
            var edn = Math.Exp(-0.5 * Math.Pow(d1, 2)) / Math.Sqrt(2 * Math.PI);
            // Worked example: 100 * 1 * 0.3752 * 1 * 0.35 * 0.15 / 0.2 ≈ 9.85; every other factor
            // is positive, so the sign follows d1 * d2 and turns negative when d1 and d2 lie on
            // opposite sides of zero.
            tmpVomma = (S * eAdt * edn * sqrtT * d1 * d2) / sigma;
            return tmpVomma;
        }

        /// <summary>
        ///     Calculates the vanna for the given option
        /// </summary>
        public static double CalcVanna(double S, double K, double r, double d, double sigma, double t)
        {
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpVanna = double.NaN;
            var eAdt = Math.Exp(-d * t);
            var sqrtT = Math.Sqrt(t);
            var d1 = (Math.Log(S / K) + (r - d + Math.Pow(sigma, 2) / 2.0) * t) / (sigma * sqrtT);
            var d2 = d1 - sigma * sqrtT;
            var edn = Math.Exp(-0.5 * Math.Pow(d1, 2)) / Math.Sqrt(2 * Math.PI);
            // Vanna has no S factor and takes the opposite sign of d2; worked example: -1 * 0.3752
            // * 0.15 / 0.2 ≈ -0.2814.
            tmpVanna = -eAdt * edn * d2 / sigma;
            return tmpVanna;
        }
    }
}
