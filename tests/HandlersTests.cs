/*
 * Runs a small page whose data sets up a main program and task "2", with fields name and count,
 * seven inputs bound to its controls, a keyboard map, user events, a help table and event
 * handlers. The tests act on it through the Browser class and read the description that comes
 * back. Each handler carries one rule: a mapped key, a button whose user event updates a field, a
 * timer, an external event, an error that stops its handler, a false condition, a handler that
 * stops the walk, and a loop. Messages show in the description as "alert:", "status:" or "help:"
 * lines.
 */
using System;
using browser;
using browserClient;
using Xunit;

// Jobs 8, 10, 11 and 16 (handlers, operations, the keyboard map, timers, external events, help and
// message boxes) and the rules of the handlers' walk, through the browser stand-in and ClientManager.
public class HandlersTests
{
	/// <summary>
	/// The inputs' numbers 0 to 6 follow the order of the form's controls: the two text fields
	/// first, then the five buttons in the order of BUTTONS.
	/// </summary>
	private const String PAGE = "<html><head><script>var MG_LOG_LEVEL = \"\";</script></head><body>\n" +
		"<object id=\"MGBC_ASSEMBLY\" classid=\"clsid:AD191333-0020-0000-0001-F5962F9A5893\"></object>\n" +
		"<input type=\"text\" name=\"name\" number=\"0\" tsk=\"2\" value=\"\" />\n" +
		"<input type=\"text\" name=\"count\" number=\"1\" tsk=\"2\" value=\"\" />\n" +
		"<input type=\"button\" name=\"go\" number=\"2\" tsk=\"2\" value=\"Go\" />\n" +
		"<input type=\"button\" name=\"stop\" number=\"3\" tsk=\"2\" value=\"Stop\" />\n" +
		"<input type=\"button\" name=\"skip\" number=\"4\" tsk=\"2\" value=\"Skip\" />\n" +
		"<input type=\"button\" name=\"first\" number=\"5\" tsk=\"2\" value=\"First\" />\n" +
		"<input type=\"button\" name=\"loop\" number=\"6\" tsk=\"2\" value=\"Loop\" />\n" +
		"<xml id=\"MGDATA\">" + DATA + "</xml>\n<xml id=\"XMLMsg\"><empty><!--<msgs></msgs>--></empty></xml>\n</body></html>";

	// expressions as the data carries them: count + 1, and count < 3
	private const String COUNT = "010000000000" + "0000" + "0200";
	/// <summary>
	/// Both expressions are hex strings joined from pieces and share COUNT; the exptable lists them
	/// as ids 1 and 2, which handlers 2 and 10 name through exp="1" and cnd="2".
	/// </summary>
	private const String COUNT_PLUS_1 = "0F0000000000" + COUNT + "050000000000" + "0200" + "4101";
	private const String COUNT_BELOW_3 = "1A0000000000" + COUNT + "050000000000" + "0200" + "4103";

	// F6 is mapped to the next record (65), which the main program handles; the task's buttons raise
	// user events 0 to 4; a timer of 1 second and the external event (377) write the status line
	private const String DATA = "<context id=\"HANDLERS\"/>" +
		"<env ctl_idx=\"0\" datemode=\"E\" century=\"1920\" idletime=\"1\" decimal=\".\" system=\"H\"/>" +
		"<kbdmap><kbditm keycode=\"117\" actionid=\"65\"/></kbdmap><compmainprg ctl_idx=\"0\"/>" +
		"<userevents><event type=\"U\" force_exit=\"N\"/><event type=\"U\" force_exit=\"N\"/><event type=\"U\" force_exit=\"N\"/>" +
		"<event type=\"U\" force_exit=\"N\"/><event type=\"U\" force_exit=\"N\"/></userevents>" +
		"<helptable><helpitem val=\"help.html\"/></helptable>" +
		"<task id=\"1\" ctl_idx=\"0\" mainprg=\"1\" isPrg=\"1\"><prop id=\"197\" val=\"M\"/>" +
		"<eventhandlers><handler id=\"1\"><event type=\"I\" internalevent=\"65\"/></handler></eventhandlers>" +
		"<task id=\"2\" ctl_idx=\"0\" isPrg=\"1\">" +
		"<exptable><exp id=\"1\" val=\"" + COUNT_PLUS_1 + "\"/><exp id=\"2\" val=\"" + COUNT_BELOW_3 + "\"/></exptable>" +
		"<prop id=\"197\" val=\"M\"/>" +
		"<dvheader><fldh name=\"name\" type=\"A\" picture=\"10\" db_modifiable=\"1\"/><fldh name=\"count\" type=\"N\" picture=\"N4\" db_modifiable=\"1\"/></dvheader>" +
		"<form name=\"H\"><prop id=\"54\" val=\"1\"/>" +
		"<control type=\"T\"><prop id=\"46\" val=\"name\"/><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"43\" val=\"0,0\"/></control>" +
		"<control type=\"T\"><prop id=\"46\" val=\"count\"/><prop id=\"83\" val=\"N\"/><prop id=\"82\" val=\"N4\"/><prop id=\"43\" val=\"0,1\"/></control>" +
		BUTTONS +
		"</form>" +
		"<dataview include_first=\"1\" include_last=\"1\" has_main_tbl=\"1\"><rec id=\"1\"><fld val=\"ann\"/><fld val=\"00\"/></rec>" +
		"<rec id=\"2\"><fld val=\"ben\"/><fld val=\"00\"/></rec></dataview>" +
		"<eventhandlers>" +
		"<handler id=\"2\" object=\"go\"><event type=\"U\" user=\"0\"/><oper type=\"9\" fld=\"1\" exp=\"1\"/></handler>" +
		"<handler id=\"3\"><event type=\"U\" user=\"1\"/><oper type=\"2\" mode=\"E\" text=\"Stop here\"/><oper type=\"2\" mode=\"W\" display=\"S\" text=\"Not reached\"/></handler>" +
		"<handler id=\"4\"><event type=\"T\" seconds=\"1\"/><oper type=\"2\" mode=\"W\" display=\"S\" text=\"Tick\"/></handler>" +
		"<handler id=\"5\"><event type=\"I\" internalevent=\"377\"/><oper type=\"2\" mode=\"W\" display=\"S\" text=\"External\"/></handler>" +
		"<handler id=\"6\" cnd=\"N\"><event type=\"U\" user=\"2\"/><oper type=\"2\" mode=\"W\" display=\"S\" text=\"Skipped\"/></handler>" +
		"<handler id=\"7\"><event type=\"U\" user=\"2\"/><oper type=\"2\" mode=\"W\" text=\"Walked on\"/></handler>" +
		"<handler id=\"8\" propagate=\"N\"><event type=\"U\" user=\"3\"/><oper type=\"2\" mode=\"W\" text=\"First\"/></handler>" +
		"<handler id=\"9\"><event type=\"U\" user=\"3\"/><oper type=\"2\" mode=\"W\" text=\"Second\"/></handler>" +
		"<handler id=\"10\"><event type=\"U\" user=\"4\"/><oper type=\"97\" cnd=\"2\"/><oper type=\"9\" fld=\"1\" exp=\"1\"/>" +
		"<oper type=\"2\" mode=\"W\" text=\"Round\"/><oper type=\"6\"/></handler>" +
		"</eventhandlers></task></task>";

	/// <summary>
	/// Each button's property 234 holds, in escaped form, the event it raises: user 0 for go up to
	/// user 4 for loop, matching the handlers' user attributes.
	/// </summary>
	private const String BUTTONS =
		"<control type=\"B\"><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"46\" val=\"go\"/><prop id=\"234\" val=\"\\levent type\\e\\qU\\q user\\e\\q0\\q/\\g\"/></control>" +
		"<control type=\"B\"><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"46\" val=\"stop\"/><prop id=\"234\" val=\"\\levent type\\e\\qU\\q user\\e\\q1\\q/\\g\"/></control>" +
		"<control type=\"B\"><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"46\" val=\"skip\"/><prop id=\"234\" val=\"\\levent type\\e\\qU\\q user\\e\\q2\\q/\\g\"/></control>" +
		"<control type=\"B\"><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"46\" val=\"first\"/><prop id=\"234\" val=\"\\levent type\\e\\qU\\q user\\e\\q3\\q/\\g\"/></control>" +
		"<control type=\"B\"><prop id=\"83\" val=\"A\"/><prop id=\"82\" val=\"10\"/><prop id=\"46\" val=\"loop\"/><prop id=\"234\" val=\"\\levent type\\e\\qU\\q user\\e\\q4\\q/\\g\"/></control>";

	private readonly Browser browser = new Browser();

	public HandlersTests()
	{
		// xUnit makes a new instance for each test, so each test opens a fresh page and no count
		// or status line carries over.
		browser.open("http://127.0.0.1/page.xhtml", PAGE);
	}

	// the value that the page's description gives the control name, without its padding
	private static String valueOf(String page, String name)
	{
		return PageText.valueOf(page, name).Trim();
	}

	private static int count(String page, String text)
	{
		// Split leaves one more piece than there are matches: a page holding "alert: Round" three
		// times splits into four pieces, which gives 3.
		return page.Split(new String[] { text }, StringSplitOptions.None).Length - 1;
	}

	[Fact]
	public void AKeyMappedToAnActionRunsIt()
	{
		Assert.Equal("ann", valueOf(browser.describe(), "name"));
		// In the map, F6 is key code 117 with action 65, so pressing it over name moves the field
		// from the first record, ann, to the second, ben.
		Assert.Equal("ben", valueOf(browser.act("key f6 name"), "name"));
	}

	[Fact]
	public void AUserEventRaisedByAButtonRunsItsHandlersUpdate()
	{
		Assert.Equal("0", valueOf(browser.describe(), "count"));
		// go raises user event 0, whose handler sets field 1, count, from expression 1: 0 + 1
		// gives 1.
		Assert.Equal("1", valueOf(browser.act("click go"), "count"));
	}

	[Fact]
	public void ATimerFiresItsHandlerAfterThePagesIntervalPasses()
	{
		Assert.DoesNotContain("status: Tick", browser.describe());
		// The timer handler asks for one second, and a wait of 3 gives it time to fire before the
		// page is described.
		Assert.Contains("status: Tick", browser.act("wait 3"));
	}

	[Theory]
	[InlineData("a,b")]
	[InlineData("a")]
	public void ProcessExternalEventRunsTheHandlerOfTheExternalEvent(String values)
	{
		// Both a list of two values and a single value must reach handler 5, the one for internal
		// event 377, which writes the status line.
		browser.getClientManager().processExternalEvent(values, 2, 0);
		Assert.Contains("status: External", browser.describe());
	}

	[Fact]
	public void AnErrorVerifyShowsItsMessageBoxAndStopsTheHandler()
	{
		// Handler 3's first operation is an error in mode E; it shows as an alert, and the
		// handler's second operation never runs.
		String page = browser.act("click stop");
		Assert.Contains("alert: Stop here", page);
		Assert.DoesNotContain("Not reached", page);
	}

	[Fact]
	public void TheHelpKeyShowsTheHelp()
	{
		// F1 has no entry in the keyboard map, and the help shown is the help table's only item.
		Assert.Contains("help: help.html", browser.act("key f1 name"));
	}

	[Fact]
	public void AHandlerWhoseConditionIsFalseIsSkipped()
	{
		// Handler 6 has cnd="N", so it is passed over and the walk goes on to handler 7 for the
		// same user event 2.
		String page = browser.act("click skip");
		Assert.DoesNotContain("Skipped", page);
		Assert.Contains("alert: Walked on", page);
	}

	[Fact]
	public void ANonPropagatingHandlerStopsTheWalk()
	{
		// Handler 8 has propagate="N", so handler 9, also for user event 3, never runs.
		String page = browser.act("click first");
		Assert.Contains("alert: First", page);
		Assert.DoesNotContain("Second", page);
	}

	[Fact]
	public void ALoopRunsItsCount()
	{
		// The loop's condition is expression 2, count below 3: starting from 0, rounds run at 0, 1
		// and 2, each adding 1, so three "Round" alerts show and count ends at 3.
		String page = browser.act("click loop");
		Assert.Equal(3, count(page, "alert: Round"));
		Assert.Equal("3", valueOf(page, "count"));
	}
}
