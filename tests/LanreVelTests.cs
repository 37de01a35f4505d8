/*
 * xUnit facts pin the pricing, greek, value and distribution helpers to rounded reference numbers.
 * They also check model identities: put-call parity of the greeks, American never below European,
 * and implied volatility recovering the sigma that made a price. Other facts fix the contract for
 * bad or unreachable input, where results come back as NaN rather than exceptions. The facts share
 * no state and can run in any order.
 */
using System;
using Xunit;

namespace LanreVel.Tests
{
    /// <summary>
    /// The precision argument of Assert.Equal counts decimal places, so each check is only as tight
    /// as its reference is rounded.
    /// </summary>
    public class LanreVelTests
    {
        // Reference inputs unless a test says otherwise: S = K = 100, r = 0.05, d = 0, sigma = 0.2, t = 1.

        [Fact]
        public void EuropeanPriceMatchesReferenceForCallAndPut()
        {
            // The put is passed as upper-case 'P', so the type letter is accepted in either case.
            Assert.Equal(10.4506, BSPricingModel.CalcOptionPrice(100, 100, 0.05, 0, 0.2, 1, 'c'), 4);
            Assert.Equal(5.5735, BSPricingModel.CalcOptionPrice(100, 100, 0.05, 0, 0.2, 1, 'P'), 4);
        }

        [Fact]
        public void EuropeanImpliedVolatilityRecoversSigma()
        {
            var price = BSPricingModel.CalcOptionPrice(100, 100, 0.05, 0, 0.2, 1, 'c');
            // Inverting the price from the line above must return the sigma of 0.2 that produced
            // it.
            Assert.Equal(0.2, BSPricingModel.CalcIV(price, 100, 100, 0.05, 0, 1, 'c'), 4);
        }

        [Fact]
        public void AmericanPriceMatchesReferenceForCallAndPut()
        {
            // Within 1e-4: the reference is rounded, and the CDF here is a polynomial approximation.
            Assert.Equal(11.3853, BAWPricingModel.CalcOptionPrice(100, 100, 0.08, 0.04, 0.25, 1, 'c'), 0.0001);
            Assert.Equal(8.1587, BAWPricingModel.CalcOptionPrice(100, 100, 0.08, 0.04, 0.25, 1, 'p'), 0.0001);
        }

        [Fact]
        public void AmericanImpliedVolatilityRecoversSigma()
        {
            // The put is used because a put without a dividend yield still carries an
            // early-exercise premium.
            var price = BAWPricingModel.CalcOptionPrice(100, 100, 0.08, 0.04, 0.25, 1, 'p');
            Assert.Equal(0.25, BAWPricingModel.CalcIV(price, 100, 100, 0.08, 0.04, 1, 'p'), 4);
        }

        [Fact]
        public void GreeksMatchReference()
        {
            // With d = 0, call delta minus put delta is exactly 1: 0.6368 - (-0.3632) = 1.
            Assert.Equal(0.6368, BSGreeks.CalcDelta(100, 100, 0.05, 0, 0.2, 1, 'c'), 4);
            Assert.Equal(-0.3632, BSGreeks.CalcDelta(100, 100, 0.05, 0, 0.2, 1, 'p'), 4);
            Assert.Equal(0.01876, BSGreeks.CalcGamma(100, 100, 0.05, 0, 0.2, 1), 5);
            Assert.Equal(37.52, BSGreeks.CalcVega(100, 100, 0.05, 0, 0.2, 1), 2);
            Assert.Equal(-6.414, BSGreeks.CalcTheta(100, 100, 0.05, 0, 0.2, 1, 'c'), 3);
            Assert.Equal(53.23, BSGreeks.CalcRho(100, 100, 0.05, 0, 0.2, 1, 'c'), 2);
            // At d = 0 and t = 1, psi equals -S times call delta: -100 × 0.6368 = -63.68.
            Assert.Equal(-63.68, BSGreeks.CalcPsi(100, 100, 0.05, 0, 0.2, 1, 'c'), 2);
            Assert.Equal(9.850, BSGreeks.CalcVomma(100, 100, 0.05, 0, 0.2, 1), 3);
            Assert.Equal(-0.2814, BSGreeks.CalcVanna(100, 100, 0.05, 0, 0.2, 1), 4);
        }

        /// <summary>
        /// The theta gap is -rK e^(-rt), about -4.756, so theta here is the change as time to
        /// expiry shrinks, the negative of d/dt.
        /// </summary>
        [Fact]
        public void PutThetaRhoAndPsiFollowPutCallParity()
        {
            // C - P = S e^(-dt) - K e^(-rt), differentiated by t, r and d.
            Assert.Equal(-0.05 * 100 * Math.Exp(-0.05),
                BSGreeks.CalcTheta(100, 100, 0.05, 0, 0.2, 1, 'c') - BSGreeks.CalcTheta(100, 100, 0.05, 0, 0.2, 1, 'p'), 8);
            // The rho gap is K t e^(-rt) = 100 e^(-0.05), about 95.12.
            Assert.Equal(100 * Math.Exp(-0.05),
                BSGreeks.CalcRho(100, 100, 0.05, 0, 0.2, 1, 'c') - BSGreeks.CalcRho(100, 100, 0.05, 0, 0.2, 1, 'p'), 8);
            // The psi gap is -S t e^(-dt), which is exactly -100 at d = 0 and t = 1.
            Assert.Equal(-100.0,
                BSGreeks.CalcPsi(100, 100, 0.05, 0, 0.2, 1, 'c') - BSGreeks.CalcPsi(100, 100, 0.05, 0, 0.2, 1, 'p'), 8);
        }

        [Fact]
        public void IntrinsicValueIsFlooredAtZeroAndTimeValueIsTheRest()
        {
            // Spot 105 against strike 100 gives 5 for the call.
            Assert.Equal(5.0, OptionValue.CalcIntrinsicValue(105, 100, 'c'));
            // The put is out of the money here, so the value is floored at 0 rather than being -5.
            Assert.Equal(0.0, OptionValue.CalcIntrinsicValue(105, 100, 'p', 'a'));
            // The price of 7 minus the intrinsic value of 5 leaves 2.
            Assert.Equal(2.0, OptionValue.CalcTimeValue(7, 105, 100, 'c'));
        }

        [Fact]
        public void NormalDistributionMatchesReference()
        {
            Assert.Equal(0.5, NormalDistribution.CDF(0), 4);
            // 1.96 is the two-sided 95% point, so the two tails carry 0.025 each.
            Assert.Equal(0.9750, NormalDistribution.CDF(1.96), 4);
            Assert.Equal(0.0250, NormalDistribution.CDF(-1.96), 4);
            Assert.Equal(0.398942, NormalDistribution.PDF(0), 6);
            Assert.Equal(0.398942, NormalDistribution.NDF(0), 6);
        }

        [Fact]
        public void BadInputGivesNaN()
        {
            // The NaN checks cover an unknown type letter, zero spot, zero sigma, zero target
            // price, zero time, and a NaN rate.
            Assert.True(double.IsNaN(BSPricingModel.CalcOptionPrice(100, 100, 0.05, 0, 0.2, 1, 'x')));
            Assert.True(double.IsNaN(BSPricingModel.CalcOptionPrice(0, 100, 0.05, 0, 0.2, 1, 'c')));
            Assert.True(double.IsNaN(BAWPricingModel.CalcOptionPrice(100, 100, 0.05, 0, 0, 1, 'c')));
            Assert.True(double.IsNaN(BSPricingModel.CalcIV(0, 100, 100, 0.05, 0, 1, 'c')));
            Assert.True(double.IsNaN(BAWPricingModel.CalcIV(5, 100, 100, 0.05, 0, 0, 'c')));
            Assert.True(double.IsNaN(BSGreeks.CalcDelta(100, 100, 0.05, 0, 0.2, 1, 'x')));
            Assert.True(double.IsNaN(BSGreeks.CalcGamma(100, 100, double.NaN, 0, 0.2, 1)));
            // An unrecognised fourth argument gives NaN instead of falling back to a default.
            Assert.True(double.IsNaN(OptionValue.CalcIntrinsicValue(105, 100, 'c', 'x')));
            Assert.True(double.IsNaN(OptionValue.CalcTimeValue(7, 105, 100, 'x')));
            Assert.True(double.IsNaN(NormalDistribution.CDF(double.NaN)));
        }

        [Fact]
        public void AmericanPutBelowCriticalPriceIsWorthImmediateExercise()
        {
            // Equality is exact, so deep in the money the put must return K - S = 50 with no
            // early-exercise term added.
            Assert.Equal(50.0, BAWPricingModel.CalcOptionPrice(50, 100, 0.08, 0.04, 0.25, 1, 'p'));
        }

        [Fact]
        public void AmericanCallWithoutDividendIsEuropean()
        {
            // Exact equality requires the American pricer to produce bit-for-bit the European
            // result when d = 0.
            Assert.Equal(BSPricingModel.CalcOptionPrice(100, 100, 0.08, 0, 0.25, 1, 'c'),
                BAWPricingModel.CalcOptionPrice(100, 100, 0.08, 0, 0.25, 1, 'c'));
        }

        [Fact]
        public void AmericanPriceIsNeverBelowEuropean()
        {
            // Short expiries with low volatility and deep moneyness are where an approximation
            // could dip under the European floor.
            Assert.True(BAWPricingModel.CalcOptionPrice(80, 100, 0.001, 0.01, 0.05, 0.01, 'p')
                >= BSPricingModel.CalcOptionPrice(80, 100, 0.001, 0.01, 0.05, 0.01, 'p'));
            Assert.True(BAWPricingModel.CalcOptionPrice(200, 100, 0.05, 0.01, 0.2, 0.01, 'c')
                >= BSPricingModel.CalcOptionPrice(200, 100, 0.05, 0.01, 0.2, 0.01, 'c'));

            // At r = 0 an early put exercise earns nothing, and a call with a dividend still has a premium.
            Assert.Equal(BSPricingModel.CalcOptionPrice(100, 100, 0, 0, 0.2, 1, 'p'),
                BAWPricingModel.CalcOptionPrice(100, 100, 0, 0, 0.2, 1, 'p'), 4);
            // With r = 0 and d = 0.04, the call keeps a strictly positive early-exercise premium.
            Assert.True(BAWPricingModel.CalcOptionPrice(100, 100, 0, 0.04, 0.2, 1, 'c')
                > BSPricingModel.CalcOptionPrice(100, 100, 0, 0.04, 0.2, 1, 'c'));
        }

        [Fact]
        public void ImpliedVolatilityOfInTheMoneyPricesIsBoundedByDiscountedIntrinsic()
        {
            // A low sigma of 0.1 in the money puts the price close to its lower bound, where the
            // search must still converge.
            var call = BSPricingModel.CalcOptionPrice(110, 100, 0.05, 0, 0.1, 1, 'c');
            Assert.Equal(0.1, BSPricingModel.CalcIV(call, 110, 100, 0.05, 0, 1, 'c'), 4);
            var put = BSPricingModel.CalcOptionPrice(90, 100, 0.05, 0.1, 0.1, 1, 'p');
            Assert.Equal(0.1, BSPricingModel.CalcIV(put, 90, 100, 0.05, 0.1, 1, 'p'), 4);
            var american = BAWPricingModel.CalcOptionPrice(110, 100, 0.08, 0, 0.1, 1, 'c');
            Assert.Equal(0.1, BAWPricingModel.CalcIV(american, 110, 100, 0.08, 0, 1, 'c'), 4);

            // Below 110 - 100 e^(-rt), no volatility gives the price.
            Assert.True(double.IsNaN(BSPricingModel.CalcIV(14.87, 110, 100, 0.05, 0, 1, 'c')));
            // 110 - 100 e^(-0.08) is about 17.69 and 110 - 100 e^(-0.05) is about 14.88, so 17.68
            // and 14.87 each sit just under their bound.
            Assert.True(double.IsNaN(BAWPricingModel.CalcIV(17.68, 110, 100, 0.08, 0, 1, 'c')));
        }

        [Fact]
        public void ImpliedVolatilitySearchLimits()
        {
            // A price above the price at volatility 10 reports 10; an exhausted budget gives NaN.
            Assert.Equal(10.0, BSPricingModel.CalcIV(200, 100, 100, 0.05, 0, 1, 'c'));
            // A price of 200 exceeds what a volatility of 10 yields, so the search returns its
            // upper limit instead of NaN.
            Assert.Equal(10.0, BAWPricingModel.CalcIV(200, 100, 100, 0.05, 0, 1, 'c'));
            // With the trailing arguments 0.0001 and 1, even the exact reference price, which
            // otherwise inverts to 0.2, gives NaN.
            Assert.True(double.IsNaN(BSPricingModel.CalcIV(10.4506, 100, 100, 0.05, 0, 1, 'c', 0.0001, 1)));
            // The American search obeys the same trailing limits and also gives NaN.
            Assert.True(double.IsNaN(BAWPricingModel.CalcIV(10.4506, 100, 100, 0.05, 0, 1, 'c', 0.0001, 1)));
        }
    }
}
