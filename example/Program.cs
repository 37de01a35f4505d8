/*
 * Prints European and American prices for a call and a put sharing one set of inputs. For each
 * price it also prints the implied volatility recovered by the same model, the European greeks,
 * and the intrinsic and time values. The type-free second-order greeks are printed once at the
 * end.
 */
using System;

namespace LanreVel.Example
{
    public static class Program
    {
        public static void Main()
        {
            // These are the inputs the tests use for the American reference prices, 11.3853 for
            // the call and 8.1587 for the put.
            double S = 100, K = 100, r = 0.08, d = 0.04, sigma = 0.25, t = 1;
            Console.WriteLine($"S {S}, K {K}, r {r}, d {d}, sigma {sigma}, t {t}");

            // 'c' and 'p' select call and put; the tests show the pricer also accepts an
            // upper-case 'P'.
            foreach (var type in new[] { 'c', 'p' })
            {
                var european = BSPricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type);
                var american = BAWPricingModel.CalcOptionPrice(S, K, r, d, sigma, t, type);
                // Each price goes back into its own model, so both implied volatilities should
                // land near the sigma of 0.25.
                Console.WriteLine($"{type}: European {european:F4} (IV {BSPricingModel.CalcIV(european, S, K, r, d, t, type):F4}), " +
                                  $"American {american:F4} (IV {BAWPricingModel.CalcIV(american, S, K, r, d, t, type):F4})");
                Console.WriteLine($"{type}: delta {BSGreeks.CalcDelta(S, K, r, d, sigma, t, type):F4}, " +
                                  $"theta {BSGreeks.CalcTheta(S, K, r, d, sigma, t, type):F4}, " +
                                  $"rho {BSGreeks.CalcRho(S, K, r, d, sigma, t, type):F4}, " +
                                  $"psi {BSGreeks.CalcPsi(S, K, r, d, sigma, t, type):F4}");
                // Time value is taken against the European price, not the American one.
                Console.WriteLine($"{type}: intrinsic {OptionValue.CalcIntrinsicValue(S, K, type):F4}, " +
                                  $"time value {OptionValue.CalcTimeValue(european, S, K, type):F4}");
            }

            // Gamma, vega, vomma and vanna take no type argument, so they sit outside the loop.
            Console.WriteLine($"gamma {BSGreeks.CalcGamma(S, K, r, d, sigma, t):F5}, vega {BSGreeks.CalcVega(S, K, r, d, sigma, t):F4}, " +
                              $"vomma {BSGreeks.CalcVomma(S, K, r, d, sigma, t):F4}, vanna {BSGreeks.CalcVanna(S, K, r, d, sigma, t):F4}");
        }
    }
}
