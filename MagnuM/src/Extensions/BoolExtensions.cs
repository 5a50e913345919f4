using System;
namespace MagnuM.Extensions
{
	public static class BoolExtensions
	{
		/// <summary>
		/// '1' => true <para/>
		/// '0' => false
		/// </summary>
		/// <param name="c">'0' или '1'</param>
		public static bool ToBool(this char c) => (c == '0') ? false : (c == '1') ? true : throw new ArgumentException($"Character could be only '0' or '1'");

		/// <summary>
		///  true => '1' <para/>
		///  false => '0'
		/// </summary>
		/// <param name="b">true или false</param>
		public static char ToChar(this bool b) => b ? '1' : '0';
	}
}
