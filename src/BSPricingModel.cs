using System;

namespace LanreVel
{
	/// <summary>
	/// Black-Scholes Pricing Model
	/// </summary>
	public static class BSPricingModel
	{
		/// <summary>
		/// Calculates price using (black-scholes) option pricing model.
		/// Returns NaN for invalid pricing inputs.
		/// </summary>
		/// <returns>Price as a double returned</returns>
		public static double CalcOptionPrice(double S, double K, double r, double d, double sigma, double t, char type)
		{
			// check inputs
			if (!(
				type == 'c' || type == 'p' || type == 'C' || type == 'P'
				))
			{
				// Only 'c', 'C', 'p' and 'P' are accepted, so the else branch further down is
				// never reached.
				return (double.NaN);
			}

			// Spot, strike, sigma and t must be above 1e-08 because d1 takes Log(S / K) and
			// divides by sigma * Sqrt(t).
			if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			// Rate and dividend yield may be zero or negative; only non-finite values are
			// rejected.
			if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN)
			{
				return (double.NaN);
			}

			if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN )
			{
				return (double.NaN);
			}

			if (double.IsNaN(sigma) || double.IsInfinity(sigma) || sigma == double.NaN || sigma <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}
			
			// Starts as NaN so that each early exit below reports a failed intermediate as NaN.
			double	price = double.NaN;

            // first calculate d1
			double d1 = (Math.Log(S / K) + ((r - d + Math.Pow(sigma, 2) / 2) * t)) / (sigma * Math.Sqrt(t));
            // check is a valid float
			if (double.IsNaN(d1) || double.IsInfinity(d1) || d1 == double.NaN) 
			{
				return (price);
			}

            // N(d1)
			double nd1 = NormalDistribution.CDF(d1);
			if (double.IsNaN(nd1) || double.IsInfinity(nd1) || nd1 == double.NaN) 
			{
				return (price);
			}

			// calculate d2 from d1
			double d2 = d1 - sigma * Math.Sqrt(t);
			// d2 is d1 less sigma * Sqrt(t). For example, sigma 0.2 and t 1 give d2 = d1 - 0.2.
			if (double.IsNaN(d2) || double.IsInfinity(d2) || d2 == double.NaN) 
			{
				return (price);
			}

            // N(d2)
			double nd2 = NormalDistribution.CDF(d2);
			if (double.IsNaN(nd2) || double.IsInfinity(nd2) || nd2 == double.NaN) 
			{
				return (price);
			}

            // calculate price, for calls and puts
			if (type == 'c' || type == 'C')
			{
				// calls
				price = (S * Math.Exp(-d * t) * nd1) - (K * Math.Exp(-r * t) * nd2);
			}
			else if (type == 'p' || type == 'P')
			{
				// puts
				price = (K * Math.Exp(-r * t) * (1.0 - nd2)) - (S * Math.Exp(-d * t) * (1.0 - nd1));
			}
			else
			{
				// invalid type
			}

			// The put uses 1 - N(x) in place of N(-x), which relies on the symmetry of the CDF.
			return (price);
		}
	

		/// <summary>
		/// Calculates option implied volatility using (black-scholes) option pricing model
		/// Returns Not a Number for invalid pricing inputs.
		/// </summary>
		/// <returns>Implied Volatility as a double</returns>
		public static double CalcIV(double optionPrice, double S, double K, double r, double d, double t, char type, double epsilon = 0.0001, int maxIteration = 200)
		{
			// check inputs
			if (!(
				type == 'c' || type == 'p' || type == 'C' || type == 'P'
				))
			{
				return (double.NaN);
			}

			if (double.IsNaN(S) || double.IsInfinity(S) || S == double.NaN || S <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(K) || double.IsInfinity(K) || K == double.NaN || K <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(r) || double.IsInfinity(r) || r == double.NaN)
			{
				return (double.NaN);
			}

			if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN )
			{
				return (double.NaN);
			}

			if (double.IsNaN(t) || double.IsInfinity(t) || t == double.NaN || t <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			// The price must be positive, since a price of zero has no volatility that matches it.
			if (double.IsNaN(optionPrice) || double.IsInfinity(optionPrice) || optionPrice == double.NaN || optionPrice <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (double.IsNaN(epsilon) || double.IsInfinity(epsilon) || epsilon == double.NaN || epsilon <= LanreVelConstant.EPSILON_VALUE)
			{
				return (double.NaN);
			}

			if (maxIteration <= 0)
			{
				return (double.NaN);
			}

				// check option ST.d.r.t combination won't result in the price not being able to be met by any volatility i.e. call still way overprices even at zero vol
				double forwardPrice = S * Math.Exp((r - d) * t);
				double valueToAddToBeat = double.NaN;

				if (type == 'c' || type == 'C')
				{
					valueToAddToBeat = forwardPrice - K;
				}
				else if (type == 'p' || type == 'P')
				{
					valueToAddToBeat = K - forwardPrice;
				}
				else 
				{
					return (double.NaN);
				}

				if (optionPrice - valueToAddToBeat * Math.Exp(-r * t) <= LanreVelConstant.EPSILON_VALUE)
				{
					return (double.NaN);
				}

			double impliedVol = 0.00;
			// The search runs between 0 and 10, that is 0% to 1000% volatility, by halving the
			// interval.
			double start_try_sigma = 10.0;
			double end_sigma = double.NaN;
			double end_sigma_price = double.NaN;

			double start_try_sigma_price = CalcOptionPrice(S, K, r, d, start_try_sigma, t, type);
			int near_miss_count = 0;
			// This limit holds the volatility whose price is above the target, so it starts at the
			// top of the range.
			double upper_sigma_limit = start_try_sigma;
			double lower_sigma_limit = 0.00;

			// The first probe is the midpoint, 5. If its price is above the target, the next probe
			// is 2.5, otherwise 7.5.
			end_sigma = start_try_sigma / 2;


			do
			{
				// if the price for our initial calculation failed, escape
				if (double.IsNaN(start_try_sigma_price) || start_try_sigma_price == double.NaN)
				{
					return (double.NaN);
				}

				// return the starting vol if the option is worth at least as much as at that vol
				if (optionPrice >= start_try_sigma_price)
				{
					// A target at or above the price at volatility 10 returns 10 itself and is not
					// searched.
					return (start_try_sigma);
				}

				// If our end_sigma guess didn't work we need to exit
				if (double.IsNaN(end_sigma) || double.IsInfinity(end_sigma) || end_sigma == double.NaN)
				{
					return (double.NaN);
				}

				end_sigma_price = CalcOptionPrice(S, K, r, d, end_sigma, t, type);
				if (end_sigma_price == double.NaN || double.IsNaN(end_sigma_price) || double.IsInfinity(end_sigma_price))
				{
					return (double.NaN);
				}

				// This is the volatility that produced end_sigma_price, not the next midpoint, so the
				// result always matches the last priced volatility.
				impliedVol = end_sigma;

				// overzealous checking when very little is left
				// price expectecd to be at least something
				if (Math.Abs(impliedVol) < LanreVelConstant.EPSILON_VALUE)
				{
					impliedVol = 0.00;
				}

				// Upper vol limit is 1000% lets say since who awnts more vol than that
				if (Math.Abs(impliedVol) > start_try_sigma)
				{
					impliedVol = start_try_sigma;
				}

				
				if (end_sigma_price == optionPrice)
				{
					// our previous option pricing estimate is equal a solution for the option price
					return (impliedVol);
				}
				

				// if previous sigma price is higher than the option price then bring down the high sigma limit
				if (end_sigma_price > optionPrice)
				{
					// The price rises with volatility, so a price above the target moves the high
					// end of the interval down.
					upper_sigma_limit = end_sigma;
				}
				else 
				{
					// we need to insreas our start point since our target price is higher than our last calculated price
					lower_sigma_limit = end_sigma;
				}

				// The next probe is the midpoint of the narrowed interval.
				end_sigma = (lower_sigma_limit + upper_sigma_limit) / 2;
				// escape when getting desperate
				maxIteration--;
				
				
				// Counts iterations whose error lies between epsilon and 20 times epsilon.
				if (Math.Abs(optionPrice - end_sigma_price) >= epsilon && Math.Abs(optionPrice - end_sigma_price) <= epsilon * 20)
				{
					// getting close at near iterations incremental portions reducing by some significance 1 cent off is huge
					near_miss_count++;
				}

				// almost find in the IV quick go quick mode
				if (near_miss_count >= 60)
				{
					// After 60 such near misses the current volatility is accepted, even though it
					// is not within epsilon.
					return (impliedVol);
				}
				
			} while (Math.Abs(optionPrice - end_sigma_price) >= epsilon && maxIteration >= 0);
			

			// A loop that ran out of iterations gives NaN, unless the last step came within
			// epsilon.
			if (Math.Abs(optionPrice - end_sigma_price) < epsilon) 
			{
				return (impliedVol); 
			}
			else 
			{
				return (double.NaN); 
			}
		}
	}
}
