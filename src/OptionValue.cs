using System;

namespace LanreVel
{
	/// <summary>
	/// A class for working out option intrinsic value and time value
	/// </summary>
	public static class OptionValue
	{
		/// <summary>
		/// A call option's intrinsic value equals to the current stock price subtracting the exercise price. 
		/// A put option's intrinsic value equals to the exercise price subtracting the current stock price. 
		/// If the value is a negative number, then their intrinsic value is zero. If the option has intrinsic value, then the option is in the money. 
		/// If the option has zero intrinsic value, then the option is at the money. If the option has negative intrinsic value, then the option is out of the money.
		/// ARG: exerciseStyle = e (default, euro), a (American)
		/// </summary>
		/// <returns>Option intrinsic value as a double</returns>
		public static double CalcIntrinsicValue(double S, double K, char type, char exerciseStyle = 'e')
		{
			// Spot and strike must be positive, as in the pricing code.
			if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			// The exercise style is only validated. American and European give the same intrinsic
			// value here.
			if (!(
				exerciseStyle == 'e' || exerciseStyle == 'E' ||
				exerciseStyle == 'a' || exerciseStyle == 'A'
				))
			{
				return (double.NaN);
			}

			if (
				type == 'c' || type == 'C'
				)
			{
				// The result is floored at zero, so an out-of-the-money option gives 0 and never a
				// negative value. For example, S 95 and K 100 give a call value of 0.
				return (Math.Max((S - K), 0));
			}
			else if (
				type == 'p' || type == 'P'
				)
			{
				return (Math.Max((K - S), 0));
			}

			// Any other type character gives NaN.
			return (double.NaN);
		}
		
		/// <summary>
		/// The extrinsic value is any amount greater than the in the money or intrinsic value of the option.
		/// Extrinsic Value = Option Price - Intrinsic Value
		/// ARG: exerciseStyle = e (default, euro), a (American)
		/// </summary>
		/// <returns>Option time value as a double</returns>
		public static double CalcTimeValue(double optionPrice, double S, double K, char type, char exerciseStyle = 'e')
		{
			if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(optionPrice) || double.IsInfinity(optionPrice) || optionPrice == double.NaN || optionPrice <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (!(
				exerciseStyle == 'e' || exerciseStyle == 'E' ||
				exerciseStyle == 'a' || exerciseStyle == 'A'
				))
			{
				return (double.NaN);
			}
			
			// Time value is the price minus the intrinsic value. For example, a call priced 7 with
			// S 105 and K 100 has 7 - 5 = 2. An invalid type makes the intrinsic value NaN, and so
			// the result is NaN too.
			return (optionPrice - CalcIntrinsicValue(S , K, type, exerciseStyle));
		}
	}
}
