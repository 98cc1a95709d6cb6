public static class IntExt
{
	/// <summary>
	/// A modulo that is never negative, so -1 wraps to modulus - 1.
	/// </summary>
	public static int Mod(this int value, int modulus)
	{
		return ((value % modulus) + modulus) % modulus;
	}
}
