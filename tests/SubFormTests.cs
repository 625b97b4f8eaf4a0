using System;
using browser;
using Xunit;
using static PageText;

// Job 18 (sub-forms) on the sample page: the notes task shows its form inside the orders form, takes
// part in its tabbing order and follows its record, through the browser stand-in and ClientManager.
public class SubFormTests
{
	private readonly Browser browser = new Browser();
	private String page;

	public SubFormTests()
	{
		browser.open("http://127.0.0.1/page.xhtml", SamplePage.read());
		page = browser.describe();
	}

	private void act(String line, int times)
	{
		for (int i = 0; i < times; i++)
			page = browser.act(line);
	}

	[Fact]
	public void TheLoadParksOnTheParentAndTabGoesThroughTheSubFormAndBack()
	{
		Assert.Equal("customer", focused(page));
		Assert.Equal("Orders of the sample", valueOf(page, "status"));
		act("key tab", 6);
		Assert.Equal("note", focused(page));
		act("key tab", 1);
		Assert.Equal("row_customer_0", focused(page));
		act("key shift+tab", 2);
		Assert.Equal("country", focused(page));
	}

	[Fact]
	public void TheParentsNextRecordRefreshesTheSubForm()
	{
		Assert.Equal("Order of Alice Smith", valueOf(page, "note"));
		act("key down", 1);
		Assert.Equal("BOB JONES", valueOf(page, "customer"));
		Assert.Equal("Order of Bob Jones", valueOf(page, "note"));
	}
}
