/*
 * Base64 decoding of the server's compressed payloads: the text gives bytes, each byte becomes one
 * char of the result, as the decompressor reads them.
 */
using System;
namespace browserClient
{
	internal class Base64
	{
		protected internal static String decode(String str)
		{
			byte[] bytes = Convert.FromBase64String(str);
			char[] chars = new char[bytes.Length];
			for (int i = 0; i < bytes.Length; i++)
				chars[i] = (char) bytes[i];
			return new String(chars);
		}
	}
}
