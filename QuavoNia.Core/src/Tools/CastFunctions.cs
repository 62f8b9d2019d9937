/*
 * Casts an object to T; a value that does not fit throws.
 */
namespace QuavoNia.Core.Tools
{
	public static class CastFunctions
	{
		public static T CastTo<T>(this object input)
		{
			return (T)input;
		}
	}
}
