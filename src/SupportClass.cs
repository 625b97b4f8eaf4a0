/*
 * Static helpers that reproduce Java behavior on the CLR: an unsigned right shift on int, writing
 * an exception's stack trace to a writer, and reinterpreting bytes as signed bytes.
 */
using System;
using System.Windows.Forms;

class SupportClass
{
	// URShift (>>>) operator in a signed int32 shift operation on a positve operator translates to a >> , shift operator on the CLR
	public static int URShift(int number, int bits)
	{
		if (number >= 0)
			return number >> bits;
		else
			return (number >> bits) + (2 << ~bits);
	}

	public static void  WriteStackTrace(System.Exception throwable, System.IO.TextWriter stream)
	{
		// Any failure while writing or flushing is swallowed.
		try
		{
			stream.Write(throwable.StackTrace);
			stream.Flush();
		}
		catch (Exception)
		{
		}
	}

	public static sbyte[] ToSByteArray(byte[] byteArray)
	{
		sbyte[] sbyteArray = new sbyte[byteArray.Length];
		for(int index=0; index < byteArray.Length; index++)
			sbyteArray[index] = (sbyte) byteArray[index];
		return(sbyteArray);
	}
} //End of class SupportClass
