/*
 * Tests value conversion against a page whose message table supplies French month and day names.
 * Each value goes through DisplayConvertor between typed text and the stored form, with the stored
 * form compared against an expected encoding. Other tests build expression byte lists with the op,
 * str and num helpers of ExpressionData and evaluate them: refused values, date, time and number
 * arithmetic, rounding, blob prefixes and the month and day names read from the page. The eval,
 * date, dstr and numStr helpers wrap the common shapes, so most asserts compare a formatted
 * string.
 */
using System;
using System.Collections.Generic;
using browserClient;
using Xunit;

// Issue 5: numbers, pictures, dates and display formats, through ExpressionEvaluator, the calls
// that Control makes to DisplayConvertor, and ClientManager, on a page of the browser stand-in.
public class ValuesTests : ExpressionData
{
	// A page whose message table names the months and days in French, so that the names shown
	// can only come from the page.
	private const String PAGE = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
		"<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><script type=\"text/javascript\">var MG_LOG_LEVEL = \"\";</script></head><body>\n" +
		"<object id=\"MGBC_ASSEMBLY\" classid=\"clsid:AD191333-0020-0000-0001-F5962F9A5893\"></object>\n" +
		"<xml id=\"MGDATA\"></xml>\n" +
		"<xml id=\"XMLMsg\"><empty><!--<!DOCTYPE msgs [<!ELEMENT msgs (msg*)><!ELEMENT msg (#PCDATA)><!ATTLIST msg id ID #REQUIRED>]><msgs>\n" +
		"<msg id=\"902\">Janvier   Fevrier   Mars      Avril     Mai       Juin      Juillet   Aout      Septembre Octobre   Novembre  Decembre</msg>\n" +
		"<msg id=\"903\">Dimanche  Lundi     Mardi     Mercredi  Jeudi     Vendredi  Samedi</msg>\n" +
		"</msgs>--></empty></xml>\n</body></html>";

	/// <summary>
	/// Taken from the base class's client once at construction and shared by every test in the
	/// instance.
	/// </summary>
	private readonly DisplayConvertor dc;

	public ValuesTests() : base(PAGE)
	{
		dc = cm.getDisplayConvertor();
	}

	/* ---------------- expressions, encoded as the data carries them (low byte first) ---------------- */

	private String eval(List<byte> exp)
	{
		ExpressionEvaluator.ExpVal val = eval(exp, 'A');
		// A null result is returned as null rather than its string value, so null and empty
		// results stay distinct.
		return val.isNull_ ? null : val.strVal_;
	}

	private List<byte> date(String text)
	{
		// Pairs with dstr, which formats through the same DD/MM/YYYY picture, so date(x) passed to
		// dstr gives back x when x is valid.
		return op(106, str(text), str("DD/MM/YYYY"));
	}

	private String dstr(List<byte> date)
	{
		return eval(op(105, date, str("DD/MM/YYYY")));
	}

	private String numStr(List<byte> num, String pic)
	{
		return eval(op(43, num, str(pic)));
	}

	private static String hex(int dayOrSecond)
	{
		// Builds the expected stored form: "FF" followed by eight hex digits, e.g. 47109 seconds
		// (13:05:09) gives "FF0000B805".
		return "FF" + dayOrSecond.ToString("X8");
	}

	private String mg(String number)
	{
		NUM_TYPE n = new NUM_TYPE(cm);
		n.num_4_a_std(number);
		// Runs the number through NUM_TYPE to get its stored record, so expected numbers are
		// encoded by the same code under test.
		return n.toXMLrecord();
	}

	/* ------------------------------------------- tests ------------------------------------------- */

	[Theory]
	[InlineData('A', "U5", null, "smith", "SMITH", "SMITH")]
	[InlineData('A', "###-####", null, "555-1234", "555-1234", "5551234")]
	[InlineData('N', "N6.2", null, "-1234.5", "  -1234.50", "-1234.5")]
	[InlineData('N', "6.2", null, "1234.567", "  1234.57", "1234.57")]
	[InlineData('D', "DD/MM/YYYY", null, "29/02/2024", "29/02/2024", "2024-02-29")]
	[InlineData('D', "DD/MM/YY", null, "05/03/19", "05/03/19", "2019-03-05")]
	[InlineData('D', "DD/MM/YY", null, "05/03/30", "05/03/30", "1930-03-05")]
	[InlineData('D', "DD MMMMMMMMM YYYY", null, "14 juillet 2024", "14 Juillet   2024", "2024-07-14")]
	[InlineData('T', "HH:MM:SS", null, "13:05:09", "13:05:09", "47109")]
	[InlineData('B', "5", "Yes,No", "yes", "Yes  ", "1")]
	[InlineData('B', "5", "Yes,No", "No", "No   ", "0")]
	public void AValueTypedShowsThroughItsPictureAndReadsBack(char type, String picture, String range, String typed, String shown, String value)
	{
		PIC pic = new PIC(picture, type, cm, 0);
		String mgVal = dc.disp2mg(typed, range, pic, 0);
		String expected = value;
		// Alphanumeric and logical values are compared as written; numbers, dates and times are
		// first encoded the way the stored form carries them.
		if (type == 'N')
			expected = mg(value);
		else if (type == 'D')
			expected = hex((DateTime.Parse(value) - DateTime.MinValue).Days + 1);
		else if (type == 'T')
			expected = hex(Int32.Parse(value));
		// Only the expected prefix is compared, so anything the stored form carries after it does
		// not fail the test.
		Assert.Equal(expected, mgVal.Substring(0, Math.Min(mgVal.Length, expected.Length)));
		String disp = dc.mg2disp(mgVal, range, pic, false, 0);
		Assert.Equal(shown, disp);
		// Typing the shown text back must give the same stored value, so display and parse are
		// inverse for each picture.
		Assert.Equal(mgVal, dc.disp2mg(disp, range, pic, 0));
	}

	[Fact]
	public void ABadNumberDateAndTimeAreRefused()
	{
		// The value does not fit the picture, and the display is filled with asterisks instead:
		// six for N3.1, seven for 4.2.
		Assert.Equal("******", dc.mg2disp(mg("12345.6"), null, new PIC("N3.1", 'N', cm, 0), false, 0));
		Assert.Equal("*******", dc.mg2disp(mg("-5"), null, new PIC("4.2", 'N', cm, 0), false, 0));

		// Both an impossible day (30 February) and an impossible month (13) give the same refusal
		// value, 1000000000.
		Assert.Equal(1000000000, dc.a_2_date("30/02/2024", "DD/MM/YYYY", 0));
		Assert.Equal(1000000000, dc.a_2_date("12/13/2024", "DD/MM/YYYY", 0));
		Assert.Equal("00/00/0000", dstr(date("30/02/2024")));

		PIC time = new PIC("HH:MM:SS", 'T', cm, 0);
		Assert.Equal(1000000000, dc.a_2_time("10:75:00", time, false));
		Assert.Equal(1000000000, dc.a_2_time("10:15:60", time, false));
		// An invalid time passed through the expression converters shows as 00:00:00, not an
		// error.
		Assert.Equal("00:00:00", eval(op(107, op(108, str("10:75:00"), str("HH:MM:SS")), str("HH:MM:SS"))));
	}

	[Fact]
	public void DateArithmeticCrossesMonthAndYearEnds()
	{
		Assert.Equal("01/01/2024", dstr(op(15, date("31/12/2023"), num("1"))));
		Assert.Equal("29/02/2024", dstr(op(16, date("01/03/2024"), num("1"))));
		Assert.Equal("28/02/2023", dstr(op(16, date("01/03/2023"), num("1"))));
		// 2024 is a leap year, so the span from 01/01/2024 to 01/01/2025 is 366 days.
		Assert.Equal("366", numStr(op(16, date("01/01/2025"), date("01/01/2024")), "5").Trim());
		// Adding one month to 31 January lands on 29 February 2024, the last day that month has.
		Assert.Equal("29/02/2024", dstr(op(156, date("31/01/2024"), num("0"), num("1"), num("0"))));
		Assert.Equal("15/02/2024", dstr(op(156, date("15/11/2023"), num("0"), num("3"), num("0"))));
		Assert.Equal("01/01/2025", dstr(op(156, date("31/12/2023"), num("1"), num("0"), num("1"))));
		Assert.Equal("29/02/2024", dstr(op(162, date("10/02/2024"))));
		Assert.Equal("01/02/2024", dstr(op(160, date("10/02/2024"))));
		Assert.Equal("31/12/2024", dstr(op(163, date("10/02/2024"))));
	}

	[Fact]
	public void TimeArithmeticCarriesSecondsAndMinutes()
	{
		List<byte> t = op(108, str("10:50:30"), str("HH:MM:SS"));
		// The carries are traced as follows: 30+45 seconds is 75, giving 15 and carry 1. Then
		// 50+15+1 minutes is 66, giving 6 and carry 1. Finally 10+1+1 hours is 12, so 12:06:15.
		Assert.Equal("12:06:15", eval(op(107, op(157, t, num("1"), num("15"), num("45")), str("HH:MM:SS"))));
		List<byte> noon = op(108, str("12:00:00"), str("HH:MM:SS"));
		// 12:00:00 minus 10:50:30 is 1 hour 9 minutes 30 seconds.
		Assert.Equal("01:09:30", eval(op(107, op(16, noon, t), str("HH:MM:SS"))));
	}

	[Fact]
	public void NumberArithmeticKeepsItsDecimalsAndRounds()
	{
		// Exact decimal arithmetic: 0.1 + 0.2 shows as 0.3 to seventeen places with no binary
		// rounding error.
		Assert.Equal("0.30000000000000000", numStr(op(15, num("0.1"), num("0.2")), "1.17").Trim());
		Assert.Equal("2.50", numStr(op(18, num("10"), num("4")), "4.2").Trim());
		Assert.Equal("0.333333", numStr(op(18, num("1"), num("3")), "1.6").Trim());
		Assert.Equal("1.5", numStr(op(19, num("7.5"), num("2")), "2.1").Trim());
		Assert.Equal("12345678901234.00", numStr(op(17, num("123456789012.34"), num("100")), "14.2").Trim());
		Assert.Equal("2.35", numStr(op(22, num("2.345"), num("5"), num("2")), "4.3").Trim().TrimEnd('0'));
		// The negative half case rounds to -2.35, mirroring the positive case above it.
		Assert.Equal("-2.35", numStr(op(22, num("-2.345"), num("5"), num("2")), "N4.3").Trim().TrimEnd('0'));
		Assert.Equal("34.5", numStr(op(21, num("1234.567"), num("2"), num("1")), "4.3").Trim().TrimEnd('0'));
		Assert.Equal("2.35", numStr(num("2.345"), "4.2").Trim());
		// The picture's two decimals round: .345 goes up to .35, and .344 goes down to .34.
		Assert.Equal("2.34", numStr(num("2.344"), "4.2").Trim());
		Assert.Equal("-1234.57", numStr(op(44, str("-1234.567"), str("N6.2")), "N6.2").Trim());
	}

	[Fact]
	public void ABlobCopiedIntoTheOtherBlobKindTakesItsPrefix()
	{
		// The 'N' after the leading 'A' is replaced by '\0' when the blob is copied as the other
		// kind, and the data after ';' is kept.
		Assert.Equal("A\0;abc", cm.getXMLParser().copyAndCheckBlobPrefix("AN;abc", 'V', false, 'O', false, '\0'));
	}

	[Fact]
	public void LocalMonthsAndDaysAreThePageNames()
	{
		String[] months = cm.getLocalMonths();
		String[] days = cm.getLocalDays();
		// Entries 1 to 12 hold the month names, and entries 1 to 7 hold the day names; entry 0 of
		// each is not checked.
		Assert.Equal(13, months.Length);
		Assert.Equal("Janvier", months[1].Trim());
		Assert.Equal("Decembre", months[12].Trim());
		Assert.Equal(8, days.Length);
		Assert.Equal("Dimanche", days[1].Trim());
		Assert.Equal("Samedi", days[7].Trim());
		// Names keep their padding from the page's fixed-width message text, so "Jeudi" and
		// "Fevrier" are followed by spaces up to the picture's width.
		Assert.Equal("Jeudi     29 Fevrier   2024", eval(op(105, date("29/02/2024"), str("WWWWWWWWW DD MMMMMMMMM YYYY"))));
	}
}
