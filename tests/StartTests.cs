/*
 * Exercises ClientManager's start-up helpers on a minimal page whose script sets MG_LOG_LEVEL to a
 * value each test chooses. The start helper formats the page with that level, opens it in a fresh
 * Browser and returns the client. The tests cover log writing, a log path that cannot be opened,
 * message lookup from the page's XMLMsg block and the encrypt/decrypt round trip.
 */
using System;
using System.IO;
using browser;
using browserClient;
using Xunit;

// Job 1 (start) and the page helpers of job 15, through ClientManager on a page of the model.
public class StartTests
{
	/// <summary>
	/// A relative path, so the log lands in the test's working directory; tests delete it before
	/// and after.
	/// </summary>
	private const String LOG = "MGBC_LOG.txt";
	private const String PAGE = @"<html><head><script id=""MGscript"">var MG_LOG_LEVEL = ""{0}"";</script></head><body>
<object id=""MGBC_ASSEMBLY"" classid=""clsid:AD191333-0020-0000-0001-F5962F9A5893""></object>
<input type=""text"" name=""customer"" value="""" />
<xml id=""MGDATA""></xml>
<xml id=""XMLMsg""><empty><!--<!DOCTYPE msgs [<!ELEMENT msgs (msg*)><!ELEMENT msg (#PCDATA)><!ATTLIST msg id ID #REQUIRED>]>
<msgs><msg id=""1077"">Cursor cannot park</msg></msgs>--></empty></xml>
</body></html>";

	private static ClientManager start(String logLevel)
	{
		Browser browser = new Browser();
		// The level is substituted into the {0} slot of the script, the only placeholder in PAGE.
		browser.open("http://127.0.0.1/page.xhtml", String.Format(PAGE, logLevel));
		return browser.getClientManager();
	}

	[Fact]
	public void SetSiteWithLogLevelQcWritesTheLevelToTheLog()
	{
		File.Delete(LOG);
		ClientManager client = start("QC");
		try
		{
			// FileShare.ReadWrite is needed because the client still holds the log open for
			// writing.
			using (StreamReader log = new StreamReader(new FileStream(LOG, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				Assert.Contains("MG_LOG_LEVEL: QC", log.ReadToEnd());
		}
		finally
		{
			client.logWriter.Close();
			// The writer is closed and cleared so the file is released and can be deleted in the
			// next step.
			client.logWriter = null;
			File.Delete(LOG);
		}
	}

	[Fact]
	public void ALogFileThatCannotBeOpenedTakesNothingAndThrowsNothing()
	{
		File.Delete(LOG);
		// A directory with the log's name makes the log file impossible to open; the test expects
		// start-up and both writes to pass without an exception and no writer to be kept.
		Directory.CreateDirectory(LOG);
		try
		{
			ClientManager client = start("QC");
			client.writeErrorToLog("no log");
			client.printConsole("no log");
			Assert.Null(client.logWriter);
		}
		finally
		{
			Directory.Delete(LOG);
		}
	}

	[Fact]
	public void GetMessageStringGivesTheTextOfTheIdFromXmlMsg()
	{
		ClientManager client = start("");
		Assert.Equal("Cursor cannot park", client.getMessageString(1077));
		// 1078 has no msg entry in the page, and an unknown id gives an empty string, not null.
		Assert.Equal("", client.getMessageString(1078));
	}

	[Fact]
	public void DecryptStringGivesBackWhatEncryptStringHid()
	{
		ClientManager client = start("");
		Assert.Equal("user name 1", client.decryptString(client.encryptString("user name 1")));
	}
}
