// Stands in for the browser's interop assembly Microsoft.mshtml: the document interface IHTMLDataTransfer.
namespace mshtml
{
	public interface IHTMLDataTransfer
	{
		object getData(string format);
		bool setData(string format, ref object data);
	}
}
