using System;
using browser;
using browserClient;
using mshtml;
using Xunit;

// Jobs 4 (edit a field), 5 (compute) and 13 (cached tables, links and choice lists) on the sample
// page, through the browser stand-in and ClientManager.
public class EditComputeLinkTests
{
	private readonly Browser browser = new Browser();
	private String page;

	// the sample page, with the changes given as pairs of (text, replacement)
	private void open(params String[] changes)
	{
		browser.open("http://127.0.0.1/page.xhtml", SamplePage.read(changes));
		page = browser.describe();
	}

	private void act(String line)
	{
		page = browser.act(line);
	}

	// what the page shows in the control, or on the status line for "status"
	private String shown(String name)
	{
		return PageText.valueOf(page, name);
	}

	private String value(int fld)
	{
		// Field fld of task "2" in the first MGData, as stored rather than as shown; number reads
		// it through NUM_TYPE.
		return browser.getClientManager().getMgDataTab().getMGData(0).getTask("2").getField(fld).getValue(false);
	}

	private double number(int fld)
	{
		return new NUM_TYPE(value(fld), browser.getClientManager()).to_double();
	}

	[Fact]
	public void AGoodValueIsStoredAndShownThroughThePictureAndABadOneBringsBackTheOldValue()
	{
		open();
		act("type amount 200.5");
		// The amount picture shows 12 characters with two decimals, so 200.5 becomes six spaces
		// and 200.50.
		Assert.Equal("      200.50", shown("amount"));
		Assert.Equal(200.5, number(1));
		act("type orderdate 1/3/2024");
		Assert.Equal("01/03/2024", shown("orderdate"));
		// Dates are stored as a day count from 1 January of year 1, with that day as 1: 1 March
		// 2024 gives 738945 + 1 = 738946, so the typed 1/3/2024 is read day first.
		Assert.Equal((new DateTime(2024, 3, 1) - DateTime.MinValue).Days + 1, number(2));

		act("type amount 12x");
		Assert.Equal("Illegal value in number field", shown("status"));
		// A refused value leaves both the shown text and the stored number as they were.
		Assert.Equal("      200.50", shown("amount"));
		Assert.Equal(200.5, number(1));
		act("type orderdate 31/02/2024");
		Assert.Equal("Illegal value in date field", shown("status"));
		Assert.Equal("01/03/2024", shown("orderdate"));
		Assert.Equal((new DateTime(2024, 3, 1) - DateTime.MinValue).Days + 1, number(2));
		// 60000 is a legal number but outside the field's range, a third kind of refusal.
		act("type amount 60000");
		Assert.Equal("The value is not in the range", shown("status"));
		Assert.Equal("      200.50", shown("amount"));
	}

	[Fact]
	public void LeavingTheCustomerCodeRunsItsVerificationHandlerWhoseErrorKeepsTheFocus()
	{
		open();
		act("type custcode 999");
		act("key tab");
		Assert.Contains("alert: The customer code is not in the customers' table", page);
		Assert.Equal("custcode", PageText.focused(page));
		act("type custcode 102");
		act("key tab");
		Assert.DoesNotContain("alert:", page);
		Assert.Equal("custname", PageText.focused(page));
	}

	[Fact]
	public void AChangedFieldComputesTheVirtualFieldAndThePropertyThatDependOnIt()
	{
		open();
		Assert.Equal("Save", shown("save"));
		act("type amount 200");
		// total, field 6, follows amount: 200 gives 234.00, and 0 gives 0.00 and turns the Save
		// caption to its disabled form.
		Assert.Equal("234.00", shown("total").Trim());
		Assert.Equal(234, number(6));
		act("type amount 0");
		Assert.Equal("0.00", shown("total").Trim());
		Assert.Equal("Save (disabled)", shown("save"));
	}

	[Fact]
	public void ALinkFillsTheFieldsFromTheCachedRecordOfTheKeyAndAChoiceListShowsItsValues()
	{
		// The pair takes the three options out of the page markup, so the entries checked below
		// come from the list's data, not from the page.
		open("<option value=\"-1\">United Kingdom</option><option value=\"-2\">France</option><option value=\"-3\">Israel</option>", "");
		act("type custcode 103");
		Assert.Equal("CEDAR TRADING", shown("custname"));
		Assert.Equal("HAIFA", shown("city"));
		Assert.StartsWith("[x]", shown("found"));
		act("type custcode 999");
		Assert.Equal("(none)", shown("custname"));
		Assert.Equal("(none)", shown("city"));
		Assert.StartsWith("[ ]", shown("found"));
		Assert.Equal("0", value(11));

		// Reads the select element of the first window directly to list its option texts.
		IHTMLSelectElement country = (IHTMLSelectElement)browser.getClientManager().getGUIManager().getWindowsArrayElement(0).getWinRef().document.all.item("country", 0);
		String[] texts = new String[country.length];
		for (int i = 0; i < texts.Length; i++)
			texts[i] = ((IHTMLElement)country.item(i, 0)).innerText;
		Assert.Equal(new String[] { "United Kingdom", "France", "Israel" }, texts);
		Assert.Equal("-1", shown("country"));
		act("type custcode 103");
		act("click MG_VCR 70 5");
		Assert.Equal("-2", shown("country"));
	}
}
