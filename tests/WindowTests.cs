using System;
using System.IO;
using appserver;
using browser;
using Xunit;

// Job 12 (windows): a call operation opens the called task in a window of its own, with the reply of
// the server stand-in on 127.0.0.1, and closing that window returns to the caller.
public class WindowTests : IDisposable
{
	/// <summary>
	/// Caller page: the "call" button raises a user event, and the task's handler for that event
	/// runs an operation that goes to the server, whose reply is the called task.
	/// </summary>
	private const String PAGE = @"<html><head><script id=""MGscript"">var MG_LOG_LEVEL = """";</script></head><body>
<object id=""MGBC_ASSEMBLY"" classid=""clsid:AD191333-0020-0000-0001-F5962F9A5893""></object>
<input type=""text"" name=""name"" number=""0"" tsk=""2"" value="""" />
<input type=""button"" name=""call"" number=""1"" tsk=""2"" value=""Call"" />
<xml id=""MGDATA""><context id=""WINTEST""/><httpreq val=""call""/><compmainprg ctl_idx=""0""/>
<userevents><event type=""U"" force_exit=""N""/></userevents>
<task id=""1"" ctl_idx=""0"" mainprg=""1"" isPrg=""1""><prop id=""197"" val=""M""/>
<task id=""2"" ctl_idx=""0"" isPrg=""1""><prop id=""197"" val=""M""/>
<dvheader><fldh name=""name"" type=""A"" picture=""10"" db_modifiable=""1""/></dvheader>
<form name=""W""><control type=""T""><prop id=""46"" val=""name""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""43"" val=""0,0""/></control>
<control type=""B""><prop id=""46"" val=""call""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""234"" val=""\levent type\e\qU\q user\e\q0\q/\g""/></control></form>
<dataview include_first=""1"" include_last=""1"" has_main_tbl=""1""><rec id=""1""><fld val=""caller""/></rec></dataview>
<eventhandlers><handler id=""1""><event type=""U"" user=""0""/><oper type=""7"" serverid=""1""/></handler></eventhandlers>
</task></task></xml>
<xml id=""XMLMsg""><empty><!--<msgs></msgs>--></empty></xml>
</body></html>";

	// the server's reply: the called task's page, modal or not
	private const String CALLED = @"<html><head><title>Called</title><script id=""MGscript"">var numberWnd;</script></head><body>
<input type=""text"" name=""note"" number=""0"" tsk=""3"" value="""" />
<input type=""button"" name=""MG_EXIT"" value=""Exit"" />
<xml id=""MGWINDATA""><modal>MODAL</modal><location>10,10,400,300</location></xml>
<xml id=""MGDATA""><task id=""3"" ctl_idx=""0"" isPrg=""1""><prop id=""197"" val=""M""/>
<dvheader><fldh name=""note"" type=""A"" picture=""10"" db_modifiable=""1""/></dvheader>
<form name=""N""><control type=""T""><prop id=""46"" val=""note""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""43"" val=""0,0""/></control></form>
<dataview include_first=""1"" include_last=""1"" has_main_tbl=""1""><rec id=""1""><fld val=""called""/></rec></dataview>
</task></xml>
</body></html>";

	/// <summary>
	/// Unique per instance, so tests never share reply files.
	/// </summary>
	private readonly String folder = Path.Combine(Path.GetTempPath(), "windowtests-" + Guid.NewGuid().ToString("N"));
	private readonly AppServer server;
	private readonly Browser browser = new Browser();

	public WindowTests()
	{
		// The replies folder starts empty; each test writes its own reply before clicking, so the
		// modal flag can vary per case.
		Directory.CreateDirectory(Path.Combine(folder, "replies"));
		int port;
		server = TestServer.start(folder, out port);
		browser.open("http://127.0.0.1:" + port + "/page.xhtml", PAGE);
	}

	public void Dispose()
	{
		server.stop();
		Directory.Delete(folder, true);
	}

	[Theory]
	[InlineData("1")]
	[InlineData("0")]
	public void ACalledTaskOpensInASecondWindowAndClosingItReturnsToTheCaller(String modal)
	{
		// MODAL appears once in CALLED, inside the window data, so this sets only the modal flag.
		File.WriteAllText(Path.Combine(folder, "replies", "10.xhtml"), CALLED.Replace("MODAL", modal));
		Assert.Contains("* name: caller", browser.describe());
		browser.act("click call");
		// Waiting one step lets the reply arrive and the second window load.
		String called = browser.act("wait 1");
		Assert.Contains("* note: called", called);
		Assert.DoesNotContain("name: caller", called);
		// Two data entries, the caller's and the called task's, are open while the second window
		// shows.
		Assert.Equal(2, browser.getClientManager().getMgDataTab().getSize());

		// Closing the called window must drop its field from the description and bring back the
		// caller's record.
		String back = browser.act("click MG_EXIT");
		Assert.Contains("* name: caller", back);
		Assert.DoesNotContain("note: called", back);
	}
}
