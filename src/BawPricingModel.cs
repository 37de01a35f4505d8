/*
 * Prices American calls and puts with a quadratic early-exercise approximation and inverts those
 * prices for implied volatility. The public CalcOptionPrice checks inputs, forms the cost of carry
 * b = r - d and passes to BAWAmCallApproxOption or BAWAmPutApproxOption. Each of those finds a
 * critical stock price by Newton iteration in bawKc or bawKp, then either adds an early-exercise
 * premium to a European price from BSPricingModel or returns the immediate-exercise value. CalcIV
 * bisects on volatility by calling the public CalcOptionPrice repeatedly. The private
 * CalcOptionPrice, which takes a tolerance, runs a second path through GetCallOption or
 * GetPutOption and their Newton solvers SolveS2 and SolveS1. Nothing is stored between calls.
 */
using System;
using System.Linq;

namespace LanreVel
{
    public static class BAWPricingModel
    {
        /// <summary>
        /// Caps the Newton loops in bawKp and bawKc; their counters start at 0 and test i &lt;=
        /// MaxIterations, so up to 1001 updates run.
        /// </summary>
        private const int MaxIterations = 1000;

        /// <summary>
        /// Call price on the tolerance-driven path: finds the critical price sStar with SolveS2,
        /// then prices below it as European plus premium and at or above it as intrinsic value.
        /// </summary>
        private static double GetCallOption(double S, double K, double r, double q, double sigma, double t,
                                            double epsilon, int maxIteration)
        {
            // With q <= 0 the European call price is returned directly, with no critical-price
            // search.
            if (q <= 0)
                return BSPricingModel.CalcOptionPrice(S, K, r, q, sigma, t, 'c');

            var b = r - q;

            var sqrtT = Math.Sqrt(t);
            var sigmaSq = sigma * sigma;
            var m = 2 * b / sigmaSq;
            var n = 8 * r / sigmaSq;
            var x = (m - 1) * (m - 1);

            // q2 is the positive root with the finite-maturity factor 1 - e^(-rt); q2u drops that
            // factor. Example: r = 0.05, q = 0.03, sigma = 0.2 gives m = 1, x = 0, n = 10, q2u ≈
            // 1.581 and sStarInf ≈ K / 0.3675 ≈ 2.72 K.
            var q2 = 0.5 * (1 - m + Math.Sqrt(x + n / (1 - Math.Exp(-r * t))));
            var q2u = 0.5 * (1 - m + Math.Sqrt(x + n));
            var sStarInf = K / (1 - 1/q2u);
            var h2 = -(b*t + 2*sigma * sqrtT) * (K / (sStarInf - K));
            // When h2 is negative, 1 - e^(h2) lies between 0 and 1, so the seed sits between K and
            // sStarInf.
            var sSeed2 = K + (sStarInf-K) * (1 - Math.Exp(h2));
            var sStar = SolveS2(K, r, q, q2, sigma, t, epsilon, maxIteration, sSeed2);

            if (S < sStar)
            {
                var d1 = (Math.Log(sStar / K) + (b + sigmaSq * 0.5) * t) / (sqrtT * sigma);
                // Math.Exp((b - r) * t) is e^(-q·t), since b - r = -q.
                var A2 = (sStar / q2) * (1 - Math.Exp((b - r) * t) * NormalDistribution.CDF(d1));

                // For nonzero r, q2 is positive, so the premium A2 * (S / sStar)^q2 shrinks toward
                // 0 as S falls below sStar.
                return BSPricingModel.CalcOptionPrice(S, K, r, q, sigma, t, 'c') + A2 * Math.Pow(S / sStar, q2);
            }
            return Math.Max(S - K, 0);
        }

        /// <summary>
        /// Newton search for the call's critical price: the S at which S - K equals fn, the
        /// European call plus the premium term.
        /// </summary>
        private static double SolveS2(double K, double r, double q, double q2, double sigma, double t,
                                      double epsilon, int maxIterations, double S_seed)
        {
            var b = r - q;
            var sqrtT = Math.Sqrt(t);
            var sigmaSq = sigma * sigma;

            var k = (b + sigmaSq * 0.5) * t;
            var S = S_seed;
            var c = sqrtT * sigma;
            var eqt = Math.Exp(-q * t);

            // i starts at 1, so at most maxIterations - 1 updates run; running out returns the
            // latest iterate with no signal.
            for (var i = 1; i < maxIterations; ++i)
            {
                var d = (Math.Log(S / K) + k) / c;
                var PDF_d = NormalDistribution.PDF(d);
                var CDF_d = NormalDistribution.CDF(d);
                var cost = BSPricingModel.CalcOptionPrice(S, K, r, q, sigma, t, 'c');

                var LS = S - K; // LHS of Eqn 16
                var fn = cost + (1 - eqt * CDF_d) * S / q2; // Eqn 16
                var dfn = (eqt * CDF_d * (1- 1 / q2)) + 
                          (1 - eqt * PDF_d / sigma / sqrtT) / q2; // derivative of fn

                var S_prev = S;
                // Newton step: solving S_new - K = fn + dfn * (S_new - S) for S_new gives this
                // expression.
                S = (K + fn - dfn * S) / (1 - dfn);

                // A non-positive S would make Log(S / K) undefined on the next pass, so the last
                // positive value is returned instead.
                if (S <= 0)
                {
                    return S_prev;
                }

                // LS and fn were computed at S_prev, so the S returned is one step past the point
                // that met the tolerance; with K = 100 and epsilon = 0.0001 it stops once |LS -
                // fn| < 0.01.
                if (Math.Abs(LS - fn) / K < epsilon)
                {
                    return S;
                }
            }

            return S;
        }

        /// <summary>
        /// Put counterpart of GetCallOption on the same path, with the negative root q1 and no
        /// dividend shortcut.
        /// </summary>
        private static double GetPutOption(double S, double K, double r, double d, double sigma, double t,
                                           double epsilon, int maxIteration)
        {
            var b = r - d;
            var sqrtT = Math.Sqrt(t);
            var sigmaSq = sigma * sigma;

            var m = 2 * b / sigmaSq;
            var n = 8 * r / sigmaSq;
            var x = (m - 1) * (m - 1);

            // With r > 0 the square root exceeds |1 - m|, so q1 and q1u are negative and sStarInf
            // = K / (1 - 1/q1u) lies below K.
            var q1 = 0.5 * (1 - m - Math.Sqrt(x + n / (1 - Math.Exp(-r * t))));
            var q1u = 0.5 * (1 - m - Math.Sqrt(x + n));
            var sStarInf = K / (1 - 1/q1u);
            var h1 = (b * t - 2 * sigma * sqrtT) * (K / (K - sStarInf));
            // When h1 is negative, e^(h1) lies between 0 and 1, so the seed falls between sStarInf
            // and K.
            var sSeed1 = sStarInf + (K-sStarInf) * Math.Exp(h1);
            var sStar = SolveS1(K, r, d, q1, sigma, t, epsilon, maxIteration, sSeed1);

            if (S > sStar)
            {
                var d1 = (Math.Log(sStar / K) + (b + sigmaSq * 0.5) * t) / (sqrtT * sigma);
                // Because q1 is negative for r > 0, (S / sStar)^q1 decays as S rises above sStar,
                // so the premium fades for high stock prices.
                var A1 = -(sStar / q1)*(1-Math.Exp((b - r) * t) * NormalDistribution.CDF(-d1));

                return BSPricingModel.CalcOptionPrice(S, K, r, d, sigma, t, 'p') + A1 * Math.Pow(S / sStar, q1);
            }
            return Math.Max(K - S, 0);
        }

        /// <summary>
        /// Newton search for the put's critical price, where K - S equals fn; seeding, step guard
        /// and stopping rule match SolveS2.
        /// </summary>
        private static double SolveS1(double K, double r, double q, double q1, double sigma, double t,
                                      double epsilon, int maxIterations, double S_seed)
        {
            var b = r - q;
            var sqrtT = Math.Sqrt(t);
            var sigmaSq = sigma * sigma;

            var S = S_seed;

            var k = (b + sigmaSq * 0.5) * t;
            var c = sqrtT * sigma;
            var eqt = Math.Exp(-q * t);

            for (var i = 1; i < maxIterations; ++i)
            {
                var d = (Math.Log(S / K) + k) / c;
                var PDF_d = NormalDistribution.PDF(-d);
                var CDF_d = NormalDistribution.CDF(-d);
                var pt = BSPricingModel.CalcOptionPrice(S, K, r, q, sigma, t, 'p');

                var LS = K - S;
                var fn = pt - (1 - eqt * CDF_d) * S / q1;
                var dfn = -eqt * CDF_d * (1 - 1 / q1) - (1 + eqt * PDF_d / sigma / sqrtT) / q1;

                var S_prev = S;
                // Solving K - S_new = fn + dfn * (S_new - S) for S_new gives this update.
                S = (K - fn + dfn * S) / (1 + dfn);

                if (S <= 0)
                {
                    return S_prev;
                }

                if (Math.Abs(LS - fn) / K < epsilon)
                {
                    return S;
                }
            }
            return S;
        }

        /// <summary>
        /// Put price on the public path: X is the strike, Time the maturity and b the cost of
        /// carry; the European part is given dividend yield r - b, which recovers d.
        /// </summary>
        private static double BAWAmPutApproxOption(double S, double X, double Time, double r, double b,
                                                  double sigma)
        {
            var Value = double.NaN;

            var Kp = bawKp(X, Time, r, b, sigma);
            if (double.IsNaN(Kp)) return double.NaN;

            var m = 2 * b / Math.Pow(sigma, 2);
            var n = finiteMaturityN(r, sigma, Time);

            var d1 = (Math.Log(Kp / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
            // Built from the finite-maturity n, this is the same root as q1_ inside bawKp, so the
            // premium matches the equation Kp solved.
            var q1 = (-(m - 1) - Math.Sqrt(Math.Pow(m - 1, 2) + 4 * n)) / 2;

            var APut = -(Kp / q1) * (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(-d1));

            if (S > Kp)
            {
                Value = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'p') + APut * Math.Pow(S / Kp, q1);
            }
            else
            {
                Value = X - S;
            }
            return Value;
        }

        private static double BAWAmCallApproxOption(double S, double X, double Time, double r, double b, double sigma)
        {
            var Value = double.NaN;

            if (b >= r) // special case for early exercise: never optimial
            {
                Value = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'c');
            }
            else
            {
                var Kc = bawKc(X, Time, r, b, sigma);
                if (double.IsNaN(Kc)) return double.NaN;

                var m = 2 * b / Math.Pow(sigma, 2);
                var n = finiteMaturityN(r, sigma, Time);

                var d1 = (Math.Log(Kc / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
                // Positive root, paired with q2_ in bawKc as q1 pairs with q1_ for puts.
                var q2 = (-(m - 1) + Math.Sqrt(Math.Pow(m - 1, 2) + 4 * n)) / 2;

                var ACall = (Kc / q2) * (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(d1));

                if (S < Kc)
                {
                    Value = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'c') + ACall * Math.Pow(S / Kc, q2);
                }
                else
                {
                    Value = S - X;
                }
            }
            return Value;
        }

        /// <summary>
        /// Supplies the finite-maturity coefficient: n for the roots in the two approximation
        /// methods and m2 inside bawKp and bawKc.
        /// </summary>
        private static double finiteMaturityN(double r, double sigma, double Time)
        {
            // The (1 - e^(-rT)) factor makes this the finite-maturity n. With r = 0.05 and T = 1
            // it divides by about 0.0488, making n about 20.5 times 2r/sigma^2. At r = 0 it takes
            // its limit 2/(sigma^2 T).
            return r == 0 ? 2 / (Math.Pow(sigma, 2) * Time) : 2 * r / (Math.Pow(sigma, 2) * (1 - Math.Exp(-r * Time)));
        }

        /// <summary>
        /// Finds the put's critical price Kp: seeds from the infinite-maturity root q1 (n = 2r /
        /// sigma²), then takes Newton steps with the finite-maturity root q1_.
        /// </summary>
        private static double bawKp(double X, double Time, double r, double b, double sigma)
        {
            var m = 2 * b / Math.Pow(sigma, 2);
            var n = 2 * r / Math.Pow(sigma, 2);
            var q1 = (-(m - 1) - Math.Sqrt(Math.Pow(m - 1, 2) + 4 * n)) / 2;
            var SPut_infinity = X/(1 - 1/q1);
            var h1 = (b*Time - 2*sigma*Math.Sqrt(Time))*X/(X-SPut_infinity);
            var S = SPut_infinity + (X - SPut_infinity) * Math.Exp(h1);

            var m2 = finiteMaturityN(r, sigma, Time);
            var d1 = (Math.Log(S / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
            var q1_ = (-(m - 1) - Math.Sqrt(Math.Pow(m - 1, 2) + 4 * m2)) / 2; // q1

            var RHS = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'p') -                        // European Put Value
                        (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(-d1)) * S / q1_; // Plus Early Exercise Premium
            var dRHS = -Math.Exp((b - r) * Time) * NormalDistribution.CDF(-d1) * (1 - 1 / q1_) -                          // dRHS
                      (1 + Math.Exp((b - r) * Time) * NormalDistribution.PDF(-d1) / (sigma * Math.Sqrt(Time))) / q1_; // dRHS

            var i = 0;
            // The residual is checked before each update, relative to X and against EPSILON_VALUE
            // (1e-8); the loop ends on that test or after up to 1001 updates, returning the latest
            // S either way.
            while ((Math.Abs(X - S - RHS) / X > LanreVelConstant.EPSILON_VALUE) && ( i <= MaxIterations)  )
            {
                // Same Newton step as SolveS1, after which d1, RHS and dRHS are refreshed at the
                // new S.
                S = (X - (RHS - dRHS * S)) / (1 + dRHS);// S(i + 1) = (K - (RHS - dRHS * S(i))) / (1 + dRHS)
                d1 = (Math.Log(S / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
                RHS = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'p') -                        // European Put Value
                     (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(-d1)) * S / q1_; // Plus Early Exercise Premium
                dRHS = -Math.Exp((b - r) * Time) * NormalDistribution.CDF(-d1) * (1 - 1 / q1_) -                          // dRHS
                      (1 + Math.Exp((b - r) * Time) * NormalDistribution.PDF(-d1) / (sigma * Math.Sqrt(Time))) / q1_; // dRHS
                i = i + 1;
            }
            return S;
        }

        private static double bawKc(double X, double Time, double r,
                                   double b, double sigma)
        {
            // A zero sigma would divide by zero in m and n, so NaN is returned first.
            if (sigma == 0) return double.NaN;
            var m = 2 * b / Math.Pow(sigma, 2);
            var n = 2 * r / Math.Pow(sigma, 2);
            var q2 = (-(m - 1) + Math.Sqrt(Math.Pow(m - 1, 2) + 4 * n)) / 2;
            var SCall_infinity = X/(1 - 1/q2);
            var h2 = -(b*Time + 2*sigma*Math.Sqrt(Time))*X/(SCall_infinity-X);
            var S = X + (SCall_infinity - X)*(1 - Math.Exp(h2));

            var m2 = finiteMaturityN(r, sigma, Time);
            var d1 = (Math.Log(S / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
            var q2_ = (-(m - 1) + Math.Sqrt(Math.Pow(m - 1, 2) + 4 * m2)) / 2; // q2
            var RHS = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'c') +          // European Call Value
            (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(d1)) * S / q2_; // Plus Early Exercise Premium
            var dRHS = Math.Exp((b - r) * Time) * NormalDistribution.CDF(d1) * (1 - 1 / q2_) +                          // dRHS
                      (1 - Math.Exp((b - r) * Time) * NormalDistribution.PDF(d1) / (sigma * Math.Sqrt(Time))) / q2_; // dRHS
            var i = 0;
            while ((Math.Abs(S - X - RHS) / X > LanreVelConstant.EPSILON_VALUE) && ( i <= MaxIterations))
            {
                S = (X + RHS - dRHS * S) / (1 - dRHS);// S(i + 1) = (K + RHS - dRHS * S(i)) / (1 - dRHS)
                d1 = (Math.Log(S / X) + (b + Math.Pow(sigma, 2) / 2) * Time) / (sigma * Math.Sqrt(Time));
                RHS = BSPricingModel.CalcOptionPrice(S, X, r, r - b, sigma, Time, 'c') +          // European Call Value
                    (1 - Math.Exp((b - r) * Time) * NormalDistribution.CDF(d1)) * S / q2_; // Plus Early Exercise Premium
                dRHS = Math.Exp((b - r) * Time) * NormalDistribution.CDF(d1) * (1 - 1 / q2_) +                          // dRHS
                      (1 - Math.Exp((b - r) * Time) * NormalDistribution.PDF(d1) / (sigma * Math.Sqrt(Time))) / q2_;   // dRHS
                i = i + 1;
            }
            return S;
        }

        /// <summary>
        /// Entry to the tolerance-driven path; unlike the public overload it accepts only
        /// lower-case 'c' and 'p', and passes 50 to the solvers by default.
        /// </summary>
        private static double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, char type,
                                              double epsilon, int maxIteration = 50)
        {
            if (type != 'c' && type != 'p')
            {
                return double.NaN;
            }

            // Divides epsilon by 10 to the power of its integer-digit count minus one: 0.0001
            // (integer part 0, one digit) stays as is, while 250.0 (three digits) becomes 2.5.
            epsilon /= Math.Pow(10, ((int) epsilon).ToString().Length - 1);
            if (type == 'c')
            {
                return GetCallOption(S, K, r, d, sigma, t, epsilon, maxIteration);
            }

            return GetPutOption(S, K, r, d, sigma, t, epsilon, maxIteration);
        }

         public static double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, char type)
        {
            // input checking
            if (type != 'c' && type != 'p' && type != 'C' && type != 'P') return double.NaN;
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;

            var tmpPrice = double.NaN;
            // With r = 0.05 and d = 0.03, b = 0.02 < r and the call path searches for Kc; d <= 0
            // makes b >= r and the call is priced as European.
            var b = r - d;
            if (type == 'c' || type == 'C') 
            {
                tmpPrice = BAWAmCallApproxOption(S, K, t, r, b, sigma);
            }
            else if (type == 'p' || type == 'P') 
            {
                tmpPrice = BAWAmPutApproxOption(S, K, t, r, b, sigma);
            }
            else 
            {

            }
            return tmpPrice;
        }

        /// <summary>
        /// Implied volatility by bisection on sigma in [0, 10] against the American price. Returns
        /// NaN on bad input, on a price not above discounted forward intrinsic, or when the
        /// iteration budget runs out.
        /// </summary>
        public static double CalcIV(double optionPrice, double S, double K, double r, double d, double t, 
            char type, double epsilon = 0.0001, int maxIteration = 200)
        {
            // input checking
            if (type != 'c' && type != 'p' && type != 'C' && type != 'P') return double.NaN;
            // Sigma is the unknown, so it is not checked; epsilon is the absolute price tolerance
            // and must exceed 1e-8.
            if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN) return double.NaN;
            if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN) return double.NaN;
            if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(optionPrice) || double.IsInfinity(optionPrice) || optionPrice == double.NaN || optionPrice <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (double.IsNaN(epsilon) || double.IsInfinity(epsilon) || epsilon == double.NaN || epsilon <= LanreVelConstant.EPSILON_VALUE) return double.NaN;
            if (maxIteration <= 0) return double.NaN;

            // The value at zero volatility is the forward intrinsic discounted by e^(-rt). With
            // S = K = 100 and r = d, FV = 100, so a call must cost more than 0.
            var FV = S * Math.Exp((r - d) * t);
            var forwardIntrinsic = double.NaN;
            if (type == 'c' || type == 'C') 
            {
                forwardIntrinsic = FV - K;
            } 
            else if (type == 'p' || type == 'P') 
            {
                forwardIntrinsic = K - FV;
            }
            else 
            {
                return double.NaN;
            }

            // A price at or below the discounted forward intrinsic has no volatility solution.
            if ((optionPrice - forwardIntrinsic * Math.Exp(-r * t)) <= LanreVelConstant.EPSILON_VALUE) 
            {
                return double.NaN;
            }

            var impliedVol = 0.0;

            // UP = 10 is the top of the volatility bracket; tmpPrice, the price there, is computed
            // once and not updated in the loop.
            var UP = 10.0;
            var med = UP;
            var tmpPrice2 = double.NaN;
            var tmpPrice = CalcOptionPrice(S, K, r, d, UP, t, type);

            var count = 0;
            // upperSigma is the volatility where the price is too high; lowerSigma starts at 0.
            var upperSigma = UP;
            var lowerSigma = 0.0;
            med = UP / 2;
            do
            {
                if (double.IsNaN(tmpPrice) || tmpPrice == double.NaN)
                {
                    return double.NaN;
                }

                // A target at or above the price at sigma 10 returns 10, capping the answer at the
                // bracket's top.
                if (optionPrice >= tmpPrice)
                {
                    return UP;
                }

                if (double.IsNaN(med) || double.IsInfinity(med) || med == double.NaN)
                {
                    return double.NaN;
                }

                tmpPrice2 = CalcOptionPrice(S, K, r, d, med, t, type);
                if (double.IsNaN(tmpPrice2) || tmpPrice2 == double.NaN || double.IsInfinity(tmpPrice2))
                {
                    return double.NaN;
                }

                impliedVol = med;
                // Clamps the estimate to [0, UP], treating values within 1e-8 of zero as 0.
                if (Math.Abs(impliedVol) < LanreVelConstant.EPSILON_VALUE) impliedVol = 0;
                if (Math.Abs(impliedVol) > UP) impliedVol = UP;

                if (tmpPrice2 == optionPrice)
                {
                    return impliedVol;
                }
                // Bisection: with the first probe at 5, a price above the target makes 5 the upper
                // bound and the next probe 2.5; a price below makes the next probe 7.5.
                if (tmpPrice2 > optionPrice)
                {
                    upperSigma = med;
                }
                else
                {
                    lowerSigma = med;
                }

                med = (upperSigma + lowerSigma) / 2;
                // The loop continues while the budget is at least 0, so the default 200 allows up
                // to 201 passes.
                maxIteration--;
                // count tallies passes whose error lies between epsilon and 20 * epsilon (0.0001
                // to 0.002 by default); the 60th such pass returns the current estimate.
                if (Math.Abs(optionPrice - tmpPrice2) >= epsilon && Math.Abs(optionPrice - tmpPrice2) <= epsilon * 20)
                {
                    count++;
                }
                if (count >= 60)
                {
                    return impliedVol;
                }
            } while (Math.Abs(optionPrice - tmpPrice2) >= epsilon && maxIteration >= 0);


            // Reaching here by convergence returns the estimate; an exhausted budget gives NaN.
            if(Math.Abs(optionPrice - tmpPrice2) < epsilon)
            {
                return impliedVol;
            }
            return double.NaN;
        }
    }
}
