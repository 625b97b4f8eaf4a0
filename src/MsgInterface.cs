/*
 * Holds only integer constants naming user-facing messages, grouped under headings such as errors,
 * dialogs, login and session warnings; the trailing comments give the wording of some. Being
 * const, each value is copied at compile time into the code that uses it, so a changed id takes
 * effect only where that code is rebuilt.
 */
namespace browserClient
{
    internal class MsgInterface
    {
        //Errors

        public const int STR_ERR_NUM = 899; //Illegal value in number field
        /// <summary>
        /// This group runs consecutively from STR_ERR_NUM at 899 to EDT_ERR_STR_1 at 906, one id
        /// per entry.
        /// </summary>
        public const int STR_ERR_DATE = 900; //Illegal value in date field
        public const int STR_ERR_TIME = 901; //Illegal value in time field
        public const int MONTHS_PTR = 902;
        public const int DAYS_PTR = 903; //Sun,Mon,Tue,Wed,Thu,Fri,Sat
        public const int STR_ERR_NEGETIVE = 904; //Illegal argument in function 
        public const int STR_RNG_TXT = 905; //Print
        public const int EDT_ERR_STR_1 = 906; //No more data (end of file)
        public const int STR_ERR_PIPE_CONNECTION = 930;

        //errors depending on GUI level

        public const int EXPTAB_TSK_MODE_RT = 1047;
        /// <summary>
        /// Ids under the GUI-level heading are not contiguous, so a new entry cannot be numbered by
        /// counting from its neighbour.
        /// </summary>
        public const int RT_STR_REC_NOTFOUND = 1064;
        public const int RT_STR_NO_RECS_IN_RNG = 1069;
        public const int RT_STR_FLD_MUST_UPDATED = 1074;
        public const int RT_STR_CRSR_CANT_PARK = 1077;
        public const int RT_STR_UPDATE_IN_QUERY = 1095;
        public const int RT_STR_NO_CREATE_ON_TREE = 1134;

        //Dialog messages
        public const int CONFIRM_STR_DELETE = 1336;
        /// <summary>
        /// The two window-title ids follow each other at 1349 and 1350.
        /// </summary>
        public const int CONFIRM_STR_CANCEL = 1337;
        public const int CONFIRM_STR_WINDOW_TITLE = 1349;
        public const int WARNING_STR_WINDOW_TITLE = 1350;

        //Break screen messages
        public const int BRKTAB_STR_ERROR = 1637;

        //LOGIN Strings
        public const int USRINP_STR_BADPASSW = 2297;
        /// <summary>
        /// The three bad-password ids are consecutive, 2297 to 2299, for the general, web server
        /// and proxy server cases.
        /// </summary>
        public const int USRINP_STR_BADPASSW_WEBSERVER = 2298;
        public const int USRINP_STR_BADPASSW_PROXYSERVER = 2299;

        //Remote desktop messages
        public const int CRF_STR_CONF_UPD = 2383;

        public const int MENU_STR_ERROR_ENABLE = 2675;

        // Break in stop mode
        public const int BRKTAB_STOP_MODE_TITLE = 4371;

        public const int BROWSER_OPT_INFO_SERVER_STR = 4940;

        //invalid picture strings
        public const int STR_ERR_PIC_J = 5088;
        /// <summary>
        /// Picture-string error ids run 5088 to 5090 in the letter order of their names.
        /// </summary>
        public const int STR_ERR_PIC_S = 5089;
        public const int STR_ERR_PIC_T = 5090;

        //Tasks
        public const int TASKRULE_STR_APPLICATION = 5238;

        public const int DATEHEB_MONTH_STR = 5781;
        public const int DATEHEB_DOW_STR = 5782;
        public const int RC_STR_F7_UNEXPECTED_ERR = 5842;
        /// <summary>
        /// From 5865 to 5880 every id is one above the one before, sixteen values with no gaps.
        /// </summary>
        public const int STR_ERR_MAX_VAR_SIZE = 5865;
        public const int STR_RC_RECENT_ACTIVITY_TOOLTIP_HDR = 5866;
        public const int STR_RC_RECENT_ACTIVITY_TIME_LBL = 5867;
        public const int STR_RC_RECENT_ACTIVITY_DATA_UNIT = 5868;
        public const int STR_RC_RECENT_ACTIVITY_TIME_UNIT = 5869;
        public const int STR_PAGE_LOADING_IN_PROGRESS = 5870;
        public const int STR_CANNOT_PARK = 5871;
        public const int STR_RESTART_SESSION = 5872;
        public const int STR_ERR_INACCESSIBLE_URL = 5873;
        public const int STR_ERR_SESSION_CLOSED = 5874;
        public const int STR_ERR_SESSION_CLOSED_INACTIVITY = 5875;
        public const int STR_MINUTES = 5876;
        public const int STR_HOURS = 5877;
        public const int STR_ERR_AUTHORIZATION_FAILURE = 5878;
        public const int STR_WARN_UNLOAD_TIMEOUT = 5879;
        public const int STR_WARN_PARALLEL_NOT_SUPPORTED = 5880;
    } //end of MsgInterface
}
