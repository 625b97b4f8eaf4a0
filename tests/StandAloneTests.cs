using System;
using System.IO;
using System.Net;
using appserver;
using browser;
using mshtml;
using Xunit;

// Job 19 (stand-alone program): the page's script opens a window and calls callBatchOpenWin(window, url);
// that window posts the stand-alone command for the url's PRGNAME to the server stand-in on 127.0.0.1,
// and the program of the reply runs in it.
public class StandAloneTests : IDisposable
{
	/// <summary>
	/// Calling page: task 2, a program nested in main program 1, shows one text field whose single
	/// record holds "caller"; the stand-alone call starts from here.
	/// </summary>
	private const String PAGE = @"<html><head><script id=""MGscript"">var MG_LOG_LEVEL = """";</script></head><body>
<object id=""MGBC_ASSEMBLY"" classid=""clsid:AD191333-0020-0000-0001-F5962F9A5893""></object>
<input type=""text"" name=""name"" number=""0"" tsk=""2"" value="""" />
<xml id=""MGDATA""><context id=""BATCHTEST""/><httpreq val=""batch""/><compmainprg ctl_idx=""0""/>
<task id=""1"" ctl_idx=""0"" mainprg=""1"" isPrg=""1""><prop id=""197"" val=""M""/>
<task id=""2"" ctl_idx=""0"" isPrg=""1""><prop id=""197"" val=""M""/>
<dvheader><fldh name=""name"" type=""A"" picture=""10"" db_modifiable=""1""/></dvheader>
<form name=""W""><control type=""T""><prop id=""46"" val=""name""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""43"" val=""0,0""/></control></form>
<dataview include_first=""1"" include_last=""1"" has_main_tbl=""1""><rec id=""1""><fld val=""caller""/></rec></dataview>
</task></task></xml>
<xml id=""XMLMsg""><empty><!--<msgs></msgs>--></empty></xml>
</body></html>";

	// the server's reply: the page of the program NOTE
	private const String PROGRAM = @"<html><head><title>Note</title><script id=""MGscript"">var numberWnd;</script></head><body>
<input type=""text"" name=""note"" number=""0"" tsk=""3"" value="""" />
<xml id=""MGDATA""><task id=""3"" taskid=""NOTE"" ctl_idx=""0"" isPrg=""1""><prop id=""197"" val=""M""/>
<dvheader><fldh name=""note"" type=""A"" picture=""10"" db_modifiable=""1""/></dvheader>
<form name=""N""><control type=""T""><prop id=""46"" val=""note""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""43"" val=""0,0""/></control></form>
<dataview include_first=""1"" include_last=""1"" has_main_tbl=""1""><rec id=""1""><fld val=""alone""/></rec></dataview>
</task></xml>
</body></html>";

	/// <summary>
	/// A fresh folder per test instance, so parallel or repeated runs never read each other's
	/// replies.
	/// </summary>
	private readonly String folder = Path.Combine(Path.GetTempPath(), "standalonetests-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Receives everything written to Console, including the server's request trace, which the test
	/// parses afterwards.
	/// </summary>
	private readonly StringWriter printed = new StringWriter();
	/// <summary>
	/// Kept so Dispose can put the real console back; later tests would otherwise write into this
	/// instance's buffer.
	/// </summary>
	private readonly TextWriter console = Console.Out;
	private readonly AppServer server;
	private readonly Browser browser = new Browser();

	public StandAloneTests()
	{
		Directory.CreateDirectory(Path.Combine(folder, "replies"));
		// The server answers the stand-alone post with this file, so the target window receives
		// the NOTE program, whose record holds "alone".
		File.WriteAllText(Path.Combine(folder, "replies", "10.xhtml"), PROGRAM);
		// Synchronized because the server writes its trace from its own background thread while
		// the test thread reads the buffer.
		Console.SetOut(TextWriter.Synchronized(printed));
		int port;
		server = TestServer.start(folder, out port);
		browser.open("http://127.0.0.1:" + port + "/page.xhtml", PAGE);
	}

	public void Dispose()
	{
		// The console is restored before the server stops, so trace lines written during shutdown
		// cannot land in a disposed test's buffer.
		Console.SetOut(console);
		server.stop();
		Directory.Delete(folder, true);
	}

	/// <summary>
	/// The two urls differ only in the order of their query parameters; both must yield a command
	/// named NOTE, so PRGNAME is found wherever it stands.
	/// </summary>
	[Theory]
	[InlineData("http://127.0.0.1/sample?APPNAME=ORDERS&PRGNAME=NOTE&ARGUMENTS=x")]
	[InlineData("http://127.0.0.1/sample?APPNAME=ORDERS&ARGUMENTS=x&PRGNAME=NOTE")]
	public void CallBatchOpenWinPostsTheStandAloneCommandFromTheTargetWindowWhichShowsTheProgram(String url)
	{
		IHTMLWindow2 page = browser.getClientManager().getGUIManager().getWindowsArrayElement(0).getWinRef();
		IHTMLWindow2 target = page.open("", "target", "", false);
		browser.getClientManager().callBatchOpenWin(target, url);
		// The reply arrives asynchronously; waiting one step lets the post complete and the window
		// load before the trace and document are checked.
		browser.act("wait 1");

		// the window's form posts the message url-encoded with '@' for '%', inside the form's encoding
		String[] lines = printed.ToString().Split('\n');
		// The server prints the request line and then the body on the next line, so the body is
		// lines[post + 1].
		int post = Array.FindIndex(lines, line => line.Trim() == "appserver: POST /batch");
		Assert.True(post >= 0);
		Assert.Contains("ARGUMENTS=x", lines[post + 1]);
		// Two decodes are needed: the outer one undoes the form's encoding, then '@' is turned
		// back into '%' so the inner one can decode the message, e.g. "@3C" becomes "%3C" and then
		// "<".
		Assert.Contains("<command type=\"P\" taskid=\"1\" name=\"NOTE\"/>", WebUtility.UrlDecode(WebUtility.UrlDecode(lines[post + 1]).Replace('@', '%')));
		IHTMLElement note = (IHTMLElement)target.document.all.item("note", 0);
		// "alone" can only come from the reply's dataview, proving the reply's program runs in the
		// target window and not in the page.
		Assert.Equal("alone", note.getAttribute("value", 0));
	}
}
