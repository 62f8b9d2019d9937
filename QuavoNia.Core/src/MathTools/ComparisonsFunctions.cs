/*
 * Checks whether an integer lies in a range, both ends inclusive.
 */
namespace QuavoNia.Core.MathTools
{
	public static class ComparisonsFunctions
	{
		public static bool Between(this int value, int startRange, int endRange)
		{
			return (value >= startRange 
			        && value <= endRange);
		}
	}
}
