using System;
using System.Collections.Generic;
using System.Text;
using browserClient;

// Expressions encoded as the data carries them (operator code, low byte first, then its arguments),
// evaluated through ExpressionEvaluator, for the expression and values tests.
internal static class ExpressionData
{
	internal static List<byte> op(int code, params List<byte>[] args)
	{
		List<byte> b = new List<byte> { (byte)code, (byte)(code >> 8), 0, 0, 0, 0 };
		foreach (List<byte> arg in args)
			b.AddRange(arg);
		return b;
	}

	internal static List<byte> num(ClientManager cm, String val)
	{
		NUM_TYPE n = new NUM_TYPE(cm);
		n.num_4_a_std(val);
		List<byte> b = op(5);
		b.Add((byte)n.data_.Length);
		b.Add(0);
		foreach (sbyte s in n.data_)
			b.Add((byte)s);
		return b;
	}

	internal static List<byte> str(String val)
	{
		List<byte> b = op(3);
		b.AddRange(BitConverter.GetBytes(val.Length));
		b.AddRange(Encoding.Unicode.GetBytes(val));
		b.AddRange(BitConverter.GetBytes(val.Length));
		b.AddRange(Encoding.ASCII.GetBytes(val));
		return b;
	}

	internal static ExpressionEvaluator.ExpVal eval(List<byte> exp, char type, Task task)
	{
		sbyte[] bytes = new sbyte[exp.Count];
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] = (sbyte)exp[i];
		return ExpressionEvaluator.eval(bytes, type, task);
	}
}
