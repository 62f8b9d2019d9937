/*
 * Divides two doubles, returning zero instead when the divisor is zero.
 */
using System;

namespace QuavoNia.Core.MathTools
{
	public static class MathFunctions
	{
		public static double DivideByOrZero(this double top, double bottom)
		{
			return Math.Abs(bottom) > 0 ? top / bottom : 0;
		}
	}
}
