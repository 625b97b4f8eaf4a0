using System;
using System.IO;
using Xunit;

// The sample site's page (stubs/appserver/sample/page.xhtml) without its log, with the changes given
// as pairs of (text, replacement).
internal static class SamplePage
{
	internal static String read(params String[] changes)
	{
		String dir = Path.GetDirectoryName(new Uri(typeof(SamplePage).Assembly.CodeBase).LocalPath);
		String text = File.ReadAllText(Path.Combine(dir, "../../../../stubs/appserver/sample/page.xhtml"));
		text = text.Replace("var MG_LOG_LEVEL = \"QC\";", "var MG_LOG_LEVEL = \"\";");
		for (int i = 0; i < changes.Length; i += 2)
		{
			Assert.Contains(changes[i], text);
			text = text.Replace(changes[i], changes[i + 1]);
		}
		return text;
	}
}
