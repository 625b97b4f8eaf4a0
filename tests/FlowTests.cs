/*
 * Drives the sample page through the Browser class with scripted clicks, keys and typing. Each
 * test then checks two things: the page description that comes back, and the client's state behind
 * it, namely the orders task (task "2" of the first MGData), its form and its data view. Each test
 * opens its own page, optionally with text changes to the sample. Every action replaces the stored
 * description, so later checks read the latest page.
 */
using System;
using browser;
using browserClient;
using mshtml;
using Xunit;

// Jobs 3, 6 and 7 (park and move, navigate records, create, delete and cancel) on the sample page,
// through the browser stand-in and ClientManager, and the rules they rest on.
public class FlowTests
{
	// MG_VCR is one control of six buttons 20 pixels wide, MG_EDIT one of three
	private const String VCR_FIRST = "click MG_VCR 10 5", VCR_PREV = "click MG_VCR 50 5", VCR_NEXT = "click MG_VCR 70 5", VCR_LAST = "click MG_VCR 110 5";
	/// <summary>
	/// With 20-pixel buttons, x 10 falls in the first (0 to 19), 30 in the second, 50 in the third,
	/// 70 in the fourth and 110 in the sixth, so these constants depend on that width.
	/// </summary>
	private const String EDIT_CREATE = "click MG_EDIT 10 5", EDIT_DELETE = "click MG_EDIT 30 5";

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own Browser and page.
	/// </summary>
	private readonly Browser browser = new Browser();
	private String page;

	// the sample page, with the changes given as pairs of (text, replacement)
	private void open(params String[] changes)
	{
		// SamplePage.read asserts that each text to be replaced is present, so a change that no
		// longer matches the sample fails the test instead of leaving the page as it was.
		browser.open("http://127.0.0.1/page.xhtml", SamplePage.read(changes));
		page = browser.describe();
	}

	private void act(params String[] lines)
	{
		foreach (String line in lines)
			page = browser.act(line);
	}

	private String valueOf(String name)
	{
		return PageText.valueOf(page, name);
	}

	private Task orders()
	{
		return browser.getClientManager().getMgDataTab().getMGData(0).getTask("2");
	}

	/* ------------------------------ job 3: park and move ------------------------------ */

	[Fact]
	public void FocusOnAFieldParksThere()
	{
		open();
		act("click orderdate");
		Assert.Equal("orderdate", PageText.focused(page));
		Assert.Equal("orderdate", orders().getLastParkedCtrl().getName());
		Assert.Equal("orderdate", orders().getCurrField().getName());
	}

	[Fact]
	public void TabParksOnTheNextParkableControl()
	{
		open();
		Assert.Equal("customer", PageText.focused(page));
		act("key tab");
		Assert.Equal("amount", PageText.focused(page));
		Assert.Equal("amount", orders().getLastParkedCtrl().getName());
		act("key tab");
		Assert.Equal("orderdate", PageText.focused(page));
	}

	[Fact]
	public void AControlThatCannotBeParkedOnIsSkipped()
	{
		// Adding property 62 with value 0 to the amount control makes the tab from customer land
		// on orderdate, past amount.
		open("<prop id=\"46\" val=\"amount\"/>", "<prop id=\"46\" val=\"amount\"/><prop id=\"62\" val=\"0\"/>");
		act("key tab");
		Assert.Equal("orderdate", PageText.focused(page));
		Assert.Equal("orderdate", orders().getLastParkedCtrl().getName());
	}

	[Fact]
	public void TheTabbingOrderComparesAControlWithoutPropertiesAndAControlEqualsItself()
	{
		open();
		Control customer = orders().getForm().getCtrl(0);
		// A control built from the ClientManager alone has no properties, and customer compares
		// above it with 1.
		Assert.Equal(1, customer.CompareTo(new Control(browser.getClientManager())));
		Assert.Equal(0, customer.CompareTo(customer));
	}

	[Fact]
	public void AForcedRefreshShowsAFormPropertyAgainAndLeavesAModifiableEditableFieldWritable()
	{
		open("<prop id=\"3\" val=\"3\"/>", "<prop id=\"3\" val=\"3\"/><prop id=\"261\" val=\"orders\"/>",
			"<prop id=\"262\"", "<prop id=\"53\" val=\"1\"/><prop id=\"315\" val=\"1\"/><prop id=\"262\"");
		IHTMLDocument2 doc = browser.getClientManager().getGUIManager().getWindowsArrayElement(0).getWinRef().document;
		// The body's class is first set to something else, so the check can pass only if the
		// forced refresh of property 261 writes "orders" back.
		doc.body.className = "other";
		orders().getForm().getProp(261).refreshDisplay(true);
		orders().getForm().getCtrl(0).getProp(53).refreshDisplay(true);
		browser.getClientManager().getGUIManager().execJSqueue();
		Assert.Equal("orders", doc.body.className);
		Assert.Equal(false, ((IHTMLElement)doc.all.item("customer", 0)).getAttribute("readonly", 0));
	}

	/* ------------------------------ job 6: navigate records ------------------------------ */

	[Fact]
	public void TheNextRecordKeyAndTheVcrMoveToTheNextRecordAndShowIt()
	{
		open();
		Assert.Equal("ALICE SMITH", valueOf("customer"));
		act("key down");
		Assert.Equal("BOB JONES", valueOf("customer"));
		Assert.Equal("980.00", valueOf("amount").Trim());
		act(VCR_NEXT);
		Assert.Equal("CARMEN LEVI", valueOf("customer"));
		// Record indexes count from zero: one key down and one VCR next from ALICE SMITH reach
		// CARMEN LEVI at index 2.
		Assert.Equal(2, orders().getDataView().getCurrRecIdx());
	}

	[Fact]
	public void AtTheLastRecordTheMoveStopsThere()
	{
		// a task that may not create records
		open("<prop id=\"204\" val=\"1\"/>", "<prop id=\"204\" val=\"1\"/><prop id=\"202\" val=\"0\"/>");
		act(VCR_LAST);
		Assert.Equal("DAVID COHEN", valueOf("customer"));
		// The key down after VCR_NEXT checks the key as well; with creation turned off neither of
		// them adds a record, so the size stays 4 and the index stays 3.
		act(VCR_NEXT, "key down");
		Assert.Equal("DAVID COHEN", valueOf("customer"));
		Assert.Equal(3, orders().getDataView().getCurrRecIdx());
		Assert.Equal(4, orders().getDataView().getSize());
	}

	[Fact]
	public void AtTheFirstRecordTheMoveBackStopsThere()
	{
		open();
		act(VCR_PREV, "key up");
		Assert.Equal("ALICE SMITH", valueOf("customer"));
		Assert.Equal(0, orders().getDataView().getCurrRecIdx());
		// Going to the last record and back checks that the table's first row shows the first
		// record again, not only the customer field.
		act(VCR_LAST, VCR_FIRST);
		Assert.Equal("ALICE SMITH", valueOf("customer"));
		Assert.Equal("ALICE SMITH", valueOf("row_customer_0"));
	}

	[Fact]
	public void TheTableHidesTheRowsPastTheLastRecordAndShowsThemAgain()
	{
		open();
		// With four records, page down puts the fourth on table row 0, and the rows after it are
		// marked hidden until ctrl+home shows them again.
		act("key pagedown");
		Assert.Equal("DAVID COHEN", valueOf("row_customer_0"));
		Assert.EndsWith("(hidden)", valueOf("row_customer_1"));
		Assert.EndsWith("(hidden)", valueOf("row_amount_2"));
		act("key ctrl+home");
		Assert.Equal("BOB JONES", valueOf("row_customer_1"));
		Assert.Equal("15.75", valueOf("row_amount_2").Trim());
		// the frame of the current row moves onto the second row
		act("key down", "script mg_orders_top.style.top");
		Assert.Equal("20px", valueOf("value"));
	}

	[Fact]
	public void TheFirstTableRefreshKeepsTheDataViewsCurrentRecordPastTheTableSize()
	{
		// a table of two rows and a data view whose current record is the third
		open("<prop id=\"3\" val=\"3\"/>", "<prop id=\"3\" val=\"2\"/>", "has_main_tbl", "curr_rec=\"3\" has_main_tbl");
		Assert.Equal("CARMEN LEVI", valueOf("customer"));
		Assert.Equal(2, orders().getDataView().getCurrRecIdx());
	}

	[Fact]
	public void TheWindowReadsAControlsSizeWithPaddingInEmAndATextAreaInALayoutTable()
	{
		// The width is set to 80 pixels with a left padding given in em, and the test expects 80
		// back for the amount control.
		open("style=\"width: 8em\"", "style=\"width: 80px; padding-left: 1em\"",
			"<div id=\"notes\"", "<table id=\"layout\"><tr><td><textarea name=\"memo\"></textarea></td></tr></table><div id=\"notes\"");
		GUIManager gui = browser.getClientManager().getGUIManager();
		Assert.Equal(80, gui.win_ctrl_get_focused_data(orders(), 248, "amount"));
		String sep = ConstInterface.NAMES_SEPARATOR;
		// The textarea sits inside a table that is not the form's, and getTableIDs must return
		// exactly this separated string for it.
		Assert.Equal(sep + "undefined" + sep + "1" + sep, gui.getTableIDs(new System.Collections.ArrayList { "memo" }, sep + "orders" + sep));
	}

	[Fact]
	public void MovingByKeyInsideTheTableKeepsEachRowsValues()
	{
		open();
		// Clicking row 0 and pressing down moves the focus to row 1, and the checks that follow
		// show that each row keeps its own values.
		act("click row_customer_0", "key down");
		Assert.Equal("row_customer_1", PageText.focused(page));
		Assert.Equal("BOB JONES", valueOf("customer"));
		Assert.Equal("ALICE SMITH", valueOf("row_customer_0"));
		Assert.Equal("BOB JONES", valueOf("row_customer_1"));
		Assert.Equal("980.00", valueOf("row_amount_1").Trim());
	}

	/* ------------------------------ job 7: create, delete, cancel ------------------------------ */

	[Fact]
	public void MgEditCreatesARecordThatTheTableThenShows()
	{
		open();
		// The new record goes after the current one: it becomes row 1, pushes BOB JONES to row 2,
		// and the data view grows from 4 to 5.
		act(EDIT_CREATE);
		Assert.Equal("", valueOf("customer"));
		Assert.Equal(5, orders().getDataView().getSize());
		act("type customer Zed", "key tab");
		Assert.Equal("ZED", valueOf("row_customer_1"));
		Assert.Equal("BOB JONES", valueOf("row_customer_2"));
		Assert.Equal("ZED", orders().getDataView().getCurrRec().getFieldValue(0).Trim());
	}

	[Fact]
	public void DeleteRemovesTheRecordAfterTheConfirmation()
	{
		open();
		// "confirm no" sets the answer before the delete is clicked, so the order of the actions
		// matters; the refused delete leaves BOB JONES and four records.
		act(VCR_NEXT, "confirm no", EDIT_DELETE);
		Assert.Contains("Confirm delete -> Cancel", page);
		Assert.Equal("BOB JONES", valueOf("customer"));
		Assert.Equal(4, orders().getDataView().getSize());
		act("confirm yes", EDIT_DELETE);
		Assert.Contains("Confirm delete -> OK", page);
		// After the delete, the next record takes the deleted one's place, both as the current
		// record and in table row 1.
		Assert.Equal("CARMEN LEVI", valueOf("customer"));
		Assert.Equal("CARMEN LEVI", valueOf("row_customer_1"));
		Assert.DoesNotContain("BOB JONES", page);
		Assert.Equal(3, orders().getDataView().getSize());
	}

	[Fact]
	public void MgCancelBringsBackTheValuesTheRecordHadBeforeItsEdits()
	{
		open();
		// A tab follows each typed value, so both edits are made before MG_CANCEL is clicked.
		act("type customer Changed", "key tab", "type amount 77", "key tab");
		Assert.Equal("CHANGED", valueOf("row_customer_0"));
		act("click MG_CANCEL");
		Assert.Equal("ALICE SMITH", valueOf("customer"));
		Assert.Equal("1250.50", valueOf("amount").Trim());
		Assert.Equal("ALICE SMITH", valueOf("row_customer_0"));
		// The record holds "Alice Smith" in its own case, while the page shows it in capitals.
		Assert.Equal("Alice Smith", orders().getDataView().getCurrRec().getFieldValue(0).Trim());
		Assert.Equal("customer", PageText.focused(page));
	}
}
