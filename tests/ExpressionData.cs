using System;
using System.Collections.Generic;
using System.Text;
using browserClient;

// Expressions encoded as the data carries them (operator code, low byte first, then its arguments),
// evaluated through ExpressionEvaluator in a task of the client that the page starts, for the
// expression and values tests.
public abstract class ExpressionData
{
	internal readonly ClientManager cm;
	internal readonly Task task;

	protected ExpressionData(String page)
	{
		browser.Browser browser = new browser.Browser();
		browser.open("http://127.0.0.1/page.xhtml", page);
		cm = browser.getClientManager();
		task = new Task(cm);
	}

	internal static List<byte> op(int code, params List<byte>[] args)
	{
		List<byte> b = new List<byte> { (byte)code, (byte)(code >> 8), 0, 0, 0, 0 };
		foreach (List<byte> arg in args)
			b.AddRange(arg);
		return b;
	}

	internal List<byte> num(String val)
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

	internal ExpressionEvaluator.ExpVal eval(List<byte> exp, char type)
	{
		sbyte[] bytes = new sbyte[exp.Count];
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] = (sbyte)exp[i];
		return ExpressionEvaluator.eval(bytes, type, task);
	}
}
