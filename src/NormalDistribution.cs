using System;

namespace LanreVel
{
	/// <summary>
	/// A class for working out normal distribution values
	/// </summary>
	public static class NormalDistribution
	{
	    /// <summary>
		/// Calculates a cumulative normal distribution value for a given double value
		/// </summary>

		// Formula for Normal Distribution was taken from https://en.wikipedia.org/wiki/Normal_distribution
		// Formula for Cumulative Normal Distribution was taken from https://www.macroption.com/cumulative-normal-distribution-excel/
		public static double CDF(double d)
	    {
	    	if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN)
			{
				return (double.NaN);
			}

	    	// The initial value is overwritten before use.
	    	double C = 1;

		    // This is a fifth-order polynomial approximation in Y, with 0 < Y <= 1 and Y = 1 at d
		    // = 0.
		    var Y = 1.0 / (1.0 + 0.2316419 * Math.Abs(d));
		    var a1 =  0.319381530;
		    var a2 = -0.356563782;
		    var a3 =  1.781477937;
		    var a4 = -1.821255978;
		    var a5 =  1.330274429;

		    // This computes the tail area beyond |d| minus 0.5.
		    C = NDF(d) * (a1*Y + a2*Y*Y + a3*Y*Y*Y + a4*Y*Y*Y*Y + a5*Y*Y*Y*Y*Y) - 0.5;
		    // The sign flips the result for negative d. At d = 0, Math.Sign gives 0, so the result
		    // is exactly 0.5.
		    C = 0.5 - (C * Math.Sign(d));

		    return (C);

	    }

	    /// <summary>
		/// Calculates the normal distribution value for a given double value
		/// </summary>
	    public static double PDF(double d)
	    {
	    	if (double.IsNaN(d) || double.IsInfinity(d) || d == double.NaN)
			{
				return (double.NaN);
			}

	        return (1 / Math.Sqrt(2 * Math.PI) * Math.Exp(-Math.Pow(d, 2) / 2));
	    }

	    /// <summary>
		/// Calculates the normal distribution value for a given double value
		/// </summary>
	    public static double NDF(double x)
    	{
    		if (double.IsNaN(x) || double.IsInfinity(x) || x == double.NaN)
			{
				return (double.NaN);
			}

	        // 8 * Atan(1) equals 2 * PI, so this gives the same values as PDF.
	        return (Math.Exp((-x * x)/2)/Math.Sqrt(8 * Math.Atan(1)));
    	}
	}
}
