/*
 * Screen command ids that a control queues for its own value and attributes, on the
 * ConstInterface.CS_CMD numbering that GUICommands.execCs dispatches on.
 */
namespace browserClient
{
	internal class GUICmdType
	{
		internal const int setField = ConstInterface.CS_CMD_SET_CTRL_VALUE;
		internal const int setHtmlField = ConstInterface.CS_CMD_SET_CTRL_INNER_HTML;
		internal const int chgCSS = ConstInterface.CS_CMD_SET_BOOL_ATTR;
	}
}
