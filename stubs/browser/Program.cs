// Stands in for the browser's start: `browser URL` opens the page at URL, then plays the user's
// actions read from standard input, one a line, printing what the page shows after each, and closes
// the page at the end of the input.
using System;

namespace browser
{
	public static class Program
	{
		[STAThread]
		public static int Main(String[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: browser URL, then one action a line on standard input:\n" + Browser.ACTIONS);
				return 2;
			}
			Browser browser = new Browser();
			browser.open(args[0]);
			Console.Write(browser.describe());
			String line;
			while ((line = Console.ReadLine()) != null)
				Console.Write(browser.act(line));
			// the end of the input closes the page
			if (browser.close())
				Console.Write(browser.describe());
			// the client's worker threads end with the browser
			System.Environment.Exit(0);
			return 0;
		}
	}
}
