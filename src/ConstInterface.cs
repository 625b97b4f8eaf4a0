/*
 * Holds, in one internal class with no behavior, the codes the browser client writes into and
 * reads from its XML exchange with the server, along with the names it uses for HTML controls, DOM
 * events, key codes, cursors and debugger labels. Single characters and integers are compile-time
 * consts, so their values are copied into each caller when that caller is built. Most strings are
 * static readonly fields, which are read at run time and assigned in textual order when the class
 * is first touched. A few strings are built from other fields, and COMMANDS_STRINGS mirrors the
 * CS_CMD codes by array position. Letter codes are unique only within their own group, so the same
 * char can mean different things in different fields.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Threading;

using mshtml;
using Microsoft.Win32;



namespace browserClient
{
	#region ConstInterface Section

	// interface to hold all constants needed for browserClient
	internal class ConstInterface
	{
		// chars
		public const char STR_2_HTML = '\x1';
		/// <summary>
		/// These control characters run 1 through 4, together with STR_2_HTML above. None of them
		/// is a printable character, so each stands apart from ordinary letters and digits in a
		/// string.
		/// </summary>
		public const char SEQ_2_HTML = '\x2';
		public const char HTML_2_STR = '\x3';
		public const char HTML_2_SEQ = '\x4';
		/// <summary>
		/// 'N' and 'L' belong with the CTRL_TYPE letters further down. All thirteen control-type
		/// letters are distinct, so a single char identifies the control kind.
		/// </summary>
		public const char CTRL_TYPE_NONE = 'N';
		public const char CTRL_TYPE_STATIC = 'L';
		/// <summary>
		/// The integer key codes in this class are browser keyCode numbers, not characters, and are
		/// compared against the keyCode of a keyboard event.
		/// </summary>
		public const int KEY_CTRL = 17;
		public const int KEY_SHIFT = 16;
		public const int KEY_NUM_LOCK = 144;
		public const int KEY_SCROLL_LOCK = 145;
		public const int KEY_PAUSE_LOCK = 19;
		public const int KEY_5_NUM_PAD_NO_LOCK = 12;
		public const int KEY_255_RADEON_BUG = 255;		// On Radeon cards the keyCode of NUMLOCK maped into 255
		/// <summary>
		/// OPENWIN_TIMER and OPENWIN_TIMER_STR carry the same number, once as an int and once as
		/// text. Changing one without the other makes an int comparison and a string comparison
		/// disagree.
		/// </summary>
		public const int OPENWIN_TIMER = 9876;
		public const string OPENWIN_TIMER_STR = "9876";
		/// <summary>
		/// 2 is the right-button value of the DOM event.button property.
		/// </summary>
		public const int RIGHT_BUTTON_PRESSED = 2;

		//  MG events
		public const int MG_OPER_VERIFY = 2;
		/// <summary>
		/// These are operation codes despite the events heading. They are ints rather than chars,
		/// and their values have gaps (2, 5 to 9, 14, 97 to 99), so they cannot serve as a dense
		/// array index.
		/// </summary>
		public const int MG_OPER_BLOCK = 5;
		public const int MG_OPER_LOOP = 97;
		public const int MG_OPER_ELSE = 98;
		public const int MG_OPER_ENDBLOCK = 6;
		public const int MG_OPER_CALL = 7;
		public const int MG_OPER_EVALUATE = 8;
		public const int MG_OPER_UPDATE = 9;
		public const int MG_OPER_RAISE_EVENT = 14;
		public const int MG_OPER_SERVER = 99;

		/// <summary>
		/// Int32.MinValue and Int32.MaxValue lie below and above every other int. As record
		/// positions they mark the first and last record without colliding with any position from
		/// zero upward.
		/// </summary>
		public const int MG_DATAVIEW_FIRST_RECORD = Int32.MinValue;
		public const int MG_DATAVIEW_LAST_RECORD = Int32.MaxValue;

		/// <summary>
		/// OP_NONE is a space, and so are TASK_MODE_NONE, MODIFIER_NONE and TASK_LEVEL_NONE, so a
		/// blank char means none in each of these groups.
		/// </summary>
		public const char OP_UPDATE = 'u';
		public const char OP_INSERT = 'i';
		public const char OP_DELETE = 'd';
		public const char OP_NONE = ' ';

		/// <summary>
		/// Query mode is 'E', not 'Q'. 'C' here also appears as TRANS_COMMIT and
		/// TASK_LEVEL_CONTROL, so a value only has meaning together with the field it came from.
		/// </summary>
		public const char TASK_MODE_QUERY = 'E';
		public const char TASK_MODE_MODIFY = 'M';
		public const char TASK_MODE_CREATE = 'C';
		public const char TASK_MODE_DELETE = 'D';
		public const char TASK_MODE_NONE = ' ';
		/// <summary>
		/// TRANS_BEGIN and TRANS_COMMIT are separate from the TRANS_NONE group further down. 'T' in
		/// that group is the task-prefix option and has nothing to do with these two.
		/// </summary>
		public const char TRANS_BEGIN = 'B';							// Begin transaction
		public const char TRANS_COMMIT = 'C';						// Commit transaction
		
		// HTML Control Types

		public const char CTRL_TYPE_BUTTON = 'B';
		public const char CTRL_TYPE_CHECKBOX = 'C';
		public const char CTRL_TYPE_RADIO = 'R';
		public const char CTRL_TYPE_SELECT = 'S';
		public const char CTRL_TYPE_TEXT = 'T';
		public const char CTRL_TYPE_TABLE = 'A';
		public const char CTRL_TYPE_IMAGE = 'I';
		public const char CTRL_TYPE_HYPERTEXT = 'H';
		public const char CTRL_TYPE_SUBFORM = 'F';
		public const char CTRL_TYPE_IFRAME = 'M';
		public const char CTRL_TYPE_OPAQUE = 'O';

		// Data type IDs
		public const char DATA_TYPE_ALPHA = 'A';
		public const char DATA_TYPE_NUMERIC = 'N';
		public const char DATA_TYPE_DATE = 'D';
		public const char DATA_TYPE_TIME = 'T';
		public const char DATA_TYPE_LOGICAL = 'B';
		public const char DATA_TYPE_MEMO = 'M';
		public const char DATA_TYPE_BLOB = 'O';
		public const char DATA_TYPE_BLOB_VECTOR = 'V';
		public const char DATA_TYPE_UNICODE = 'U';
		/// <summary>
		/// This is the digit zero, not the letter O used by DATA_TYPE_BLOB and CTRL_TYPE_OPAQUE.
		/// The two look alike in most fonts but compare unequal.
		/// </summary>
		public const char DATA_TYPE_SKIP = '0';

		// Event type IDs
		public const char EVENT_TYPE_SYSTEM = 'S';
		public const char EVENT_TYPE_INTERNAL = 'I';
		public const char EVENT_TYPE_TIMER = 'T';
		public const char EVENT_TYPE_EXPRESSION = 'E';
		public const char EVENT_TYPE_USER = 'U';
		public const char EVENT_TYPE_PUBLIC = 'P';
		public const char EVENT_TYPE_NONE = 'N';
		public const char EVENT_TYPE_NOTINITED = 'X';
		public const char EVENT_TYPE_USER_FUNC = 'F';

		// Command type IDs
		public const char CMD_TYPE_EVENT = 'E';
		public const char CMD_TYPE_TRANSACTION = 'T';
		public const char CMD_TYPE_UNLOAD = 'U';
		public const char CMD_TYPE_RECOMPUTE = 'R';
		public const char CMD_TYPE_EXECOPER = 'X';
		public const char CMD_TYPE_EVALUATE = 'L';
		public const char CMD_TYPE_VERIFY = 'V';
		public const char CMD_TYPE_ABORT = 'A';
		public const char CMD_TYPE_RESULT = 'S';
		public const char CMD_TYPE_OPENURL = 'P';
		public const char CMD_TYPE_OPEN_WINDOW = 'O';

		/// <summary>
		/// Each modifier is one char, so a single field of this kind names at most one modifier.
		/// </summary>
		public const char MODIFIER_ALT = 'A';
		public const char MODIFIER_CTRL = 'C';
		public const char MODIFIER_SHIFT = 'S';
		public const char MODIFIER_NONE = ' ';
		/// <summary>
		/// Task levels run from task 'T' to record 'R' to control 'C', with a space for none.
		/// </summary>
		public const char TASK_LEVEL_NONE = ' ';
		public const char TASK_LEVEL_TASK = 'T';
		public const char TASK_LEVEL_RECORD = 'R';
		public const char TASK_LEVEL_CONTROL = 'C';

		/// <summary>
		/// Refresh scopes run from the whole form, to the table, to the current record, down to 'N'
		/// for none.
		/// </summary>
		public const char TASK_REFRESH_FORM = 'F';
		public const char TASK_REFRESH_TABLE = 'T';
		public const char TASK_REFRESH_CURR_REC = 'C';
		public const char TASK_REFRESH_NONE = 'N';

		/// <summary>
		/// In this group 'O' means no transaction, while other groups use 'N' or a space for none.
		/// </summary>
		public const char TRANS_NONE = 'O';								// no transaction 
		public const char TRANS_RECORD_PREFIX = 'P';					// begin transaction at record prefix
		public const char TRANS_TASK_PREFIX = 'T';						// begin transaction at task prefix
		public const char TRANS_IGNORE = 'I';							// ignore transaction at task suffix

		/// <summary>
		/// Unit and direction share letters: 'P' is page as a unit and previous as a direction, so
		/// the two must stay in separate values.
		/// </summary>
		public const char MOVE_UNIT_TABLE = 'T';
		public const char MOVE_UNIT_PAGE = 'P';
		public const char MOVE_UNIT_ROW = 'R';
		public const char MOVE_DIRECTION_BEGIN = 'B';
		public const char MOVE_DIRECTION_PREV = 'P';
		public const char MOVE_DIRECTION_NEXT = 'N';
		public const char MOVE_DIRECTION_END = 'E';

		/// <summary>
		/// Open-window progress goes none, in process, over. UNLOAD_STATE below also uses 'N' and
		/// 'I' for none and in process.
		/// </summary>
		public const char OPENWIN_STATE_NONE = 'N';
		public const char OPENWIN_STATE_INPROCESS = 'I';
		public const char OPENWIN_STATE_OVER = 'O';

		/// <summary>
		/// ARG_TYPE_SKIP is the letter 'X', unlike DATA_TYPE_SKIP, which is the digit '0'.
		/// </summary>
		public const char ARG_TYPE_FIELD = 'F';
		public const char ARG_TYPE_EXP = 'E';
		public const char ARG_TYPE_VALUE = 'V';
		public const char ARG_TYPE_SKIP = 'X';
		public const int CLIENT_VER = 120;
		public const int CLIENT_SUB_VER = 15;
		public const char NULL_ARITH_NULLIFY = 'N';
		public const char NULL_ARITH_USE_DEF = 'U';

		/// <summary>
		/// Sides are numbered 1 to 4 in the order top, bottom, left, right. This differs from the
		/// CSS shorthand order of top, right, bottom, left.
		/// </summary>
		public const int STYLE_PROP_TOP = 1;
		public const int STYLE_PROP_BOTTOM = 2;
		public const int STYLE_PROP_LEFT = 3;
		public const int STYLE_PROP_RIGHT = 4;
		/// <summary>
		/// The mouse-down state is 'W', not 'D', because 'D' is the default state here.
		/// </summary>
		public const char STYLE_CSS_DEFAULT = 'D';
		public const char STYLE_CSS_MOUSE_OVER = 'O';
		public const char STYLE_CSS_MOUSE_DOWN = 'W';

		/// <summary>
		/// Navigation keyCodes 33 to 40 are contiguous: page up 33, page down 34, end 35, home 36,
		/// then the arrows left 37, up 38, right 39 and down 40.
		/// </summary>
		public const int KEY_DOWN = 40;
		public const int KEY_RIGHT = 39;
		public const int KEY_UP = 38;
		public const int KEY_LEFT = 37;
		public const int KEY_HOME = 36;
		public const int KEY_END = 35;
		public const int KEY_PG_DOWN = 34;
		public const int KEY_PG_UP = 33;
		public const int KEY_BACKSPACE = 32;
		/// <summary>
		/// F1 to F12 (112 to 123), digits 0 to 9 (48 to 57) and letters A to Z (65 to 90) each
		/// bound a contiguous block, so a test takes two comparisons. For example, 115 lies within
		/// 112 to 123 and is F4.
		/// </summary>
		public const int KEY_F12 = 123;
		public const int KEY_F1 = 112;
		public const int KEY_9 = 57;
		public const int KEY_0 = 48;
		public const int KEY_Z = 90;
		public const int KEY_A = 65;
		public const int KEY_DELETE = 46;
		public const int KEY_INSERT = 45;
		/// <summary>
		/// KEY_BACK 8, tab 9, return 13, caps lock 20 and escape 27 are the standard keyCodes for
		/// those keys.
		/// </summary>
		public const int KEY_BACK = 8;
		public const int KEY_TAB = 9;
		public const int KEY_RETURN = 13;
		public const int KEY_ESC = 27;
		public const int KEY_CAPS_LOCK = 20;
		/// <summary>
		/// Two period codes exist: 190 is the period on the main keyboard and 110 the decimal point
		/// on the numeric pad, so a decimal-separator check has to accept both. 188 is the comma
		/// key.
		/// </summary>
		public const int KEY_POINT1 = 190;
		public const int KEY_POINT2 = 110;
		public const int KEY_COMMA = 188;

		/// <summary>
		/// Unload progress goes none, pending, in process, with pending sitting between the other
		/// two.
		/// </summary>
		public const char UNLOAD_STATE_NONE = 'N';
		public const char UNLOAD_STATE_PENDING = 'P';
		public const char UNLOAD_STATE_INPROCESS = 'I';
		public const int TOP_LEVEL_CONTAINER = 0;
		public const int BLOB_HEADER_LEN = 10;

		public const int BLOB_PREFIX_ELEMENTS_COUNT = 5;

		// Customization API commands
		public const int CS_CMD_SELECT_ROW = 0;
		public const int CS_CMD_FOCUS = 1;
		public const int CS_CMD_SELECT = 2;
		public const int CS_CMD_UN_SELECT = 3;
		public const int CS_CMD_SET_CURR_WND = 4;
		public const int CS_CMD_GET_CTRL_IDS = 5;
		public const int CS_CMD_CHANGE_CRTL_COLOR = 6;
		public const int CS_CMD_SET_CTRL_VISIBILITY = 7;
		public const int CS_CMD_SET_TABLE_VISIBILITY = 8;
		public const int CS_CMD_SET_RADIO_VISIBILITY = 9;
		public const int CS_CMD_SET_CTRL_DISABLE = 10;
		public const int CS_CMD_SET_BOOL_ATTR = 11;
		public const int CS_CMD_SET_POS_ATTR = 12;
		public const int CS_CMD_SET_CTRL_TOOLTIP = 13;
		public const int CS_CMD_SET_IFRAME_TOOLTIP = 14;
		public const int CS_CMD_SET_CTRL_STR_ATTR = 15;
		public const int CS_CMD_SET_SELECTION_ROWS = 16;
		public const int CS_CMD_SET_MAX_LENGTH = 17;
		public const int CS_CMD_SET_SELECT_DIR = 18;
		public const int CS_CMD_SET_HYPER_ATTR = 19;
		public const int CS_CMD_SET_DOCUMENT_TITLE = 20;
		public const int CS_CMD_WIN_LOCATION_FUNCS = 21;
		public const int CS_CMD_SET_DOC_WALLPAPER = 22;
		public const int CS_CMD_SET_BODY_DEFUALT_CLASS = 23;
		public const int CS_CMD_CHANGE_FORM_COLOR = 24;
		public const int CS_CMD_SET_DEFUALT_STYLE = 25;
		public const int CS_CMD_SET_CTRL_CLASS = 26;
		public const int CS_CMD_SET_OPTIONS_TO_SELECT = 27;		// N/A
		public const int CS_CMD_SET_CTRL_VALUE = 28;
		public const int CS_CMD_SET_CTRL_INNER_HTML = 29;
		public const int CS_CMD_DISPLY_ROW = 30;
		public const int CS_CMD_SET_RADIO_CHECKED = 31;
		public const int CS_CMD_SET_DEBUG_MODE = 32;
		public const int CS_CMD_SET_RADIO_FOCUS = 33;
		public const int CS_CMD_WRITE_TO_STATUS = 34;
		public const int CS_CMD_SET_IMG = 35;
		public const int CS_CMD_SET_CURSOR = 36;					// N/A
		public const int CS_CMD_EXEC_GENERAL_JS_CMD = 37;			// N/A
		public const int CS_CMD_WRITE_TO_MESSAGEBOX = 38;			// N/A
		public const int CS_CMD_WRITE_TO_CTRL = 39;					// N/A
		public const int CS_CMD_MAGIC_TABLE_IDS = 40;				// N/A
		public const int CS_CMD_DISPLY_HELP_URL = 41;				// N/A
		public const int CS_CMD_DISPLY_CONFIRM_BOX = 42;			// N/A
		/// <summary>
		/// CS_CMD_GET_XML is 43, and COMMANDS_STRINGS[43] is "CS_CMD_GET_XML".
		/// </summary>
		public const int CS_CMD_GET_XML = 43;
		public const int CS_CMD_IS_RADIO_CHECKED = 44;
		public const int CS_CMD_SET_MINMAX_WIN = 45;
		public const int CS_CMD_GET_WIN_PROP = 46;
		public const int CS_CMD_GET_CTRL_PROP = 47;
		public const int CS_CMD_SET_CURSOR_IN_FIELD = 48;
		public const int CS_CMD_SET_CURSOR_IN_RADIO_FIELD = 49;
		public const int CS_CMD_GET_CTRL_VALUE = 50;
		public const int CS_CMD_GET_RADIO_FOCUSED_IDX = 51;
		public const int CS_CMD_GET_CTRL_CSS_CLASS = 52;
		public const int CS_CMD_GET_CTRL_CSS_STYLE = 53;
		public const int CS_CMD_GET_FORM_SIZE = 54;
		public const int CS_CMD_IS_PARKABLE = 55;
		public const int CS_CMD_OPEN_WIN = 56;
		public const int CS_CMD_IS_LOAD_COMPLETE = 57;
		public const int CS_CMD_INIT_NEW_WINDOW = 58;
		public const int CS_CMD_IS_ISLAND_LOAD_COMPLET = 59;
		public const int CS_CMD_ALL_ISLANDS_LOAD_COMPLET = 60;
		public const int CS_CMD_SET_NUMBER_TO_CTRL = 61;


		/// <summary>
		/// From 62 on the codes continue the same sequence. The blank lines above are not a gap in
		/// the numbers.
		/// </summary>
		public const int CS_CMD_OPEN_NEW_BROWSER_WINDOW = 62;		// N/A
		public const int CS_CMD_GET_PATH_TO_FRAME = 63;				// N/A
		public const int CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL = 64;	// N/A
		public const int CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL_CTRL = 65;//N/A
		public const int CS_CMD_FRAME_EXISTS = 66;					// N/A
		public const int CS_CMD_OBTAIN_FOCUS = 67;
		public const int CS_CMD_GET_WIN_DATA_XML = 68;
		public const int CS_CMD_ADD_PROCESSING_TO_NON_MAGIC_CTRLS = 69;
		public const int CS_CMD_PUSH_CONTROL_TO_CLICK = 70;
		public const int CS_CMD_SET_CURSOR_NOW = 71;
		public const int CS_CMD_RUN_MAGIC_TIMER = 72;
		public const int CS_CMD_ABORT_URL = 73;						// N/A
		public const int CS_CMD_ABORT_HTML = 74;						// N/A
		public const int CS_CMD_ABORT_CLOSE = 75;					// N/A
		public const int CS_CMD_GET_FRAME_NAME = 76;					// N/A
		public const int CS_CMD_GET_BODY_DIRECTION = 77;				// N/A
		public const int CS_CMD_MARKTEXT = 78;						// N/A    
	    public const int CS_CMD_MARKEDTEXT_SET =	79;
   	    public const int CS_CMD_MARKEDTEXT_GET =	80;
     	public const int CS_CMD_CARETPOS = 81;						// N/A
		public const int CS_CMD_CHANGE_KEY_PRESSED = 82;
		public const int CS_CMD_REPLACE_WIN_URL = 83;				// N/A
		public const int CS_CMD_GET_COOKIES = 84;
		public const int CS_CMD_CLIPBOARD = 85;						// N/A
		public const int CS_CMD_PROXY_SCREEN = 86;
		public const int CS_CMD_SET_COOKIES = 87;
		/// <summary>
		/// At 88 this is the last code and the last entry of COMMANDS_STRINGS, so that array holds
		/// 89 names.
		/// </summary>
		public const int CS_CMD_SERVER_SECURITY_SCREEN = 88;

		// Screen commands as the GUIManager queues them, on the CS_CMD numbering
		public const int C_CMD_SELECT_ROW = CS_CMD_SELECT_ROW;
		public const int C_CMD_SET_FOCUS = CS_CMD_FOCUS;
		public const int C_CMD_SELECT = CS_CMD_SELECT;
		public const int C_CMD_UNSELECT = CS_CMD_UN_SELECT;
		public const int C_CMD_SET_CURR_WIN_NUM = CS_CMD_SET_CURR_WND;
		public const int C_CMD_GET_ELEM_NAME = CS_CMD_GET_CTRL_IDS;
		public const int C_CMD_BMI_BORDER = CS_CMD_SET_TABLE_VISIBILITY;
		public const int C_CMD_SET_ATTR = CS_CMD_SET_BOOL_ATTR;
		public const int C_CMD_SET_COMBO_OPTIONS = CS_CMD_SET_OPTIONS_TO_SELECT;
		public const int C_CMD_SET_DISP_ROW = CS_CMD_DISPLY_ROW;
		public const int C_CMD_SET_RADIO = CS_CMD_SET_RADIO_CHECKED;
		public const int C_CMD_SET_FOCUS_RB = CS_CMD_SET_RADIO_FOCUS;
		public const int C_CMD_STATUS = CS_CMD_WRITE_TO_STATUS;
		public const int C_CMD_SET_IMG = CS_CMD_SET_IMG;
		public const int C_CMD_MOUSE_SET = CS_CMD_SET_CURSOR;
		public const int C_CMD_EXEC = CS_CMD_EXEC_GENERAL_JS_CMD;
		public const int C_CMD_MSG_BOX = CS_CMD_WRITE_TO_MESSAGEBOX;
		public const int C_CMD_SET_COMBO = CS_CMD_WRITE_TO_CTRL;
		public const int C_CMD_SET_OPTIONS = CS_CMD_SET_NUMBER_TO_CTRL;
		public const int C_CMD_GET_ID = CS_CMD_MAGIC_TABLE_IDS;
		public const int C_CMD_OPEN_NEW_WIN = CS_CMD_DISPLY_HELP_URL;
		public const int C_CMD_CONFIRM = CS_CMD_DISPLY_CONFIRM_BOX;
		public const int C_CMD_GET_XML = CS_CMD_GET_XML;
		public const int C_CMD_IS_RADIO = CS_CMD_IS_RADIO_CHECKED;
		public const int C_CMD_MAIN_SET_MDI_SIZE = CS_CMD_SET_MINMAX_WIN;
		public const int C_CMD_GET_WIN_DIMENSION = CS_CMD_GET_WIN_PROP;
		public const int C_CMD_WIN_CTRL_GET_FOCUSED = CS_CMD_GET_CTRL_PROP;
		public const int C_CMD_MOVE_IFIELD = CS_CMD_SET_CURSOR_IN_FIELD;
		public const int C_CMD_MOVE_GROUP = CS_CMD_SET_CURSOR_IN_RADIO_FIELD;
		public const int C_CMD_GET_CTRL_VAL = CS_CMD_GET_CTRL_VALUE;
		public const int C_CMD_GET_RADIO_FOCUSED = CS_CMD_GET_RADIO_FOCUSED_IDX;
		public const int C_CMD_GET_CLASS = CS_CMD_GET_CTRL_CSS_CLASS;
		public const int C_CMD_GET_STYLE = CS_CMD_GET_CTRL_CSS_STYLE;
		public const int C_CMD_IS_PARKABLE = CS_CMD_IS_PARKABLE;
		public const int C_CMD_OPEN_WIN = CS_CMD_OPEN_WIN;
		public const int C_CMD_REPLY_OPEN_WIN = CS_CMD_IS_LOAD_COMPLETE;
		public const int C_CMD_GET_DATA_FOR_MODAL_WIN = CS_CMD_INIT_NEW_WINDOW;
		public const int C_CMD_GET_TAG_IDS = CS_CMD_IS_ISLAND_LOAD_COMPLET;
		public const int C_CMD_WAIT_READY = CS_CMD_ALL_ISLANDS_LOAD_COMPLET;
		public const int C_CMD_OPEN_NEW_WIN_HTML = CS_CMD_OPEN_NEW_BROWSER_WINDOW;
		public const int C_CMD_PATH_TO_FRAME = CS_CMD_GET_PATH_TO_FRAME;
		public const int C_CMD_OPEN_NEW_WIN_URL = CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL;
		public const int C_CMD_OPEN_NEW_WIN_URL_CTRL = CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL_CTRL;
		public const int C_CMD_FRAME_EXISTS = CS_CMD_FRAME_EXISTS;
		public const int C_CMD_OBTAIN_FOCUS = CS_CMD_OBTAIN_FOCUS;
		public const int C_CMD_GET_WIN_DATA_XML = CS_CMD_GET_WIN_DATA_XML;
		public const int C_CMD_SAVE_CTRL = CS_CMD_PUSH_CONTROL_TO_CLICK;
		public const int C_CMD_SET_GLB = CS_CMD_SET_CURSOR_NOW;
		public const int C_CMD_START_TIMER = CS_CMD_RUN_MAGIC_TIMER;
		public const int C_CMD_DO_ABORT = CS_CMD_ABORT_URL;
		public const int C_CMD_DO_ABORT_WND = CS_CMD_ABORT_HTML;
		public const int C_CMD_DO_ABORT_WND_NOT_CLOSE = CS_CMD_ABORT_CLOSE;
		public const int C_CMD_GET_FRAME_NAME = CS_CMD_GET_FRAME_NAME;
		public const int C_CMD_GET_BODY_DIR = CS_CMD_GET_BODY_DIRECTION;
		public const int C_CMD_MARK_TEXT = CS_CMD_MARKTEXT;
		public const int C_CMD_MARKED_TEXT_SET = CS_CMD_MARKEDTEXT_SET;
		public const int C_CMD_MARKED_TEXT_GET = CS_CMD_MARKEDTEXT_GET;
		public const int C_CMD_GET_CARET_POS = CS_CMD_CARETPOS;
		public const int C_CMD_CHANGE_KEY_PRESSED = CS_CMD_CHANGE_KEY_PRESSED;
		public const int C_CMD_DOWNLOAD = CS_CMD_REPLACE_WIN_URL;
		public const int C_CMD_GET_COOKIE = CS_CMD_GET_COOKIES;
		public const int C_CMD_CLIPBOARD = CS_CMD_CLIPBOARD;
		// Message id (XMLMsg) of the text shown while a new window loads
		public const int MG_MSG_LOADING = 4941;
		// The first argument of C_CMD_CLIPBOARD: 339 writes, anything else reads
		public const int C_CMD_CLIPBOARD_WRITE = 339;
		public const int C_CMD_CLIPBOARD_READ = 340;
		// Expression opcodes that GUIManager.win_ctrl_get_focused_data hands to C_CMD_WIN_CTRL_GET_FOCUSED
		public const int C_CMD_RELATIVE_COL = 244;
		public const int C_CMD_RELTIVE_LINE = 245;
		public const int C_CMD_GET_CURSOR_POS = 248;
		public const int C_CMD_GET_SLCT_SIZE = 249;

		// Window location functions
		public const int CS_WND_LOC_MOVETO = 1;
		public const int CS_WND_LOC_MOVEBY = 2;
		public const int CS_WND_LOC_RESIZETO = 3;
		public const int CS_WND_LOC_RESIZEBY = 4;
		
		//Cursor types
		public const int maxNumofstoredClicks = 10;
		/// <summary>
		/// These are CSS cursor keywords, where "hand" is the older Internet Explorer name for the
		/// pointing cursor. MG_ATTR_WAIT reuses CURSOR_TYPE_WAIT, so changing "wait" here also
		/// renames that attribute.
		/// </summary>
		public const string CURSOR_TYPE_DEFAULT = "default";
		public const string CURSOR_TYPE_WAIT = "wait";
		public const string CURSOR_TYPE_AUTO = "auto";
		public const string CURSOR_TYPE_HAND = "hand";

		// Minimal Microsoft MSHMTL.dll version supported by B.C.
		public const string MIN_MSHTML_VER = "7.0.3300.0";

		// Microsoft IE WebBrowserControl installation related constants
		public const string MSHTML_ASSEMBLY = "Microsoft.mshtml";
		/// <summary>
		/// WINDOWS_INSTALLER begins with a backslash, so it appends straight onto a directory path
		/// that has no trailing separator. MIN_WINDOWS_INSTALLER_VER is a bare major-version
		/// number.
		/// </summary>
		public const string WINDOWS_INSTALLER = "\\msiexec.exe";
		public const int MIN_WINDOWS_INSTALLER_VER = 2;
		/// <summary>
		/// MSHTML_INSTALL_URL and MSHTML_INSTALL_SILENT end with "=", so they are key prefixes for
		/// key=value settings. MSHTML_SETUP begins with "/", so it appends to a URL base that has
		/// no trailing slash.
		/// </summary>
		public const string MSHTML_INSTALL_URL = "installUrl=";
		public const string MSHTML_INSTALL_SILENT = "silent=";
		public const string MSHTML_SETUP = "/MshtmlSetUp.msi";
		/// <summary>
		/// This is a bare GUID text with hyphens and no surrounding braces.
		/// </summary>
		public const string IWEB_BROWSER_APP_GUID = "0002DF05-0000-0000-C000-000000000046";

		// communication recovery constants
		public const int MAX_RETRY_COUNT = 3;
		/// <summary>
		/// The three request-status markers are HTML comments, so a page that carries one shows
		/// nothing visible for it. They differ only in the word inside the comment delimiters.
		/// </summary>
		public const string REQ_NOT_RECIEVED = "<!--REQ_NOT_RECIEVED-->";
		public const string REQ_IN_PROCESS = "<!--REQ_IN_PROCESS-->";
		public const string REQ_COMPLETE = "<!--REQ_COMPLETE-->";
		public const string EXCEPTION = "EXCEPTION";
		public const int MIN_BC_RECOVERY_TIMEOUT = 30;

		// Program element flag
		public const string REQ_ARG_ALPHA = "-A";
		/// <summary>
		/// Argument flags are a hyphen plus a letter, and the letters do not follow DATA_TYPE.
		/// Unicode here is "-C", while DATA_TYPE_UNICODE is 'U', and "-U" here marks a null.
		/// </summary>
		public const string REQ_ARG_UNICODE = "-C";
		public const string REQ_ARG_NUMERIC = "-N";
		public const string REQ_ARG_DOUBLE = "-D";
		public const string REQ_ARG_LOGICAL = "-L";
		public const string REQ_ARG_NULL = "-U";
		/// <summary>
		/// In URL query syntax "?" begins the query and "&amp;" separates name=value pairs.
		/// REQ_APP_NAME, REQ_PRG_NAME and REQ_ARGS already end in "=", so a value follows them
		/// directly, and REQ_ARG_COMMA is a finer separator within one value.
		/// </summary>
		public const string REQ_ARG_SEPARATOR = "&";
		public const string REQ_ARG_START = "?";
		public const string REQ_ARG_COMMA = ",";
		public const string REQ_APP_NAME = "APPNAME=";
		public const string REQ_PRG_NAME = "PRGNAME=";
		public const string REQ_ARGS = "ARGUMENTS=";
		// proxy cookies
		public const string USER_PROXY_COOKIE = "mgbc_state_1";
		/// <summary>
		/// Proxy cookie names end in 1 to 3 and server cookie names in 4 to 6, so both sets can be
		/// held at the same time without one overwriting the other.
		/// </summary>
		public const string PASSWORD_PROXY_COOKIE = "mgbc_state_2";
		public const string DOMAIN_PROXY_COOKIE = "mgbc_state_3";
		// server cookies
		public const string USER_SERVER_COOKIE = "mgbc_state_4";
		public const string PASSWORD_SERVER_COOKIE = "mgbc_state_5";
		public const string DOMAIN_SERVER_COOKIE = "mgbc_state_6";
		// encryption parameters
		public const string ENCRYPT_KEY = "PLACEHOLDER_ENCRYPTION_KEY_32BYT";
		public const string ENCRYPT_IV = "PLACEHOLDER_IV16";

		// strings
		//common tags
		public static readonly string TAG_TERM = "/>";
		/// <summary>
		/// TAG_OPEN, TAG_CLOSE and TAG_TERM give "&lt;", "&gt;" and the self-closing "/&gt;".
		/// XML_ATTR_DELIM is a double quote, so an attribute value written between two of them must
		/// not contain an unescaped double quote.
		/// </summary>
		public static readonly string TAG_OPEN = "<";
		public static readonly string TAG_CLOSE = ">";
		public static readonly string XML_ATTR_DELIM = "\"";

		/// <summary>
		/// NAMES_SEPARATOR is three characters, not one, so splitting on it needs the string
		/// overload of Split rather than a char.
		/// </summary>
		public static readonly string NAMES_SEPARATOR = "#+%";
		/// <summary>
		/// These are decimal numeric character references for backslash (92), comma (44) and hyphen
		/// (45). HTML displays them as those characters without the characters appearing literally
		/// in the source text.
		/// </summary>
		public static readonly string HTML_BACKSLASH = "&#092;";
		public static readonly string HTML_COMMA = "&#044;";
		public static readonly string HTML_HYPHEN = "&#045;";

		// tags
		public static readonly string MG_TAG_XML = "xml"; 
		public static readonly string MG_TAG_CONTEXT = "context";
		public static readonly string MG_TAG_HTTPREQ = "httpreq";
		public static readonly string MG_TAG_PROTOCOL = "protocol";
		public static readonly string MG_TAG_ENV = "env";
		public static readonly string MG_TAG_COMMAND = "command";
		public static readonly string MG_TAG_COLORTABLE = "colortable";
		public static readonly string MG_TAG_HELPTABLE = "helptable";
		public static readonly string MG_TAG_COMPMAINPRG = "compmainprg";
		public static readonly string MG_TAG_TASK = "task";
		public static readonly string MG_TAG_TASKURL = "taskURL";
		public static readonly string MG_TAG_PROP = "prop";
		public static readonly string MG_TAG_EXPTABLE = "exptable";
		public static readonly string MG_TAG_EXP = "exp";
		public static readonly string MG_TAG_DVHEADER = "dvheader";
		public static readonly string MG_TAG_FLDH = "fldh";
		public static readonly string MG_TAG_DATAVIEW = "dataview";
		public static readonly string MG_TAG_REC = "rec";
		public static readonly string MG_TAG_FLD = "fld";
		public static readonly string MG_TAG_RECOMPUTE = "recompute";
		public static readonly string MG_TAG_CONTROL = "control";
		public static readonly string MG_TAG_HANDLER = "handler";
		public static readonly string MG_TAG_FORM = "form";
		public static readonly string MG_TAG_EVENTHANDLERS = "eventhandlers";
		public static readonly string MG_TAG_EVENT = "event";
		public static readonly string MG_TAG_OPER = "oper";
		public static readonly string MG_TAG_HELPITEM = "helpitem";
		public static readonly string MG_TAG_KBDMAP = "kbdmap";
		public static readonly string MG_TAG_KBDITM = "kbditm";
		public static readonly string MG_TAG_USER_EVENTS = "userevents";
		public static readonly string MG_TAG_EVENTS_QUEUE = "eventsqueue";
		public static readonly string MG_TAG_DC_VALS = "dc_vals";
		public static readonly string MG_TAG_FLWMTR_CONFIG = "flwmtr_config";
		public static readonly string MG_TAG_FLWMTR_MSG = "flwmtr_msg";
		/// <summary>
		/// The tag text is just "act", with no flwmtr prefix, unlike the two tags above it.
		/// </summary>
		public static readonly string MG_TAG_FLWMTR_ACT = "act";
		public static readonly string MG_TAG_DEL_LIST = "cacheDelList";
		public static readonly string MG_TAG_LINKS = "links";
		public static readonly string MG_TAG_LINK = "link";
		public static readonly string MG_TAG_COLUMN = "column";
		public static readonly string MG_TAG_CACHED_TABLE = "cachedTable";
		public static readonly string MG_TAG_RECORDS = "records";

		/// <summary>
		/// The string at position n is the name of the constant whose value is n. For example,
		/// COMMANDS_STRINGS[CS_CMD_SET_CURSOR] is "CS_CMD_SET_CURSOR" at index 36. A name inserted
		/// out of place shifts every later name onto the wrong code.
		/// </summary>
		public static string[] COMMANDS_STRINGS = new string[]
		{
			"CS_CMD_SELECT_ROW",
			"CS_CMD_FOCUS",
			"CS_CMD_SELECT",
			"CS_CMD_UN_SELECT",
			"CS_CMD_SET_CURR_WND",
			"CS_CMD_GET_CTRL_IDS",
			"CS_CMD_CHANGE_CRTL_COLOR",
			"CS_CMD_SET_CTRL_VISIBILITY",
			"CS_CMD_SET_TABLE_VISIBILITY",
			"CS_CMD_SET_RADIO_VISIBILITY",
			"CS_CMD_SET_CTRL_DISABLE",
			"CS_CMD_SET_BOOL_ATTR",
			"CS_CMD_SET_POS_ATTR",
			"CS_CMD_SET_CTRL_TOOLTIP",
			"CS_CMD_SET_IFRAME_TOOLTIP",
			"CS_CMD_SET_CTRL_STR_ATTR",
			"CS_CMD_SET_SELECTION_ROWS",
			"CS_CMD_SET_MAX_LENGTH",
			"CS_CMD_SET_SELECT_DIR",
			"CS_CMD_SET_HYPER_ATTR",
			"CS_CMD_SET_DOCUMENT_TITLE",
			"CS_CMD_WIN_LOCATION_FUNCS",
			"CS_CMD_SET_DOC_WALLPAPER",
			"CS_CMD_SET_BODY_DEFUALT_CLASS",
			"CS_CMD_CHANGE_FORM_COLOR",
			"CS_CMD_SET_DEFUALT_STYLE",
			"CS_CMD_SET_CTRL_CLASS",
			"CS_CMD_SET_OPTIONS_TO_SELECT",
			"CS_CMD_SET_CTRL_VALUE",
			"CS_CMD_SET_CTRL_INNER_HTML",
			"CS_CMD_DISPLY_ROW",
			"CS_CMD_SET_RADIO_CHECKED",
			"CS_CMD_SET_DEBUG_MODE",
			"CS_CMD_SET_RADIO_FOCUS",
			"CS_CMD_WRITE_TO_STATUS",
			"CS_CMD_SET_IMG",
			"CS_CMD_SET_CURSOR",
			"CS_CMD_EXEC_GENERAL_JS_CMD",
			"CS_CMD_WRITE_TO_MESSAGEBOX",
			"CS_CMD_WRITE_TO_CTRL",
			"CS_CMD_MAGIC_TABLE_IDS",
			"CS_CMD_DISPLY_HELP_URL",
			"CS_CMD_DISPLY_CONFIRM_BOX",
			"CS_CMD_GET_XML",
			"CS_CMD_IS_RADIO_CHECKED",
			"CS_CMD_SET_MINMAX_WIN",
			"CS_CMD_GET_WIN_PROP",
			"CS_CMD_GET_CTRL_PROP",
			"CS_CMD_SET_CURSOR_IN_FIELD",
			"CS_CMD_SET_CURSOR_IN_RADIO_FIELD",
			"CS_CMD_GET_CTRL_VALUE",
			"CS_CMD_GET_RADIO_FOCUSED_IDX",
			"CS_CMD_GET_CTRL_CSS_CLASS",
			"CS_CMD_GET_CTRL_CSS_STYLE",
			"CS_CMD_GET_FORM_SIZE",
			"CS_CMD_IS_PARKABLE",
			"CS_CMD_OPEN_WIN",
			"CS_CMD_IS_LOAD_COMPLETE",
			"CS_CMD_INIT_NEW_WINDOW",
			"CS_CMD_IS_ISLAND_LOAD_COMPLET",
			"CS_CMD_ALL_ISLANDS_LOAD_COMPLET",
			"CS_CMD_SET_NUMBER_TO_CTRL",
			"CS_CMD_OPEN_NEW_BROWSER_WINDOW",
			"CS_CMD_GET_PATH_TO_FRAME",
			"CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL",
			"CS_CMD_OPEN_NEW_BROWSER_WINDOW_URL_CTRL",
			"CS_CMD_FRAME_EXISTS",
			"CS_CMD_OBTAIN_FOCUS",
			"CS_CMD_GET_WIN_DATA_XML",
			"CS_CMD_ADD_PROCESSING_TO_NON_MAGIC_CTRLS",
			"CS_CMD_PUSH_CONTROL_TO_CLICK" ,
			"CS_CMD_SET_CURSOR_NOW",
			"CS_CMD_RUN_MAGIC_TIMER",
			"CS_CMD_ABORT_URL",
			"CS_CMD_ABORT_HTML",
			"CS_CMD_ABORT_CLOSE",
			"CS_CMD_GET_FRAME_NAME",
			"CS_CMD_GET_BODY_DIRECTION",
			"CS_CMD_MARKTEXT",
			"CS_CMD_MARKEDTEXT_SET",
			"CS_CMD_MARKEDTEXT_GET",
			"CS_CMD_CARETPOS",
			"CS_CMD_CHANGE_KEY_PRESSED" ,
			"CS_CMD_REPLACE_WIN_URL",
			"CS_CMD_GET_COOKIES",
			"CS_CMD_CLIPBOARD",
			"CS_CMD_PROXY_SCREEN",
			"CS_CMD_SET_COOKIES",
			"CS_CMD_SERVER_SECURITY_SCREEN"
		};

		// Attributes
		public static readonly string MG_ATTR_ID = "id";
		/// <summary>
		/// Several attribute names share their text with a tag or with another attribute, such as
		/// "fld" for both MG_ATTR_FLD and MG_TAG_FLD. The element that carries them decides what
		/// they mean.
		/// </summary>
		public static readonly string MG_ATTR_COUNTER = "counter";
		/// <summary>
		/// MG_ATTR_VALUE is "val", which is shorter than the field name, as are "modi" for
		/// MG_ATTR_MODIFIED and "tid" for MG_ATTR_IDENT. Match on the string value, not on the
		/// field name.
		/// </summary>
		public static readonly string MG_ATTR_VALUE = "val";
		public static readonly string MG_ATTR_TYPE = "type";
		public static readonly string MG_ATTR_TASKID = "taskid";
		public static readonly string MG_ATTR_HANDLER = "handler";
		public static readonly string MG_ATTR_OBJECT = "object";
		public static readonly string MG_ATTR_RECOMPUTE = "recompute";
		public static readonly string MG_ATTR_MESSAGE = "message";
		public static readonly string MG_ATTR_HTML = "html";
		public static readonly string MG_ATTR_ARGLIST = "arglist";
		public static readonly string MG_ATTR_EXP = "exp";
		public static readonly string MG_ATTR_EXTRA = "extra";
		public static readonly string MG_ATTR_FIRSTPOS = "firstpos";
		public static readonly string MG_ATTR_LASTPOS = "lastpos";
		public static readonly string MG_ATTR_VIRTUAL = "virtual";
		public static readonly string MG_ATTR_PARAM = "param";
		public static readonly string MG_ATTR_PARAMS = "params";
		public static readonly string MG_ATTR_PAR_ATTRS = "attr";
		public static readonly string MG_ATTR_VIR_AS_REAL = "vir_as_real";
		public static readonly string MG_ATTR_LNK_CREATE = "link_create";
		public static readonly string MG_ATTR_LENGTH = "length";
		public static readonly string MG_ATTR_RANGE = "range";
		public static readonly string MG_ATTR_NULLVALUE = "nullvalue";
		public static readonly string MG_ATTR_NULLDISPLAY = "nulldisplay";
		public static readonly string MG_ATTR_NULLDEFAULT = "nulldefault";
		public static readonly string MG_ATTR_NULLALLOWED = "nullallowed";
		public static readonly string MG_ATTR_DB_MODIFIABLE = "db_modifiable";
		public static readonly string MG_ATTR_DEFAULTVALUE = "defaultvalue";
		public static readonly string MG_ATTR_INIT = "init";
		public static readonly string MG_ATTR_CURRPOS = "currpos";
		public static readonly string MG_ATTR_POS = "pos";
		public static readonly string MG_ATTR_OLDPOS = "oldpos";
		public static readonly string MG_ATTR_MODE = "mode";
		public static readonly string MG_ATTR_RECOMPUTEBY = "recompute_by";
		public static readonly string MG_ATTR_DITIDX = "ditidx";
		public static readonly string MG_ATTR_NAME = "name";
		public static readonly string MG_ATTR_HANDLEDBY = "handledby";		
		public static readonly string MG_ATTR_LEVEL = "level";
		public static readonly string MG_ATTR_SECONDS = "seconds";
		public static readonly string MG_ATTR_SCOPE = "scope";
		public static readonly string MG_ATTR_RETURN = "return";
		public static readonly string MG_ATTR_PROPAGATE = "propagate";
		public static readonly string MG_ATTR_ENABLED = "enabled";
		public static readonly string MG_ATTR_FLD = "fld";
		public static readonly string MG_ATTR_FIELDID = "fieldid";
		public static readonly string MG_ATTR_MAGICEVENT = "magicevent";
		public static readonly string MG_ATTR_FOCUSLIST = "focuslist";
		public static readonly string MG_ATTR_TEXT = "text";
		public static readonly string MG_ATTR_EVENTVALUE = "eventvalue";
		public static readonly string MG_ATTR_EVENTTYPE = "eventtype";
		public static readonly string MG_ATTR_HOW = "how";
		public static readonly string MG_ATTR_UNDO = "undo";
		public static readonly string MG_ATTR_CND = "cnd";
		public static readonly string MG_ATTR_ACTIONID = "actionid";
		public static readonly string MG_ATTR_KEYCODE = "keycode";
		public static readonly string MG_ATTR_MODIFIER = "modifier";
		public static readonly string MG_ATTR_STATES = "states";
		public static readonly string MG_ATTR_CURR_REC = "curr_rec";
		public static readonly string MG_ATTR_SIZE = "size";
		public static readonly string MG_ATTR_VEC_CELLS_SIZE = "vecCellsSize";
		/// <summary>
		/// The cell content-type name differs from MG_ATTR_BLOB_CONTENT only by the "Cell" prefix,
		/// and both are case-sensitive.
		/// </summary>
		public static readonly string MG_ATTR_VEC_CELLS_CONTENT = "CellContentType";
		public static readonly string MG_ATTR_BLOB_CONTENT = "ContentType";
		public static readonly string MG_ATTR_PICTURE = "picture";
		public static readonly string MG_ATTR_REPEATABLE = "repeatable";
		public static readonly string MG_ATTR_FIELD = "field";
		public static readonly string MG_ATTR_IDX = "idx";
		public static readonly string MG_ATTR_URL = "url";
		public static readonly string MG_ATTR_DATEMODE = "datemode";
		public static readonly string MG_ATTR_THOUSANDS = "thousands";
		public static readonly string MG_ATTR_DECIMAL = "decimal";
		public static readonly string MG_ATTR_DATE = "date";
		public static readonly string MG_ATTR_TIME = "time";
		public static readonly string MG_ATTR_MODAL = "modal";
		public static readonly string MG_ATTR_TASK = "task";
		public static readonly string MG_ATTR_INTERNALEVENT = "internalevent";
		public static readonly string MG_ATTR_VARIABLE = "variable";
		public static readonly string MG_ATTR_HANDLERID = "handlerid";
		public static readonly string MG_ATTR_CENTURY = "century";
		public static readonly string MG_ATTR_DATATYPE = "datatype";
		public static readonly string MG_ATTR_INCLUDE_FIRST = "include_first";
		public static readonly string MG_ATTR_INCLUDE_LAST = "include_last";
		public static readonly string MG_ATTR_INSERT_AT = "insert_at";
		public static readonly string MG_ATTR_FRAME = "frame";
		public static readonly string MG_ATTR_FRAME_EXP = "frameexp";
		public static readonly string MG_ATTR_PICLEN = "piclen";
		public static readonly string MG_ATTR_SRCTASK = "srctask";
		public static readonly string MG_ATTR_INVALIDATE = "invalidate";
		public static readonly string MG_ATTR_RMPOS = "rmpos";
		public static readonly string MG_ATTR_DISPLAY = "display";
		public static readonly string MG_ATTR_SUBTYPE = "subtype";
		public static readonly string MG_ATTR_ADD_AFTER = "add_after";
		public static readonly string MG_ATTR_TOP_REC_ID = "top_rec_id";
		public static readonly string MG_ATTR_LOW_ID = "low_id";
		public static readonly string MG_ATTR_OWNER = "owner";
		public static readonly string MG_ATTR_UPD_IN_QUERY = "updateInQuery";
		public static readonly string MG_ATTR_CRE_IN_MODIFY = "createInModify";
		public static readonly string MG_ATTR_IDLETIME = "idletime";
		public static readonly string MG_ATTR_VER = "ver";
		public static readonly string MG_ATTR_SUBVER = "subver";
		/// <summary>
		/// This is not a literal: it takes the value of the const CURSOR_TYPE_WAIT. Because consts
		/// are fixed at compile time, its value does not depend on where it sits among the static
		/// fields.
		/// </summary>
		public static readonly string MG_ATTR_WAIT = CURSOR_TYPE_WAIT;
		public static readonly string MG_ATTR_CTL_IDX = "ctl_idx";
		public static readonly string MG_ATTR_COMPONENT = "component";
		public static readonly string MG_ATTR_MAINPRG = "mainprg";
		public static readonly string MG_ATTR_ISPRG = "isPrg";
		public static readonly string MG_ATTR_USER = "user";
		public static readonly string MG_ATTR_FORCE_EXIT = "force_exit";
		public static readonly string MG_ATTR_PUBLIC = "public_name";
		public static readonly string MG_ATTR_VAR_NAME = "var_name";
		public static readonly string MG_ATTR_TABLE_NAME = "table_name";
		public static readonly string MG_ATTR_CALLINGTASK = "callingtask";
		public static readonly string MG_ATTR_FLAGS = "flags";
		public static readonly string MG_ATTR_LNKEXP = "link_exp";
		public static readonly string MG_ATTR_MODIFIED = "modi";
		public static readonly string MG_ATTR_OPER = "oper";
		public static readonly string MG_ATTR_REFRESHON = "refreshon";
		public static readonly string MG_ATTR_TASKMODE = "taskmode";
		public static readonly string MG_ATTR_TASKLEVEL = "tasklevel";
		public static readonly string MG_ATTR_TRANS_CLEARED = "trans_cleared";
		public static readonly string MG_ATTR_TRANS_STAT = "trans_stat";
		public static readonly string MG_ATTR_ACK = "ack";
		public static readonly string MG_ATTR_COMPUTE_BY = "compute_by";
		public static readonly string MG_ATTR_CHUNK_SIZE = "chunk_size";
		public static readonly string MG_ATTR_HAS_MAIN_TBL = "has_main_tbl";
		public static readonly string MG_ATTR_SERVER_ID = "serverid";
		public static readonly string MG_ATTR_OPER_IDX = "operidx";
		public static readonly string MG_ATTR_EXP_IDX = "expidx";
		public static readonly string MG_ATTR_EXP_TYPE = "exptype";
		public static readonly string MG_ATTR_NULL = "null";
		public static readonly string MG_ATTR_NULLS = "nulls";
		public static readonly string MG_ATTR_DATA_CTRL = "data_ctrl";
		public static readonly string MG_ATTR_TEXTAREA = "text_area";
		public static readonly string MG_ATTR_DC_REFS = "dc_refs";
		public static readonly string MG_ATTR_LINKED = "linked";
		public static readonly string MG_ATTR_DISP = "disp";
		public static readonly string MG_ATTR_REMOVE = "remove";
		public static readonly string MG_ATTR_DVPOS = "dvpos";
		public static readonly string MG_ATTR_SIGNIFICANT_NUM_SIZE = "significant_num_size";
		public static readonly string MG_ATTR_POINT_TRANSLATION = "changePoint";
		/// <summary>
		/// Names such as "ClientNetworkRecoveryInterval" and
		/// "SpecialCloseBCMainWindowOnClosingTask" are mixed case, and XML attribute names must
		/// match case exactly.
		/// </summary>
		public static readonly string MG_ATTR_BROWSERCLIENT_RECOVERY_TIME = "ClientNetworkRecoveryInterval";
		public static readonly string MG_ATTR_SPECIAL_EXITCTRL = "specialExitCtrl";
		public static readonly string MG_ATTR_DEBUG_MODE = "debug";
		public static readonly string MG_ATTR_LOWHIGH = "lowhigh";
		public static readonly string MG_ATTR_ENCODING = "encoding";
		public static readonly string MG_ATTR_SYSTEM = "system";
		public static readonly string MG_ATTR_RECOVERY = "recovery";
		public static readonly string MG_ATTR_REVERSIBLE = "reversible";
		public static readonly string MG_ATTR_OLDID = "oldid";
		public static readonly string MG_ATTR_NEWID = "newid";
		public static readonly string MG_ATTR_NULL_ARITHMETIC = "nullArithmetic";
		public static readonly string MG_ATTR_MPRG_SOURCE = "mprg_source";
		public static readonly string MG_ATTR_INVOKER_ID = "invokerid";
		/// <summary>
		/// This has the same text, "level", as MG_ATTR_LEVEL, so the two fields are interchangeable
		/// as strings.
		/// </summary>
		public static readonly string MG_ATTR_TRANS_LEVEL = "level";
		public static readonly string MG_ATTR_TOP = "top";
		public static readonly string MG_ATTR_LEFT = "left";
		public static readonly string MG_ATTR_HEIGHT = "height";
		public static readonly string MG_ATTR_WIDTH = "width";
		public static readonly string MG_ATTR_LEN = "len";
		public static readonly string MG_ATTR_SCAN = "scan";
		public static readonly string MG_ATTR_ENCRYPT = "encrypt";
		public static readonly string MG_ATTR_STANDALONE = "standalone";
		public static readonly string MG_ATTR_DESC = "desc";
		public static readonly string MG_ATTR_OVERLAY = "overlayid";
		public static readonly string MG_ATTR_TASKFLW = "taskflw";
		public static readonly string MG_ATTR_DATAVIEW = "dataview";
		public static readonly string MG_ATTR_RECOMP = "recomp";
		public static readonly string MG_ATTR_FLWOP = "flwop";
		public static readonly string MG_ATTR_START = "start";
		public static readonly string MG_ATTR_END = "end";
		public static readonly string MG_ATTR_INFO = "info";
		public static readonly string MG_ATTR_SUBFORM_TASK = "subform_task";
		public static readonly string MG_ATTR_TO_BROWSER = "to_browser";		
		public static readonly string MG_ATTR_KEY = "key";
		public static readonly string MG_ATTR_NULL_FLAGS = "nullFlags";
		public static readonly string MG_ATTR_NEXTOPERIDX = "nextOperIdx";
		public static readonly string MG_ATTR_EVALNEXTOPERCND = "evalNextOperCnd";
		public static readonly string MG_ATTR_DVPOS_VALUE = "dvPosValue";
		public static readonly string MG_ATTR_DVPOS_DEC = "DvPosDec";
		public static readonly string MG_ATTR_TRANS_ID = "transId";
		public static readonly string MG_ATTR_REALREFRESH = "realRefresh";
		public static readonly string MG_ATTR_SUB_FORM_RCMP = "sub_form_recomp";
		public static readonly string MG_ATTR_LOCATE_FIRST_ID = "locateFirstRec";
		public static readonly string MG_ATTR_HAS_LOCATE = "hasLocate";
		public static readonly string MG_ATTR_VEC_CELLS_ATTR = "vec_cells_attr";
		public static readonly string MG_ATTR_TRANS_OWNER = "newTransOwner";
		public static readonly string MG_ATTR_CLOSE = "close";
		public static readonly string MG_ATTR_LOOP_COUNTER = "loop_counter";
		public static readonly string MG_ATTR_TASK_MAINLEVEL = "mainlevel";
		public static readonly string MG_ATTR_CHACHED_FLD_ID = "cachedFldId";
		public static readonly string MG_ATTR_LOCATE = "locate";
		public static readonly string MG_ATTR_LINK = "link";
		public static readonly string MG_ATTR_IS_LINK_FIELD = "isLinkFld";
		public static readonly string MG_ATTR_CACHED_TABLE = "cached_table";
		public static readonly string MG_ATTR_IDENT = "tid";
		public static readonly string MG_ATTR_DIR = "dir";
	    public static readonly string MG_ATTR_COND = "cndExp";
	    public static readonly string MG_ATTR_COND_RES = "tskCndRes";
	    public static readonly string MG_ATTR_RET_VAL = "retVal";
	    public static readonly string MG_ATTR_DBPOS = "db_pos";

		public static readonly string MG_ATTR_CLOSE_BCMAINWIN_ON_CLOSING_TSK = "SpecialCloseBCMainWindowOnClosingTask";

		//tag with open
		public static readonly string MG_TAG_OPEN = TAG_OPEN + MG_TAG_XML + " " + MG_ATTR_ID + "=\"MGDATA\">";
		/// <summary>
		/// This is a newline and three spaces before "&lt;", for writing an element on its own
		/// indented line.
		/// </summary>
		public static readonly string START_TAG = "\n   <";

		//the following is how we define this XML in order to encrypt it without breaking it
		public static readonly string XML_ISLAND_ENCRY_OPEN = "<empty><!--";
		public static readonly string XML_ISLAND_ENCRY_CLOSE = "--></empty>";
		// script/commands separator
		public static readonly string COM_DELIMITER = ";";
		// CS HTML control types
		public static readonly string CTRL_HTMLTYPE_INPUT = "INPUT";
		/// <summary>
		/// Tag and input-type names are in uppercase, the form the legacy HTML DOM tagName reports.
		/// INPUT covers several kinds, told apart by CHECKBOX, PASSWORD, RADIO, TEXT and IMAGE. A
		/// select element reports "select-one" or "select-multiple" in lowercase, so it matches
		/// these only after uppercasing.
		/// </summary>
		public static readonly string CTRL_HTMLTYPE_CHECKBOX = "CHECKBOX";
		public static readonly string CTRL_HTMLTYPE_SELECT = "SELECT";
		public static readonly string CTRL_HTMLTYPE_BUTTON = "BUTTON";
		public static readonly string CTRL_HTMLTYPE_PASSWORD = "PASSWORD";
		public static readonly string CTRL_HTMLTYPE_TEXTAREA = "TEXTAREA";
		public static readonly string CTRL_HTMLTYPE_RADIO = "RADIO";
		public static readonly string CTRL_HTMLTYPE_TEXT = "TEXT";
		public static readonly string CTRL_HTMLTYPE_SELECT_MULT = "SELECT-MULTIPLE";
		public static readonly string CTRL_HTMLTYPE_SELECT_ONE = "SELECT-ONE";
		public static readonly string CTRL_HTMLTYPE_OPTION = "OPTION";
		public static readonly string CTRL_HTMLTYPE_IMG = "IMG";
		public static readonly string CTRL_HTMLTYPE_IMAGE = "IMAGE";
		public static readonly string CTRL_HTMLTYPE_TABLE = "TABLE";
		public static readonly string CTRL_HTMLTYPE_HTML = "HTML";
		public static readonly string CTRL_HTMLTYPE_BODY = "BODY";
		public static readonly string CTRL_HTMLTYPE_TR = "TR";
		public static readonly string CTRL_HTMLTYPE_IFRAME = "IFRAME";
		/// <summary>
		/// ANCHOR is "A", the tag name of a link element.
		/// </summary>
		public static readonly string CTRL_HTMLTYPE_ANCHOR = "A";
		public static readonly string CTRL_HTMLTYPE_DIV = "DIV";


		// Context menu help
		public static readonly string EXPLORER_HELP = "EXPLORER_HELP";
		public static readonly string MAGIC_HELP = "MAGIC_HELP";

		// text select constats
		public static readonly string SELECTSTART = "selectstart";
		/// <summary>
		/// "selectstart" fires before a selection begins, and "select" fires after text in an input
		/// has been selected.
		/// </summary>
		public static readonly string SELECT = "select";

		// windown opening
        public static readonly string EMPTY_STR = string.Empty;
		/// <summary>
		/// Both strings are feature lists for window.open. WND_FEATURES hides the toolbar,
		/// directories bar and menu bar, while WND_FEATURES_FULL shows them. Both keep the status
		/// bar, allow resizing and scrolling, and hide the location bar.
		/// </summary>
		public static readonly string WND_FEATURES = "toolbar=0, directories=0, menubar=0, status=1, resizable=yes, location=0, scrollbars=yes";
		public static readonly string WND_FEATURES_FULL = "toolbar=1, directories=1, menubar=1, status=1, resizable=yes, location=0, scrollbars=yes";

		// two byte char();
		public static readonly int BYTES_IN_CHAR = (int)Math.Log(Char.MaxValue+1, 2) / 8;

		// HTML event names
		public static readonly string MOUSEMOVE = "mousemove";
		/// <summary>
		/// These are DOM event names without the "on" prefix, the form that addEventListener takes.
		/// The list also holds "timer", which is not a DOM event name.
		/// </summary>
		public static readonly string MOUSEOVER = "mouseover";
		public static readonly string MOUSEOUT = "mouseout";
		public static readonly string MOUSEDOWN = "mousedown";
		public static readonly string MOUSEUP = "mouseup";
		public static readonly string BLUR = "blur";
		public static readonly string KEYDOWN = "keydown";
		public static readonly string KEYUP = "keyup";
		public static readonly string FOCUS = "focus";
		public static readonly string LOAD = "load";
		public static readonly string UNLOAD = "unload";
		public static readonly string CLICK = "click";
		public static readonly string DBLCLICK = "dblclick";
		public static readonly string CHANGE = "change";
		public static readonly string HELP = "help";
		public static readonly string MOUSEWHEEL = "mousewheel";
		public static readonly string TIMER = "timer";
		public static readonly string RESIZE = "resize";
		public static readonly string MOVE = "move";

		// special control names
		public static readonly string MG_VCR = "MG_VCR";
		/// <summary>
		/// These are reserved control names sharing the MG_ prefix, and they are compared exactly
		/// as written.
		/// </summary>
		public static readonly string MG_EDIT = "MG_EDIT";
		public static readonly string MG_CANCEL = "MG_CANCEL";
		public static readonly string MG_EXIT = "MG_EXIT";
		public static readonly string MG_QUIT = "MG_QUIT";
		public static readonly string MG_BROWSER_WINDOW = "MG_BROWSER_WINDOW";

		// event processing results
		public static readonly string PROCESS_EVENT_OK = "K";
		/// <summary>
		/// Results are one-letter strings rather than chars, so they compare with string equality.
		/// Success is "K", not "O".
		/// </summary>
		public static readonly string PROCESS_EVENT_EXIT = "E";
		public static readonly string PROCESS_EVENT_RETRY = "R";
		public static readonly string PROCESS_EVENT_UNLOAD_DELAYED = "D";
		public static readonly string PROCESS_EVENT_BUSY_EXIT = "B";

		// Debug mode constants
		public static readonly string BRK_LEVEL_TASK_PREFIX = "TP";
		/// <summary>
		/// The first letter of each break-level code groups it: T task, R record, C control, H
		/// handler, plus UF for a user function and VC for a variable change. Each code pairs with
		/// a _FM label below, except BRK_LEVEL_REC_MAIN, which has none.
		/// </summary>
		public static readonly string BRK_LEVEL_TASK_SUFFIX = "TS";
		public static readonly string BRK_LEVEL_REC_PREFIX = "RP";
		public static readonly string BRK_LEVEL_REC_MAIN = "RM";
		public static readonly string BRK_LEVEL_REC_SUFFIX = "RS";
		public static readonly string BRK_LEVEL_CTRL_PREFIX = "CP";
		public static readonly string BRK_LEVEL_CTRL_SUFFIX = "CS";
		public static readonly string BRK_LEVEL_CTRL_VERIFICATION = "CV";
		public static readonly string BRK_LEVEL_HANDLER_INTERNAL = "HI";
		public static readonly string BRK_LEVEL_HANDLER_SYSTEM = "HS";
		public static readonly string BRK_LEVEL_HANDLER_TIMER = "HT";
		public static readonly string BRK_LEVEL_HANDLER_EXPRESSION = "HE";
		public static readonly string BRK_LEVEL_HANDLER_ERROR = "HR";
		public static readonly string BRK_LEVEL_HANDLER_USER = "HU";
		public static readonly string BRK_LEVEL_USER_FUNCTION = "UF";
		public static readonly string BRK_LEVEL_VARIABLE = "VC";


		/// <summary>
		/// All labels except the user-defined function one end in a space, so a name can be
		/// appended directly. Their order differs from the code list above, with variable change
		/// placed among the control labels.
		/// </summary>
		public static readonly string BRK_LEVEL_TASK_PREFIX_FM = "Task Prefix ";
		public static readonly string BRK_LEVEL_TASK_SUFFIX_FM = "Task Suffix ";
		public static readonly string BRK_LEVEL_REC_PREFIX_FM = "Record Prefix ";
		public static readonly string BRK_LEVEL_REC_SUFFIX_FM = "Record Suffix ";
		public static readonly string BRK_LEVEL_CTRL_PREFIX_FM = "Control Prefix ";
		public static readonly string BRK_LEVEL_VARIABLE_FM = "Variable Change ";
		public static readonly string BRK_LEVEL_CTRL_SUFFIX_FM = "Control Suffix ";
		public static readonly string BRK_LEVEL_CTRL_VERIFICATION_FM = "Control Verification ";
		public static readonly string BRK_LEVEL_HANDLER_INTERNAL_FM = "Handler Internal ";
		public static readonly string BRK_LEVEL_HANDLER_SYSTEM_FM = "Handler System ";
		public static readonly string BRK_LEVEL_HANDLER_TIMER_FM = "Handler Timer ";
		public static readonly string BRK_LEVEL_HANDLER_EXPRESSION_FM = "Handler Expression ";
		public static readonly string BRK_LEVEL_HANDLER_ERROR_FM = "Handler Error ";
		public static readonly string BRK_LEVEL_HANDLER_USER_FM = "Handler User ";
		public static readonly string BRK_LEVEL_USER_FUNCTION_FM = "User Defined Function";

		// Magic new tags 
		public static readonly string MG_TAG_USR_DEF_FUC_RET_EXP_ID = "returnexp";
		/// <summary>
		/// "returnexpattr" begins with "returnexp", so a prefix match on
		/// MG_TAG_USR_DEF_FUC_RET_EXP_ID would also hit this name. Only an exact comparison tells
		/// the two apart.
		/// </summary>
		public static readonly string MG_TAG_USR_DEF_FUC_RET_EXP_ATTR = "returnexpattr";
		public static readonly string MG_ATTR_SPEACIAL_ANSI_EXP = "SpecialAnsiExpression";

		// Handler level constants
		public static readonly string HANDLER_LEVEL_VARIABLE = "V";

		// End task condition last evaluation point action.			 
		public static readonly string END_COND_EVAL_BEFORE = "B";
		/// <summary>
		/// The end-condition evaluation point is before, after or immediate, each as a one-letter
		/// string.
		/// </summary>
		public static readonly string END_COND_EVAL_AFTER = "A";
		public static readonly string END_COND_EVAL_IMMIDIATE = "I";

		// Thread level variables prefix.		         
		public static readonly string MG_THREAD = "MG_THREAD_";
	    /// <summary>
	    /// MG_THREAD ends with an underscore, so a variable name appends straight after it.
	    /// MG_HYPER_ARGS is a whole name with no trailing separator.
	    /// </summary>
	    public static readonly string MG_HYPER_ARGS = "MG_HYPER_ARGS";
	} // ConstInterface
	#endregion
}
