/*
 * Window states that DOMWndData.setMinMaxWin takes.
 */
namespace browserClient
{
	internal enum MG_STATE
	{
		NORMAL = 1,
		MAXIMIZED = 2,
		MINIMIZED = 3
	}
}
