/*
 * Checks the expression functions by encoding each expression as bytes, evaluating it in the task
 * of a client started on a small page, and reading the result back as text, number or boolean. The
 * inherited op, num and str helpers do the encoding, and varOp and logical add two more kinds. The
 * page carries no task data, only messages 902 and 903, which hold the month and weekday names
 * that the date functions return. Expressions nest, so one result can be another's argument.
 */
using System;
using System.Collections.Generic;
using browserClient;
using Xunit;

// Job 5: the expression functions that the client computes, one test a family, each on an
// expression encoded as the data carries it (operator code, then its arguments; low byte first).
public class ExpressionTests : ExpressionData
{
	/// <summary>
	/// Messages 902 and 903 pad each name to ten characters, which is why the date tests trim the
	/// names they read back.
	/// </summary>
	private const String PAGE = "<html><head><script>var MG_LOG_LEVEL = \"\";</script></head><body>\n" +
		"<object id=\"MGBC_ASSEMBLY\" classid=\"clsid:AD191333-0020-0000-0001-F5962F9A5893\"></object>\n<xml id=\"MGDATA\"></xml>\n" +
		"<xml id=\"XMLMsg\"><empty><!--<!DOCTYPE msgs [<!ELEMENT msgs (msg*)><!ELEMENT msg (#PCDATA)><!ATTLIST msg id ID #REQUIRED>]><msgs>\n" +
		"<msg id=\"902\">January   February  March     April     May       June      July      August    September October   November  December</msg>\n" +
		"<msg id=\"903\">Sunday    Monday    Tuesday   Wednesday Thursday  Friday    Saturday</msg>\n" +
		"</msgs>--></empty></xml>\n</body></html>";

	public ExpressionTests() : base(PAGE)
	{
	}

	// an operator with a list of arguments of its own length (MIN, MAX)
	private static List<byte> varOp(int code, params List<byte>[] args)
	{
		// The argument count is one byte right after the six-byte header, so varOp(79, three
		// numbers) yields 79, 0, four zeros, 3, and then the three number encodings.
		List<byte> b = op(code);
		b.Add((byte)args.Length);
		foreach (List<byte> arg in args)
			b.AddRange(arg);
		return b;
	}

	private static List<byte> logical(bool val)
	{
		// A logical literal is the header for code 8 followed by two bytes, low byte first: 1, 0
		// for true and 0, 0 for false.
		List<byte> b = op(8);
		b.Add((byte)(val ? 1 : 0));
		b.Add(0);
		return b;
	}

	private String text(List<byte> exp)
	{
		// Each of these helpers asks the evaluator for the result kind given by its letter and
		// reads only the matching field, so the letter and the field must agree.
		return eval(exp, 'U').strVal_;
	}

	private double number(List<byte> exp)
	{
		return eval(exp, 'N').mgNumVal_.to_double();
	}

	private bool boolean(List<byte> exp)
	{
		return eval(exp, 'B').boolVal_;
	}

	[Fact]
	public void StringFunctions()
	{
		Assert.Equal(5, number(op(33, str("hello"))));
		Assert.Equal("abcd", text(op(34, str("ab"), str("cd"))));
		Assert.Equal("bcd", text(op(35, str("abcdef"), num("2"), num("3"))));
		Assert.Equal("ab", text(op(36, str("abcdef"), num("2"))));
		Assert.Equal("ef", text(op(37, str("abcdef"), num("2"))));
		Assert.Equal("ababab", text(op(38, str("ab"), num("3"))));
		Assert.Equal(3, number(op(39, str("hello"), str("ll"))));
		Assert.Equal(0, number(op(39, str("hello"), str("z"))));
		Assert.Equal("ab", text(op(40, str("  ab  "))));
		Assert.Equal("ab  ", text(op(41, str("  ab  "))));
		Assert.Equal("  ab", text(op(42, str("  ab  "))));
		// Both take position 3 and count 2: code 82 overwrites "cd" with "XY", while code 83 keeps
		// all of "abcdef" and puts "XY" before its third character.
		Assert.Equal("abXYef", text(op(82, str("abcdef"), str("XY"), num("3"), num("2"))));
		Assert.Equal("abXYcdef", text(op(83, str("abcdef"), str("XY"), num("3"), num("2"))));
		Assert.Equal("aef", text(op(84, str("abcdef"), num("2"), num("3"))));
		Assert.Equal("cba", text(op(85, str("abc"))));
		Assert.Equal("ABC", text(op(86, str("aBc"))));
		Assert.Equal("abc", text(op(87, str("aBc"))));
		Assert.Equal("\0\u003d\u00bb", text(op(88, str("123456789"), num("0"))));
	}

	[Fact]
	public void NumberFunctions()
	{
		Assert.Equal(2, number(varOp(79, num("5"), num("2"), num("9"))));
		Assert.Equal(9, number(varOp(80, num("5"), num("2"), num("9"))));
		Assert.Equal(-4, number(op(20, num("4"))));
		Assert.Equal(3.5, number(op(71, num("-3.5"))));
		Assert.Equal(1024, number(op(68, num("2"), num("10"))));
		Assert.Equal(1, number(op(70, num("0"))));
		Assert.Equal(0, number(op(69, num("1"))));
	}

	[Fact]
	public void DateAndTimeFunctions()
	{
		List<byte> leapDay = op(106, str("29/02/2024"), str("DD/MM/YYYY"));
		Assert.Equal(29, number(op(109, leapDay)));
		Assert.Equal(2, number(op(110, leapDay)));
		Assert.Equal(2024, number(op(111, leapDay)));
		// February 29, 2024 is a Thursday, the fifth name in message 903, whose list starts at
		// Sunday, so the weekday number is 5.
		Assert.Equal(5, number(op(112, leapDay)));
		Assert.Equal("Thursday", text(op(113, leapDay)).Trim());
		Assert.Equal("February", text(op(114, leapDay)).Trim());
		List<byte> time = op(108, str("13:05:09"), str("HH:MM:SS"));
		Assert.Equal(9, number(op(117, time)));
		Assert.Equal(5, number(op(118, time)));
		Assert.Equal(13, number(op(119, time)));
	}

	[Fact]
	public void LogicalFunctions()
	{
		// 2 and 2.0 compare equal, so the comparison works on the numeric value and not on the
		// written digits.
		Assert.True(boolean(op(23, num("2"), num("2.0"))));
		Assert.True(boolean(op(24, str("a"), str("b"))));
		Assert.True(boolean(op(26, str("abc"), str("abd"))));
		Assert.False(boolean(op(28, num("1"), num("2"))));
		Assert.False(boolean(op(29, logical(true))));
		Assert.True(boolean(op(30, logical(false), logical(true))));
		Assert.True(boolean(op(30, logical(true), logical(false))));
		Assert.False(boolean(op(30, logical(false), logical(false))));
		Assert.False(boolean(op(31, logical(true), logical(false))));
		Assert.False(boolean(op(31, logical(false), logical(true))));
		Assert.True(boolean(op(31, logical(true), logical(true))));
		Assert.Equal("no", text(op(32, logical(false), str("yes"), str("no"))));
		// The condition can itself be an expression: the nested code 27 over 3 and 3 must give
		// true for "yes" to be chosen.
		Assert.Equal("yes", text(op(32, op(27, num("3"), num("3")), str("yes"), str("no"))));
		Assert.True(boolean(op(81, num("5"), num("1"), num("10"))));
		Assert.False(boolean(op(81, num("11"), num("1"), num("10"))));
		// The second string puts a backslash before the asterisk, and the test expects true
		// against the first string.
		Assert.True(boolean(op(275, str("a*b"), str("a\\*b"))));
	}

	[Fact]
	public void ConversionFunctions()
	{
		Assert.Equal("FF", text(op(91, num("255"))));
		Assert.Equal(255, number(op(92, str("FF"))));
		Assert.Equal(-26, number(op(92, str("-1A"))));
		Assert.Equal("A", text(op(93, num("65"))));
		Assert.Equal(65, number(op(94, str("A"))));
		Assert.Equal(1234.5, number(op(104, op(103, num("1234.5"), num("10")))));
		// With an argument taken from code 69 over zero, code 103 must give null, which is read
		// through isNull_ under result kind 'A' instead of through a helper.
		Assert.True(eval(op(103, op(69, num("0")), num("10")), 'A').isNull_);
	}

	[Fact]
	public void EditSetWithoutALastEventOrAControlGivesFalse()
	{
		Assert.False(boolean(op(305, str("x"))));
	}

	[Fact]
	public void LoopCounterAndIn()
	{
		task.setLoopCounter(3);
		Assert.Equal(3, number(op(401)));
		// The first argument is looked for among the rest: 2 is among 1 and 2, and 5 is not.
		Assert.True(boolean(varOp(462, num("2"), num("1"), num("2"))));
		Assert.False(boolean(varOp(462, num("5"), num("1"), num("2"))));
	}
}
