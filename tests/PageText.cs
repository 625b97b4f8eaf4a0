using System;

// What the browser stand-in's description of a page shows for a name: the value of the control, or
// the text of a line of its own such as "status".
internal static class PageText
{
	internal static String valueOf(String page, String name)
	{
		foreach (String line in page.Split('\n'))
			if (line.StartsWith(name + ": "))
				return line.Substring(name.Length + 2);
			else if (line.Length > 2 && line.Substring(2).StartsWith(name + ": "))
				return line.Substring(name.Length + 4);
		return null;
	}

	// the name of the focused control (the line marked "*")
	internal static String focused(String page)
	{
		foreach (String line in page.Split('\n'))
			if (line.StartsWith("* "))
				return line.Substring(2, line.IndexOf(':') - 2);
		return null;
	}
}
