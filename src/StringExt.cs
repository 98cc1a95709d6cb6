using System;
using System.Security.Cryptography;
using System.Text;

public static class StringExt
{
	/// <summary>
	/// The SHA-1 of the UTF-8 bytes as lower-case hex. The saved files keep it beside their text,
	/// so it must never change.
	/// </summary>
	public static string ToSHA1(this string self)
	{
		return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(self)));
	}
}
