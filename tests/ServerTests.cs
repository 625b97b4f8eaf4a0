/*
 * Starts an AppServer through TestServer on a free local port, with canned replies in a temporary
 * folder. It then opens a page whose data sends requests to a given path and acts on it through
 * the Browser class. Console output is captured, and posted() rebuilds the requests from the lines
 * the server prints, so each test uses its own path and reads back only its own messages. Dispose
 * restores the console, stops the server and removes the folder. The login tests use a background
 * thread that answers the login dialog.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using appserver;
using browser;
using browserClient;
using Xunit;

// Jobs 9 (server round trip), 14 (logins), 17 (flow monitor) and 20 (closing the page), through the
// browser stand-in and the server stand-in on 127.0.0.1: the button "send" raises internal event 31,
// which hands the orders task's record to the server; the stand-in prints each request, which the
// tests read back.
public class ServerTests : IDisposable
{
	/// <summary>
	/// String.Format fills {0} with the request path and {1} with extra data such as the flow
	/// monitor setting, so any other brace added to this page must be doubled.
	/// </summary>
	private const String PAGE = @"<html><head><script id=""MGscript"">var MG_LOG_LEVEL = """";</script></head><body>
<object id=""MGBC_ASSEMBLY"" classid=""clsid:AD191333-0020-0000-0001-F5962F9A5893""></object>
<input type=""text"" name=""customer"" number=""0"" tsk=""2"" value="""" />
<input type=""button"" name=""send"" number=""1"" tsk=""2"" value=""Send"" />
<xml id=""MGDATA"">
<context id=""SRVTEST""/>
<httpreq val=""{0}""/>
<env ctl_idx=""0"" datemode=""E"" century=""1920"" idletime=""0"" decimal=""."" system=""ORDERS""/>
<compmainprg ctl_idx=""0""/>
{1}
<task id=""1"" taskid=""MAIN"" ctl_idx=""0"" mainprg=""1"" isPrg=""1"">
<task id=""2"" taskid=""ORDERS"" ctl_idx=""0"" isPrg=""1"">
<prop id=""197"" val=""M""/>
<dvheader><fldh name=""customer"" type=""A"" picture=""30"" db_modifiable=""1""/></dvheader>
<form name=""ORDERS"">
<control type=""T""><prop id=""46"" val=""customer""/><prop id=""83"" val=""A""/><prop id=""82"" val=""30""/><prop id=""43"" val=""0,0""/></control>
<control type=""B""><prop id=""46"" val=""send""/><prop id=""83"" val=""A""/><prop id=""82"" val=""10""/><prop id=""234"" val=""\levent type\e\qI\q internalevent\e\q31\q/\g""/></control>
</form>
<dataview include_first=""1"" include_last=""1"" has_main_tbl=""1""><rec id=""1""><fld val=""Alice""/></rec><rec id=""2""><fld val=""Bob""/></rec></dataview>
</task>
</task>
</xml>
<xml id=""XMLMsg""><empty><!--<msgs></msgs>--></empty></xml>
</body></html>";
	/// <summary>
	/// The reply rewrites record 1 as "Alice Saved", so finding that text on the page shows that
	/// the reply was applied.
	/// </summary>
	private const String UPDATE_REPLY = @"<xml id=""MGDATA""><task id=""2""><dataview curr_rec=""1""><rec id=""1""><fld val=""Alice Saved""/></rec><rec id=""2""><fld val=""Bob""/></rec></dataview></task>
<command type=""R"" taskid=""2""/></xml>";

	/// <summary>
	/// A folder for each instance keeps one test's replies and login file away from the others.
	/// </summary>
	private readonly String folder = Path.Combine(Path.GetTempPath(), "servertests-" + Guid.NewGuid().ToString("N"));
	private readonly StringWriter printed = new StringWriter();
	private readonly TextWriter console = Console.Out;
	private AppServer server;
	private String url;
	/// <summary>
	/// done is volatile because the login thread polls it to stop once the test is disposed.
	/// </summary>
	private volatile bool done;

	public ServerTests()
	{
		Directory.CreateDirectory(Path.Combine(folder, "replies"));
		// The writer is synchronized because output can come from threads other than the test's
		// while it is being read.
		Console.SetOut(TextWriter.Synchronized(printed));
	}

	public void Dispose()
	{
		// done is set first so that a waiting login thread stops polling.
		done = true;
		Console.SetOut(console);
		if (server != null)
			server.stop();
		Directory.Delete(folder, true);
	}

	// the server stand-in on a free port, with the replies given, and the page opened in the browser stand-in
	private Browser open(String path, String flowMonitor, params String[] replies)
	{
		// Replies are written as 10.xml, 11.xml and so on, one file per reply in the order given.
		for (int i = 0; i < replies.Length; i++)
			File.WriteAllText(Path.Combine(folder, "replies", (10 + i) + ".xml"), replies[i]);
		int port;
		server = TestServer.start(folder, out port);
		Browser browser = new Browser();
		url = "http://127.0.0.1:" + port + "/page.xhtml";
		browser.open(url, String.Format(PAGE, path, flowMonitor));
		return browser;
	}

	// the messages posted to path, decoded (a request that was refused has no message)
	private String[] posted(String path)
	{
		String[] lines = printed.ToString().Split('\n');
		System.Collections.Generic.List<String> msgs = new System.Collections.Generic.List<String>();
		for (int i = 0; i < lines.Length; i++)
		{
			// Each request line is followed by its body line, which is URL-decoded; a refused
			// request adds "401" instead, so the array keeps the order of the attempts.
			if (lines[i].Trim() == "appserver: POST /" + path)
				msgs.Add(WebUtility.UrlDecode(lines[i + 1]));
			else if (lines[i].Trim() == "appserver: POST /" + path + " -> 401")
				msgs.Add("401");
		}
		return msgs.ToArray();
	}

	[Fact]
	public void AServerEventPostsTheEventAndTheModifiedRecordAndShowsTheReply()
	{
		Browser browser = open("event", "", UPDATE_REPLY);
		browser.act("type customer Zed");
		String page = browser.act("click send");

		String[] msgs = posted("event");
		Assert.Single(msgs);
		Assert.Contains("<command type=\"E\" taskid=\"2\" magicevent=\"31\"/>", msgs[0]);
		// The modified record is sent with mode "u" and the value as typed, "Zed", in the same
		// message as the event command.
		Assert.Contains("<dataview taskid=\"2\">\n<rec id=\"1\" mode=\"u\"><fld val=\"Zed\"/></rec>", msgs[0]);
		Assert.Contains("customer: Alice Saved", page);
	}

	[Fact]
	public void AReplyThatAbortsTheTaskClosesIt()
	{
		Browser browser = open("abort", "", "<xml id=\"MGDATA\"><command type=\"A\" taskid=\"2\"/></xml>");
		browser.act("click send");
		Task task = browser.getClientManager().getMgDataTab().getTaskByID("2");
		Assert.True(task.isAborting());
	}

	[Fact]
	public void ClosingThePageEndsItsTasksAndPostsTheUnloadCommand()
	{
		Browser browser = open("unload", "");
		String page = browser.act("close");

		String[] msgs = posted("unload");
		Assert.Single(msgs);
		Assert.Contains("<command type=\"U\"/>", msgs[0]);
		Assert.Null(browser.getClientManager().getMgDataTab().getMGData(0));
		Assert.Contains("no window is open", page);
	}

	// fills the login dialog when it opens, and presses OK or Cancel
	private void answerLogin(String user, String password, bool ok)
	{
		new Thread(() =>
		{
			// Polls every 100 ms up to 300 times, about 30 seconds, and ends once one dialog has
			// been answered or the test is over.
			for (int i = 0; i < 300; i++)
			{
				Thread.Sleep(100);
				if (done)
					return;
				try
				{
					foreach (System.Windows.Forms.Form form in Application.OpenForms)
					{
						if (form is ProxyForm && form.IsHandleCreated)
						{
							// The dialog's fields are set and its button clicked through Invoke,
							// on the thread that owns the form.
							form.Invoke((MethodInvoker)delegate
							{
								form.Controls["username"].Text = user;
								form.Controls["password"].Text = password;
								((Button)form.Controls[ok ? "ok" : "cancel"]).PerformClick();
							});
							return;
						}
					}
				}
				catch (InvalidOperationException)
				{
					// the list of forms changed while it was read: look again
				}
			}
		}) { IsBackground = true }.Start();
	}

	[Fact]
	public void ALoginRequestOpensTheDialogAndTheRetryCarriesItsLogin()
	{
		File.WriteAllText(Path.Combine(folder, "login"), "clerk:secret");
		Browser browser = open("login", "", UPDATE_REPLY);
		answerLogin("clerk", "secret", true);
		String page = browser.act("click send");

		String[] msgs = posted("login");
		// The first attempt is refused with 401, and the retry made after the dialog is the last
		// message and carries the event.
		Assert.Equal("401", msgs[0]);
		Assert.Contains("magicevent=\"31\"", msgs[msgs.Length - 1]);
		Assert.Contains("customer: Alice Saved", page);
	}

	[Fact]
	public void TheServerLoginSavedInCookiesServesTheNextPage()
	{
		File.WriteAllText(Path.Combine(folder, "login"), "clerk:secret");
		Browser browser = open("saved", "", UPDATE_REPLY, UPDATE_REPLY);
		answerLogin("clerk", "secret", true);
		browser.act("click send");
		// The second page opens at the same URL, and its dialog, if one opens, is cancelled, so
		// the saved reply can only come through the login kept from the first page; 11.xml serves
		// it.
		browser.open(url, String.Format(PAGE, "saved", ""));
		answerLogin("", "", false);
		String page = browser.act("click send");
		Assert.Contains("customer: Alice Saved", page);
		String[] msgs = posted("saved");
		Assert.Contains("magicevent=\"31\"", msgs[msgs.Length - 1]);
	}

	[Fact]
	public void CancellingTheLoginDialogSendsNoRetry()
	{
		File.WriteAllText(Path.Combine(folder, "login"), "clerk:secret");
		Browser browser = open("cancel", "", UPDATE_REPLY);
		answerLogin("", "", false);
		String page = browser.act("click send");

		// Only the refused attempt is posted, so cancelling sends nothing more.
		Assert.Equal(new String[] { "401" }, posted("cancel"));
		Assert.DoesNotContain("Alice Saved", page);
	}

	[Fact]
	public void WithTheFlowMonitorOnTheNextMessageCarriesTheFlowRecords()
	{
		Browser browser = open("monitor", "<flwmtr_config enabled=\"1\"/>", UPDATE_REPLY);
		browser.act("click send");

		String[] msgs = posted("monitor");
		// With the flow monitor turned on in the data, some message must carry a flwmtr_msg block
		// together with the expected act record.
		Assert.Contains(msgs, msg => msg.Contains("<flwmtr_msg>") && msg.Contains("<act type=\"R\" info=\"1003\" val=\"0\"/>"));
	}
}
