using System;
using browser;
using mshtml;
using Xunit;

// Job 3's CSS states on the sample page: the mouse over, down and out of a control switch its class
// (customer) and its style (amount); the page element's own class and style are the default state.
public class CssStateTests
{
	private readonly Browser browser = new Browser();
	private HTMLWindow win;

	public CssStateTests()
	{
		browser.open("http://127.0.0.1/page.xhtml", SamplePage.read());
		win = (HTMLWindow)browser.getClientManager().getGUIManager().getWindowsArrayElement(0).getWinRef();
	}

	private HTMLElement mouse(String type, String name)
	{
		HTMLElement el = (HTMLElement)win.document.all.item(name, 0);
		win.fire(new HTMLEventObj(type, el));
		return el;
	}

	[Fact]
	public void OverDownAndOutSwitchTheClassAndTheStyle()
	{
		Assert.Equal("field", ((HTMLElement)win.document.all.item("customer", 0)).className);
		Assert.Equal("field-over", mouse("mouseover", "customer").className);
		Assert.Equal("field-down", mouse("mousedown", "customer").className);
		Assert.Equal("field-over", mouse("mouseup", "customer").className);
		Assert.Equal("field", mouse("mouseout", "customer").className);

		HTMLElement amount = mouse("mouseover", "amount");
		Assert.Equal("yellow", amount.style.backgroundColor);
		Assert.Equal("8em", amount.style.width);
		Assert.Equal("orange", mouse("mousedown", "amount").style.backgroundColor);
		Assert.Equal("width: 8em", mouse("mouseout", "amount").style.cssText);
	}
}
