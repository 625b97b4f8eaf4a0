/*
 * Hosts the browser client as a COM object inside a web page. SetSite receives the page's site,
 * checks for the mshtml interop assembly and installs it if needed, and init builds the shared
 * helpers: parser, GUI manager, event processor, server, events manager and tables. Browser events
 * enter through MGEventProcessing, runTimer and the public processEvent, which filter them under
 * processEventLock and either hand them to their window's MGData or drop them. One thread per
 * window runs Run, takes those events and dispatches them through the private processEvent to the
 * process* handlers, which turn them into runtime events for the events manager. Meanwhile the
 * caller of the public processEvent blocks in waitTillEOW, running queued GUI commands until the
 * engine reports end of work; the class also owns the log file, per-window focus state and the
 * mouse and click state shared between events.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using mshtml;

namespace browserClient
{
	
	/// <summary>
	/// Main class of the browser GUI client.
	/// </summary>
	/// <remarks>	
	/// It starts the application, makes the connection to the server, and handles 
	/// all service requests from the server: <br />
	/// build new windows and new Controls <br />
	/// get UI event requests from the service engine <br />
	/// allow other actions as required by the service engine interface
	/// </remarks>
	[Guid("AD191333-0020-0000-0001-F5962F9A5893"), ClassInterface(ClassInterfaceType.AutoDispatch), ComVisible(true)]
	public class ClientManager : IObjectWithSite
	{
		/// <summary>
		/// Log levels, ordered so a higher setting includes the lower ones. The write*ToLog methods
		/// compare with &gt;=, so LL_GUI (4) logs PM, QC, PERF and GUI messages but not DEV ones
		/// (5). LL_FULL is only the field's starting value; init never maps a variable setting to
		/// it.
		/// </summary>
		private const int LL_NONE = 0;
		private const int LL_PM = 1;
		private const int LL_QC = 2;
		private const int LL_PERF = 3;
		private const int LL_GUI = 4;
		private const int LL_DEV = 5;
		private const int LL_FULL = 9;
		/// <summary>
		/// writeToLog prefixes the elapsed milliseconds with these seven zeros and keeps the last
		/// seven characters, so 1234 ms becomes "0001234".
		/// </summary>
		private const String LOG_TIME_LEADING_ZEROS = "0000000";
		
		/// <summary>
		/// Action codes passed to processCancelExit by the toolbar cancel, exit and quit clicks;
		/// each maps to its own internal event code there.
		/// </summary>
		private const int FF_CANCEL = 3;
		
		private const int FF_EXIT = 4;
		
		private const int FF_QUIT = 5;
		
		/// <summary>
		/// Reference keys built in the constructor. processKeyDown compares each key press with
		/// them so that up and down arrows on 'S' and 'R' controls produce no runtime event.
		/// </summary>
		private readonly KeyboardItem KBI_DOWN;
		private readonly KeyboardItem KBI_UP;

		
        /// <summary>
        /// Values of whoIsRunning: a timer run, a run of any other event, or nobody.
        /// MGEventProcessing and runTimer set it when they let an event through and put
        /// NO_ONE_RUNNING back in their finally blocks, so an unforced timer and an unforced other
        /// event are not both admitted.
        /// </summary>
        private const String TIMER_EVENT_RUNNING = "T";
		private const String NON_TIMER_EVENT_RUNNING = "O";
		private const String NO_ONE_RUNNING = "N";

        /// <summary>
        /// Pseudo event types for external calls and stand-alone program launches. The public
        /// processEvent resolves their control from the last focused control rather than from a
        /// control number.
        /// </summary>
        protected internal const String EXTERNAL = "external";
		protected internal const String STANDALONE = "standalone";
		/// <summary>
		/// Field widths that getLocalMonths and getLocalDays use to cut the message-table strings
		/// into fixed-width names.
		/// </summary>
		protected internal const int DATE_MONTH_LEN = 10;
		protected internal const int DATE_DOW_LEN = 10;
		protected internal const int DATE_MONTH_HEB_LEN = 5;
		protected internal const int DATE_DOW_HEB_LEN = 5;
		/// <summary>
		/// States of mainWinRefreshed_Renamed_Field. MAIN_REFRESHED_RESETED has the same value as
		/// MAIN_REFRESHED_YES, so after resetInited mainWinRefreshed() reports true and setInited
		/// leaves the context unmarked.
		/// </summary>
		protected internal const int MAIN_REFRESHED_NO = 0;
		protected internal const int MAIN_REFRESHED_YES = 1;
		protected internal const int MAIN_REFRESHED_RESETED = 1;

        /// <summary>
        /// Static, so shared by every instance in the process. It holds the context ids whose main
        /// window thread has completed a first start; inited, setInited and resetInited key it by
        /// the events manager's context id.
        /// </summary>
        private static Hashtable inited_Renamed_Field = new Hashtable();
		/// <summary>
		/// The COM site given to SetSite; its references are released before a new site replaces
		/// it.
		/// </summary>
		private Object m_IUnkSite;

		
		/// <summary>
		/// The page document's container, taken from the site. init casts it to IHTMLDocument2 to
		/// reach the parent window, and startServer hands it to the server.
		/// </summary>
		private IOleContainer container;
		/// <summary>
		/// Holds at most one window: setEventWindow clears the list before adding, and
		/// getEventWindow reads element 0.
		/// </summary>
		internal System.Collections.ArrayList eventWindow = new System.Collections.ArrayList();
		private IWebBrowser2 iWebBrowser;
		private XMLparser xmlParser;
		private GUIManager guiManager;
		private Environment environment;
		internal UtilStrByteMode utilStrByteMode = new UtilStrByteMode();
		private UtilDateJpn utilDateJpn;
		private DisplayConvertor displayConvertor;
		private Server server;
		private EventsManager eventsManager;
		private EventProcessor eventProcessor;
		private ColorTable colorTable;
		// store the local month names;
		internal System.String[] localMonths = new System.String[13];
		
		// store the local day names;
		internal System.String[] localDays = new System.String[8];
		/// <summary>
		/// Counter read through getCmdFrame and advanced one step at a time through add1toCmdFrame.
		/// </summary>
		internal int cmdFrame;
		/// <summary>
		/// Commands collected through addUnframedCmd; initData copies them into each new
		/// client-created MGData through copyUnframedCmds.
		/// </summary>
		internal System.Collections.ArrayList unframedCmds = new System.Collections.ArrayList();

		/// <summary>
		/// Starts at LL_FULL, so any message logged before init passes every level check; init then
		/// replaces it from MG_LOG_LEVEL.
		/// </summary>
		internal int logLevel = LL_FULL;
        internal bool isIE = true;
        /// <summary>
        /// Random-generator state, kept here only for the get and set accessors below.
        /// setRand_initialized raises the flag, and nothing in this class lowers it again.
        /// </summary>
        internal bool rand_initialized = false;
		internal NUM_TYPE rand_mod;
		internal NUM_TYPE rand_mul;
		internal NUM_TYPE rand_seed;
		internal bool serverAccessFlag = false;
		/// <summary>
		/// Last click position, in the order clientX, clientY, offsetX, offsetY; getClickProp
		/// indexes 0 to 3 read these four values.
		/// </summary>
		internal int[] LastCoord = new int[4];
        /// <summary>
        /// Milliseconds, computed as DateTime ticks minus a fixed offset, divided by 10000 because
        /// a tick is 100 ns. processKeyDown refreshes it on every key press.
        /// </summary>
        internal long lastActionTime = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000L;
        /// <summary>
        /// On the same millisecond scale as lastActionTime and set once in init. writeToLog
        /// subtracts it to stamp each line with the time elapsed since then.
        /// </summary>
        internal long startTime;
		/// <summary>
		/// Scratch buffers reused by every buildXML call; each call overwrites what the previous
		/// one left.
		/// </summary>
		internal System.Text.StringBuilder xmlBuf = new System.Text.StringBuilder();
		internal System.Text.StringBuilder xmlBufTmp = new System.Text.StringBuilder();
		internal MGDataTable mgDataTab;
		internal ClientManager mApplet;
		/// <summary>
		/// Last focused control per window, indexed by window number. It is read by
		/// getLastFocusedControl and emptied per window by clean.
		/// </summary>
		internal ControlTable lastFocusedControls;
		internal String ctrlOldValue;
		internal Control currCtrl;
		/// <summary>
		/// Number and window of the last clicked control, saved by saveClickCoordinates. Both
		/// become 0 when the number is missing or not numeric.
		/// </summary>
		internal int CtrlHitId = 0;
        internal int CtrlHitIdWnd = 0;
        /// <summary>
        /// Names of the window threads currently inside Run; each name is added on entry and
        /// removed in Run's finally block.
        /// </summary>
        internal System.Collections.ArrayList threadNames = new System.Collections.ArrayList();
		/// <summary>
		/// Set by startServer so that server.init runs at most once per instance.
		/// </summary>
		internal bool serverStarted_Renamed_Field;
		/// <summary>
		/// Control that event handling wants focus returned to. processFocus, processClick and
		/// processKeyDown compare against it or use it after a stopped execution.
		/// </summary>
		internal Control returnToCtrl_Renamed_Field;
		/// <summary>
		/// Window numbers of the open modal chain. Run pushes 0 for the main window and pops when a
		/// modal child's thread ends; pop and peek return -1 when the stack is empty.
		/// </summary>
		internal System.Collections.Stack modalWinsStack = new System.Collections.Stack();
		/// <summary>
		/// Lock held by the public processEvent for its whole body; waitTillEOW releases it while
		/// waiting and takes it again before returning.
		/// </summary>
		internal String processEventLock = new String("".ToCharArray()); // Use for Monitor locks.

        /// <summary>
        /// Set when a mouseup already produced a click from the stored mousedown, so the browser's
        /// click event that follows is skipped.
        /// </summary>
        internal bool clickProcessed = false; // if click already processed no need to process it at mouseup
		/// <summary>
		/// Pending GUI commands stored as alternating pairs: a boxed window number followed by its
		/// GUICommands. resetInJsLoop runs them in order and then clears the list.
		/// </summary>
		internal System.Collections.ArrayList lateCmd = new System.Collections.ArrayList();
		internal bool astraRecord = false;
		internal bool isSystemEvent = false;
		/// <summary>
		/// Signalled by signalEOW and cleared by clearEOW; waitTillEOW waits on it while the engine
		/// has not reached end of work.
		/// </summary>
		internal WaitEvent waitForEOWOrCmd = new WaitEvent();
        internal bool idleTimerStarted = false;
        /// <summary>
        /// Once setScramble raises this flag, buildXML passes every message body through
        /// XMLparser.scramble.
        /// </summary>
        internal bool scrambled = false;
		/// <summary>
		/// The control a focus request targets. processFocus records it before any check, so it can
		/// also hold null or a type 'A' control.
		/// </summary>
		internal Control nextParkedCtrl;
		/// <summary>
		/// Set when a change event could not be applied because execution was stopped. The next
		/// click event is then not processed; any event other than a click clears the flag.
		/// </summary>
		internal bool changeEventFailed = false;
		/// <summary>
		/// True while a caller of the public processEvent waits for end of work; resetInJsLoop
		/// clears it after running the late commands.
		/// </summary>
		internal bool inJsLoop = false;
		/// <summary>
		/// Holds one of the MAIN_REFRESHED_* values. Run raises it when the main window thread
		/// starts in a context that already completed a first start.
		/// </summary>
		internal int mainWinRefreshed_Renamed_Field = MAIN_REFRESHED_NO;
		/// <summary>
		/// The last mousedown event. A following mouseup can turn it into a click, and a click
		/// event or resetClick clears it.
		/// </summary>
		internal JSeventDetails mouseDownJsed = null;
		internal bool moveByTab = false;
		/// <summary>
		/// Hover tracking: the control and name that last received mouse over, and those that last
		/// received mouse out. processMouseMove uses them to switch CSS states when the pointer
		/// crosses controls without separate over and out events.
		/// </summary>
		internal Control lastOverCtrl = null;
		internal String lastOverCtrlName = null;
		internal Control lastOutCtrl = null;
		internal String lastOutCtrlName = null;
		/// <summary>
		/// One of the *_RUNNING values; it is set and reset only by MGEventProcessing and runTimer.
		/// </summary>
		private String whoIsRunning = NO_ONE_RUNNING;
		/// <summary>
		/// Keyboard item of the key being handled. The private processEvent clears it at the start
		/// of each event, and processKeyDown sets it.
		/// </summary>
		internal KeyboardItem currKbdItem = null;
		internal DcValues emptyChoice;
		/// <summary>
		/// Running total changed through addTaskNotStartCount; the increment passed in may be
		/// negative.
		/// </summary>
		internal int taskNotStartCount = 0;
		/// <summary>
		/// Guard for waitTillEOW so that only one caller waits for end of work at a time; it is
		/// read and changed under lock(this).
		/// </summary>
		internal bool alreadyHandlingEvent = false;
		/// <summary>
		/// Parsed message table, loaded on the first getMessageString call and reused by every
		/// later call.
		/// </summary>
		internal XmlDocument errMsgTable = null;

		/// <summary>
		/// Null when no log file is open. Methods that open the file only to write one line close
		/// it again and set this back to null.
		/// </summary>
		public System.IO.StreamWriter logWriter;
		internal TableCacheManager tableCacheManager;
		internal Control currClickedRadio = null;
		internal bool spawnIEonNewMergeWin = false;

		/// <summary>
		/// In-memory record of errors and of thread starts and exits. It is filled even when no log
		/// file is being written.
		/// </summary>
		internal System.Collections.ArrayList errorsLog = new System.Collections.ArrayList();
		/// <summary>
		/// Returned by getPendingVarChangeEvents; nothing in this class adds to it.
		/// </summary>
		internal ArrayList variableChangeEvts = new ArrayList();

		//=======================================================================
		// basic initialization
		//=======================================================================
		public ClientManager()
		{
			{
				// Up and down arrow keys with a blank modifier, the same form processKeyDown
				// builds for a plain arrow press, so equals can match them.
				KBI_DOWN = new KeyboardItem(ConstInterface.KEY_DOWN, ' ', this);
				KBI_UP = new KeyboardItem(ConstInterface.KEY_UP, ' ', this);
				// The table cache manager is the only helper created here; all the others are
				// built in init once the page window is known.
				tableCacheManager = new TableCacheManager(this);
			}
		}

		//=======================================================================
		// log stuff
		//=======================================================================
        private void  openLogFile()
		{
			// Does nothing when a writer is already open. MGBC_LOG.txt is resolved against the
			// process's current directory; it is created when missing and appended to otherwise.
			// It is shared for reading and writing so other handles can open it too, and AutoFlush
			// sends each line out at once. Any exception is swallowed.
			if (logWriter == null)
			{
				try
				{
                    FileIOPermission permission = new FileIOPermission(PermissionState.Unrestricted);
					permission.AllLocalFiles = System.Security.Permissions.FileIOPermissionAccess.AllAccess;
					if (! System.IO.File.Exists("MGBC_LOG.txt"))
					{
						logWriter = new System.IO.StreamWriter(new FileStream("MGBC_LOG.txt", FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite));
					}
					else
					{
						logWriter = new System.IO.StreamWriter(new FileStream("MGBC_LOG.txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
					}
					logWriter.AutoFlush = true;
					writeToLog("*********************************************************************");
					writeToLog("MG_LOG_LEVEL: " + guiManager.getVarValue("MG_LOG_LEVEL"));
					writeToLog("***************************");
				}
				catch
				{
				}
			}
		}
		
		//=======================================================================
		// basic stuff
		//=======================================================================
		~ClientManager()
		{
			// Finalizer: closes the log writer if one is open and ignores any error raised while
			// closing.
			if (logWriter != null)
			{
				try
				{
					logWriter.Close();
				}
				catch
				{
				}
			}
		}
		
		
        /// <summary>
        /// Returns true or throws; it never returns false. When the interop assembly check fails,
        /// it requires msiexec.exe in the system directory with file major version 2 or higher, and
        /// throws when the version is lower or cannot be read. It then installs from the URL built
        /// by buildMshtmlInstallUrl and checks again only when msiexec exits with 0. If the
        /// assembly is still missing it throws, and SetSite catches and logs both exceptions.
        /// </summary>
        private bool CheckInstallMshtml()
        {
            bool got_mshtml = false;           

            // check if the mshtml version is valid
            got_mshtml = verifyMSHTMLVersion();
            if (!got_mshtml)
            {

                String appPath = System.Environment.SystemDirectory + @"\msiexec.exe";
                FileVersionInfo fileInfo = null;
                try
                {
                    // A missing file or a failed read leaves fileInfo null, which leads to the
                    // installer-version exception below.
                    fileInfo = FileVersionInfo.GetVersionInfo(appPath);
                }
                catch (SystemException)
                {
                    //ignore exception, if cannot find appPath
                }
                if (fileInfo != null && fileInfo.FileMajorPart >= 2)
                {
                    bool installSilent;
                    // build absolute path
                    String setupPath = buildMshtmlInstallUrl(out installSilent);
                    if (setupPath != null)
                    {
                        String arguments = "";
                        if (installSilent)
                        {
                            arguments += "/qn ";
                        }
                        // install silent or not, depending on the value "installSilent"
                        arguments = arguments + "/i \"" + setupPath.Replace("\"", "") + "\"";
                        Process mshtmlInstallProcess = System.Diagnostics.Process.Start(appPath, arguments);
                        // Blocks the calling thread, the one inside SetSite, until the installer
                        // process ends.
                        mshtmlInstallProcess.WaitForExit();
                        if (mshtmlInstallProcess.ExitCode == 0)
                        {
                            got_mshtml = verifyMSHTMLVersion();
                        }
                        mshtmlInstallProcess.Close();
                    }
                }
                else
                {
                    throw new ApplicationException("Windows Installer 2.0 or higher is required - Please update your Windows Installer version");
                }
            }
            if (!got_mshtml)
            {
                throw new ApplicationException("Microsoft.Mshtml cannot be used - This assembly does not exist or may be of a wrong version");
            }
            
            return got_mshtml;
        }

        /// <summary>
        /// Loads the interop assembly by strong name, giving the name, minimum version, neutral
        /// culture and the token below, and then compares the loaded assembly's own version with
        /// 7.0.3300.0. A load failure is written through writeErrorToLog and yields false.
        /// </summary>
        private bool verifyMSHTMLVersion()
        {
            bool got_mshtml = false;
            Assembly mshtmlAssem = null;
            try
            {
                // load the assembly mshtml.dll
                byte[] publicKey = new byte[] { 0xb0, 0x3f, 0x5f, 0x7f, 0x11, 0xd5, 0x0a, 0x3a};
                AssemblyName asm = new AssemblyName();
                asm.Name = "Microsoft.mshtml";
                asm.Version = new Version(7, 0, 3300, 0);                        
                asm.SetPublicKeyToken(publicKey);
                // An empty culture name selects the invariant culture, which asks for a
                // culture-neutral assembly.
                asm.CultureInfo = new CultureInfo("");
                mshtmlAssem = Assembly.Load(asm);
            }
            catch (System.Exception e)
            {
                writeErrorToLog(e.Message);
                got_mshtml = false;
            }

            if (mshtmlAssem != null)
            {
                //check the version of this assembly
                Version mshtmlMinVersion = new Version("7.0.3300.0");

                // verify mshtml version
                Version mshtmlVersion = mshtmlAssem.GetName().Version;

                if (mshtmlVersion >= mshtmlMinVersion)
                {
                    got_mshtml = true;
                }
            }

            return got_mshtml;
        }

        // Compose mshtml setup's path by URL
        private string buildMshtmlInstallUrl(out bool installSilent)
        {
            String urlUpper = null;
            String url = null;
            String setupPath = null;
            int autoInstallUrlStart = -1;
            int autoInstallUrlEnd = -1;
            // iWebBrowser is set by setWebBrowser; LocationURL is the address of the hosting page.
            url = iWebBrowser.LocationURL;
            urlUpper = url.ToUpper();
            int InstallUrlIdx = urlUpper.IndexOf("installUrl=".ToUpper(), 0);
            if (InstallUrlIdx != (-1))
            {
                autoInstallUrlStart = InstallUrlIdx + "installUrl=".Length;
                autoInstallUrlEnd = urlUpper.IndexOf("&", autoInstallUrlStart);
                if (autoInstallUrlEnd == (-1))
                {
                    autoInstallUrlEnd = urlUpper.Length;
                }                
                Uri uri = new Uri(url);
                if (uri != null && uri.Host.Length > 0)
                {
                    int port = uri.Port;
                    String portStr = port == (-1) ? "" : ":" + port;
                    setupPath = uri.Scheme + "://" + uri.Host + portStr;
                    setupPath = setupPath + url.Substring(autoInstallUrlStart, autoInstallUrlEnd - (autoInstallUrlStart));
                }
            }
            else
            {
                autoInstallUrlStart = 0;
                // When MGRQISPI is absent, IndexOf gives -1 and the end -2; when MGRQISPI starts
                // the URL the end is -1. In both cases no setup path is produced.
                autoInstallUrlEnd = urlUpper.ToUpper().IndexOf("MGRQISPI", 0) - 1;
                if (autoInstallUrlEnd > (-1))
                {
                    setupPath = url.Substring(autoInstallUrlStart, autoInstallUrlEnd - (autoInstallUrlStart));
                }
            }
            // Silent mode is on only when the character right after "silent=" is Y or y, as in
            // ...&silent=yes.
            installSilent = false;
            InstallUrlIdx = urlUpper.IndexOf("silent=".ToUpper(), 0);
            if (InstallUrlIdx != (-1))
            {
                if (url[InstallUrlIdx + "silent=".Length] == 'Y' || url[InstallUrlIdx + "silent=".Length] == 'y')
                {
                    installSilent = true;
                }
            }
            // A path on another server is dropped, so CheckInstallMshtml then runs no installer
            // and throws.
            if (setupPath != null)
            {
                // append the path to msiexec.exe silent installer
                setupPath += "/MshtmlSetUp.msi";
                // the setup must be served by the same server as the hosting page
                if (!isSameServer(setupPath, url))
                {
                    setupPath = null;
                }
            }

            return setupPath;
        }

        /// <summary>
        /// True only when both strings parse as absolute URIs, the candidate has no user-info part,
        /// and scheme, host and port compare equal ignoring case. Any parse failure gives false.
        /// </summary>
        private static bool isSameServer(String candidateUrl, String pageUrl)
        {
            Uri candidate;
            Uri page;
            if (!Uri.TryCreate(candidateUrl, UriKind.Absolute, out candidate) || !Uri.TryCreate(pageUrl, UriKind.Absolute, out page))
            {
                return false;
            }
            return candidate.UserInfo.Length == 0
                && Uri.Compare(candidate, page, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Asks the site's IServiceProvider for the web browser service and stores the IWebBrowser2
        /// it returns. With no site, iWebBrowser keeps its old value.
        /// </summary>
        private void setWebBrowser()
        {
            if (m_IUnkSite != null)
            {
                // Get a reference to WebBrowser.
                Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");

                Guid IID_IWebBrowser2 = typeof(IWebBrowser2).GUID;
                IServiceProvider serviceProvider = (IServiceProvider)m_IUnkSite;
                Object WebBrowserObject;
                serviceProvider.QueryService(ref SID_SWebBrowserApp, ref IID_IWebBrowser2, out WebBrowserObject);
                iWebBrowser = (IWebBrowser2)WebBrowserObject;
            }
        }


		//=======================================================================
		// interface accessors
		//=======================================================================
        [DispId(1)]
        public void SetSite(Object pUnkSite)
		{
            // The host calls this with its site, or with null when detaching. The previous site's
            // COM references and windows are released first. With a new site the order matters:
            // the browser reference is needed to build the install URL, and init needs the
            // container obtained from the site. Install or version failures arrive as
            // ApplicationException and are only logged, which leaves the object uninitialized.
            if (m_IUnkSite != null)
            {
                releaseResources();
            }
            m_IUnkSite = pUnkSite;
            if (pUnkSite != null)
            {
                try
                {
                    setWebBrowser();
                    if (CheckInstallMshtml())
                    {
                        IOleClientSite pSite = (IOleClientSite)m_IUnkSite;
                        pSite.GetContainer(out container);
                        init();
                    }
                }
                catch (System.ApplicationException e)
                {
                    writeErrorToLog(e.Message);
                }
            }
		}

        /// <summary>
        /// Writes null into ppvSite first, so a missing site leaves the caller with null.
        /// GetIUnknownForObject adds a reference, which is released right after QueryInterface; the
        /// pointer that QueryInterface returns keeps its own reference for the caller. A zero
        /// ppvSite or a failed query raises a COM exception built from the fixed HRESULT.
        /// </summary>
        [DispId(2)]
        public void GetSite(ref System.Guid riid, System.IntPtr ppvSite)
		{
			if (!ppvSite.Equals((IntPtr)0))
			{
                IntPtr IUnknownPtr = (System.IntPtr)0;
                Marshal.WriteIntPtr(ppvSite, IUnknownPtr);
                
                if (m_IUnkSite != null)
				{
					IntPtr siteIUnknownPtr = Marshal.GetIUnknownForObject(m_IUnkSite);
					int hRes = Marshal.QueryInterface(siteIUnknownPtr, ref riid, out IUnknownPtr);
				    Marshal.Release(siteIUnknownPtr);
					if (!IUnknownPtr.Equals((IntPtr)0))
					{
						Marshal.WriteIntPtr(ppvSite, IUnknownPtr);
					}
					else
						Marshal.ThrowExceptionForHR(unchecked((int) 0x80004005));
				}
            }
			else
				Marshal.ThrowExceptionForHR(unchecked((int) 0x80004005));
		}

        /// <summary>
        /// Registration hook run during COM registration: it adds two implemented-category subkeys
        /// under this class's CLSID key in HKEY_LOCAL_MACHINE. Any SystemException, such as the one
        /// raised when OpenSubKey finds no key or write access is refused, is swallowed.
        /// </summary>
        [ComRegisterFunction]
        private static void RegisterServer(String zRegKey)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine;
                RegistryKey registrationKey = key.OpenSubKey(@"SOFTWARE\Classes\CLSID\{AD191333-0020-0000-0001-F5962F9A5893}\Implemented Categories\", true);
                registrationKey.CreateSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}");
                registrationKey.CreateSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}");
                registrationKey.Close();
            }
            catch (System.SystemException)
            {
            }
        }

        /// <summary>
        /// Counterpart of RegisterServer. DeleteSubKey throws when a subkey is missing; that
        /// exception is swallowed too and skips the remaining steps.
        /// </summary>
        [ComUnregisterFunction]
        private static void UnRegisterServer(String zRegKey)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine;
                RegistryKey registrationKey = key.OpenSubKey(@"SOFTWARE\Classes\CLSID\{AD191333-0020-0000-0001-F5962F9A5893}\Implemented Categories\", true);
                registrationKey.DeleteSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}");
                registrationKey.DeleteSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}");
                registrationKey.Close();

            }
            catch (System.SystemException)
            {
            }
        }


		internal Environment getEnvironment()
		{
			return environment;
		}
		
		internal ColorTable getColorTable()
		{
			return colorTable;
		}
		


		internal System.Collections.ArrayList getUnframedCmds()
		{
			return unframedCmds;
		}
		
		internal Server getServer()
		{
			return server;
		}
		
		internal DisplayConvertor getDisplayConvertor()
		{
			return displayConvertor;
		}
		
	 	internal GUIManager getGUIManager()
		{
			return guiManager;
		}
		
		internal EventProcessor getEventProcessor()
		{
			return eventProcessor;
		}
		
		internal EventsManager getEventsManager()
		{
			return eventsManager;
		}
		
		internal XMLparser getXMLParser()
		{
			return xmlParser;
		}

		protected internal virtual void add1toCmdFrame()
		{
			cmdFrame++;
		}
		
		protected internal virtual int getCmdFrame()
		{
			return cmdFrame;
		}
		
		internal void  addUnframedCmd(Command cmd)
		{
			unframedCmds.Add(cmd);
		}

		protected internal virtual bool getRand_initialized()
		{
			return rand_initialized;
		}
		
		internal NUM_TYPE getRand_mod()
		{
			return rand_mod;
		}
		
		internal NUM_TYPE getRand_mul()
		{
			return rand_mul;
		}
		
		internal NUM_TYPE getRand_seed()
		{
			return rand_seed;
		}

		protected internal virtual void  setRand_initialized()
		{
			rand_initialized = true;
		}
		
		/// <summary>
		/// These setters return the value they just stored, so a caller can assign and use it in
		/// one expression.
		/// </summary>
		internal NUM_TYPE setRand_mod(NUM_TYPE rand_mod)
		{
			this.rand_mod = rand_mod;
            return this.rand_mod;
		}
		
		internal NUM_TYPE setRand_mul(NUM_TYPE rand_mul)
		{
			this.rand_mul = rand_mul;
            return this.rand_mul;
		}
		
		internal NUM_TYPE setRand_seed(NUM_TYPE rand_seed)
		{
			this.rand_seed = rand_seed;
            return this.rand_seed;
		}
		
		internal void  setReturnToCtrl(Control ctrl)
		{
			returnToCtrl_Renamed_Field = ctrl;
		}
		
		/// <summary>
		/// Returns false only when a return-to control is set and its task is aborting; with no
		/// control set the answer is true.
		/// </summary>
		protected internal virtual bool validReturnToCtrl()
		{
			if (returnToCtrl_Renamed_Field != null && returnToCtrl_Renamed_Field.getTask().isAborting())
			{
				return false;
			}
			return true;
		}
		
		internal UtilStrByteMode getUtilStrByteMode()
		{
			return utilStrByteMode;
		}
		
		internal UtilDateJpn getUtilDateJpn()
		{
			return utilDateJpn;
		}
		
		//=======================================================================
		// interface initialization methods
		//=======================================================================
		public virtual void init()
		{
			
			System.String mgLogLevel; // value of MG_LOG_LEVEL
			System.String mgServerAccess; // value of MG_SERVER_ACCESS
			System.String mgSpawnNewWin;
			// Returns without building anything when the document has no parent window, which
			// leaves every helper null. The helpers are created before guiManager.init runs, and
			// EventProcessor receives the GUIManager built just before it.
			mshtml.IHTMLWindow2 win = ((IHTMLDocument2) container).parentWindow;
			
			if (win == null)
			{
				return ;
			}
			
			emptyChoice = new DcValues(this, true);
			xmlParser = new XMLparser(this);
			guiManager = new GUIManager(this);
			eventProcessor = new EventProcessor(this, guiManager);
			environment = new Environment(this);
			utilDateJpn = new UtilDateJpn(this);
			displayConvertor = new DisplayConvertor(this);
			server = new Server(this);
		    eventsManager = new EventsManager(this);
            colorTable = new ColorTable(this);
			mgDataTab = new MGDataTable(this);
			lastFocusedControls = new ControlTable(this);
			// Start time in milliseconds, used by writeToLog for the elapsed-time stamp on each
			// line.
			startTime = ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000);
			guiManager.init(win);
			astraRecord = guiManager.getAstraRecord();
			
			// get logging level
			mgLogLevel = (System.String) guiManager.getVarValue("MG_LOG_LEVEL");
			// MG_LOG_LEVEL is matched ignoring case: QC, PM, DEV, PERF and GUI select their level,
			// while empty, missing, "undefined" and any other value turn logging off. The log file
			// is opened only when a level is set.
			if (mgLogLevel == null || mgLogLevel.Length == 0 || mgLogLevel.ToUpper().Equals("undefined".ToUpper()))
			{
				logLevel = LL_NONE;
			}
			else if (mgLogLevel.ToUpper().Equals("QC".ToUpper()))
			{
				logLevel = LL_QC;
			}
			else if (mgLogLevel.ToUpper().Equals("PM".ToUpper()))
			{
				logLevel = LL_PM;
			}
			else if (mgLogLevel.ToUpper().Equals("DEV".ToUpper()))
			{
				logLevel = LL_DEV;
			}
			else if (mgLogLevel.ToUpper().Equals("PERF".ToUpper()))
			{
				logLevel = LL_PERF;
			}
			else if (mgLogLevel.ToUpper().Equals("GUI".ToUpper()))
			{
				logLevel = LL_GUI;
			}
			else
			{
				logLevel = LL_NONE;
			}

            if (logLevel != LL_NONE)
			{
				openLogFile();
			}
			
			// Any non-empty value other than "undefined" switches server access on and has the GUI
			// manager write it.
			mgServerAccess = (System.String) guiManager.getVarValue("MG_SERVER_ACCESS");
			if (mgServerAccess == null || mgServerAccess.Length == 0 || mgServerAccess.ToUpper().Equals("undefined".ToUpper()))
			{
				serverAccessFlag = false;
			}
			else
			{
				serverAccessFlag = true;
				guiManager.writeServerAccess();
			}

			// Only the value Y, in either case, allows a new browser to be spawned for merge
			// windows.
			mgSpawnNewWin = (System.String) guiManager.getVarValue("MG_SPAWN_NEW_WIN");
			if (mgSpawnNewWin != null && mgSpawnNewWin.Length > 0 && mgSpawnNewWin.ToUpper().Equals("Y"))
			{
				spawnIEonNewMergeWin = true;
			}
			// mApplet points back at this same instance.
			mApplet = this;
		}
		
		//=======================================================================
		// basic methods
		//=======================================================================
		public virtual void  logit(System.String msg)
		{
            // Writes the message prefixed with the current context id; printConsole ignores the
            // log level.
            printConsole(eventsManager.getContextId() + ": " + msg);
		}
		
		//=======================================================================
		// Server trigged methods
		//=======================================================================
		internal void  initData(System.String XMLdata, int windowNum, bool isServerResponse, bool isModal, Task callingTask, Expression exp)
		{
			
			// Loads a window's data from XML. A client-initiated load (isServerResponse false)
			// creates and registers a new MGData for windowNum, adds a GUI window slot when
			// needed, and starts the window's thread after parsing; a server response fills the
			// current MGData. The parser's state is pushed before parsing and popped after.
			MGData newMGDataEntry;
			bool modal = false;
			
			System.String threadName = System.Threading.Thread.CurrentThread.Name;
			long start = 0;
            start = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000;
			writeDevToLog("<-- Init data started -->");
            writePerfToLog("<-- Init data started -->");
			
			// Null or blank XML returns at once, before the current window or any table is
			// touched.
			if (XMLdata == null || XMLdata.Trim().Length == 0)
			{
				return ;
			}
			
			setCurrWindow(windowNum);

			if (!isServerResponse)
			{
				newMGDataEntry = new MGData(this, windowNum, callingTask, isModal);
				newMGDataEntry.copyUnframedCmds();
				mgDataTab.addMGData(newMGDataEntry, windowNum);
				// getWindowsArraySize counts GUI window slots, so a window number equal to or past
				// it needs a new slot.
				if (getWindowsArraySize() <= windowNum)
				{
					guiManager.addWnd(windowNum);
				}
			}

			xmlParser.push();
			xmlParser.setXMLdata(XMLdata);
			xmlParser.setCurrIndex(0);
            newMGDataEntry = mgDataTab.getCurrMGData();
			try
			{
				// On a script exception the new entry is torn down before the exception is
				// rethrown; a modal entry first gets startSon.
				newMGDataEntry.fillData(isServerResponse, callingTask);
			}
			catch (JSException)
			{
				// in case of bad stand alone open program
				// program will be empty (no devs ...)
				if (isModal)
				{
					newMGDataEntry.startSon();
				}
				mgDataTab.deleteMGDataTree(newMGDataEntry.getId(), true);
				throw;
			}

            writeDevToLog("<-- Init data finished -->");
            writePerfToLog("<-- Init data finished --> (" + ((System.DateTime.Now.Ticks - 621355968000000000L)/10000 - start) + ")");
			xmlParser.setXMLdata(null);
			xmlParser.setCurrIndex(0);
			xmlParser.pop();
			
			if (!isServerResponse)
			{
				modal = newMGDataEntry.startThread();
			}
			
			// modal stays false for server responses, so the condition is always true for them.
			// For client loads, the client commands run here only when startThread reported a
			// non-modal window.
			if ((isServerResponse && (threadName.StartsWith(ConstInterface.MG_THREAD) || !mgDataTab.getMGData(0).isAlive())) || !modal)
			{
				newMGDataEntry.getClientCmdsTab().executeCommands(exp);
			}
			// processRecovery runs after every load that got this far without an exception.
			mgDataTab.processRecovery();
		}

		protected internal virtual void  startProg()
		{
			// Starts every main program after clearing the stop-execution flag. The flag seen on
			// entry is restored in finally when the run cleared it, so a caller that had stopped
			// execution still sees it stopped.
			Task mainTask;
            bool endOfWorkFlag = eventsManager.stopExecution();
			try
			{
				writeDevToLog("Start \"startProg\"");

                if (!idleTimerStarted)
                {
                    // Started once per instance, using the environment's idle time and the main
                    // program of the first component's control index.
                    guiManager.startTimer(environment.getIdleTime(0), true, getMgDataTab().getMainProgByCtlIdx(getEventsManager().getCompMainPrgTab().getCtlIdx(0)));
                    idleTimerStarted = true;
                }
				
				// start the program
				// current window is 0, refresh window list
                eventsManager.setStopExecution(false);
                guiManager.setInOpenWinVal(false);
				int i = 0;
				mainTask = getMgDataTab().getMainProgByCtlIdx(i);
				// Main programs are started by index 0, 1, 2 and so on until the table returns
				// null.
				while (mainTask != null)
				{
					mainTask.start();
					i++;
					mainTask = getMgDataTab().getMainProgByCtlIdx(i);
				}
				eventsManager.handleEvents();
				writeDevToLog("End \"startProg\"");

			}
			catch (SystemException e)
			{
				// Only SystemException is handled here; ApplicationException does not derive from
				// it and passes on to the caller.
				writeErrorToLog("While starting the program...", e);
				SupportClass.WriteStackTrace(e, Console.Error);
			}
			finally
			{
                if (endOfWorkFlag && !eventsManager.stopExecution())
                {
                    eventsManager.setStopExecution(endOfWorkFlag, false);
                }
            }
		}
		
		/// <summary>
		/// Returns the opening tag, the body from the MGData table (scrambled when isScrambled is
		/// true) and the closing tag; with no current MGData only the two tags come back. Both
		/// buffers are instance fields that each call overwrites, but the returned string is a
		/// separate copy.
		/// </summary>
		protected internal virtual String buildXML(System.Text.StringBuilder myMsg)
		{
			xmlBuf.Length = 0;
			xmlBuf.Append(ConstInterface.MG_TAG_OPEN);
			if (mgDataTab.getCurrMGData() != null)
			{
				xmlBufTmp.Length = 0;
				mgDataTab.buildXML(xmlBufTmp, myMsg);
				if (isScrambled())
				{
					xmlBuf.Append( XMLparser.scramble(xmlBufTmp.ToString()));
				}
		
				else
				{
					xmlBuf.Append(xmlBufTmp);
				}
			}
			xmlBuf.Append("</" + ConstInterface.MG_TAG_XML + ConstInterface.TAG_CLOSE);
			return xmlBuf.ToString();
		}
		
		protected internal virtual void  appendHeaderXML(System.Text.StringBuilder message)
		{
			mgDataTab.appendHeaderXML(message);
		}
				
		//=======================================================================
		// Events support
		// Handlers to JS events, to manipulate the control
		//=======================================================================

		public virtual System.String processEvent(System.String jsEvent, System.String ctrlName, System.String value_Renamed, System.String ctrlNumber, System.String tskId, System.String numberWnd, char modifierKey, System.String keyCode, bool parkable, System.String activeCtrlName, System.String activeCtrlNumber, System.String activeCtrlTsk, bool activeParkable)
		{
			
			// Entry point for script events. Under processEventLock it resolves the window,
			// MGData, control and active control from the string arguments, then either drops the
			// event (PROCESS_EVENT_EXIT), hands it to the window's thread with putJsEvent and
			// waits in waitTillEOW, or, while the engine is busy, queues, defers or rejects it.
			// Numbers that cannot be parsed end in the SystemException handler, which logs them
			// and returns PROCESS_EVENT_EXIT.
			int winNum;
			Control ctrl;
			JSeventDetails jsed;
			MGData mgd;
			Control activeControl = null;
			// Kept as given unless a control is found, in which case it is replaced by the
			// control's index in its MGData.
			System.String origCtrlNum = ctrlNumber;
			
			// while any actions are done, lock them to sync processes
			System.Threading.Monitor.Enter(processEventLock);
			try
			{
				// A missing window number means window 0.
				if (numberWnd != null && numberWnd.Length > 0)
				{
					winNum = System.Int32.Parse(numberWnd);
				}
				else
				{
					winNum = 0;
				}
				mgd = mgDataTab.getMGData(winNum);
				
				ctrl = null;
				
				// value should never be null
				if (value_Renamed == null)
				{
					value_Renamed = "";
				}
				
				if (ctrlName == null)
				{
					ctrlName = "";
				}

				// The active control is looked up only when all three active-control arguments are
				// present and the name is not the browser window itself.
				if (mgd != null && activeCtrlNumber != null && activeCtrlTsk != null && activeCtrlName != null && !activeCtrlName.Equals(ConstInterface.MG_BROWSER_WINDOW))
				{
					Task activeTask = mgd.getTask(activeCtrlTsk);
					if (activeTask != null)
					{
						activeControl = activeTask.getForm().getCtrl(System.Int32.Parse(activeCtrlNumber));
					}
				}
				
				// Control lookup runs for every type except LOAD, UNLOAD and TIMER, and also for a
				// LOAD that names a control.
				if ((!jsEvent.Equals(ConstInterface.LOAD) && !jsEvent.Equals(ConstInterface.UNLOAD) && !jsEvent.Equals(ConstInterface.TIMER)) || (jsEvent.Equals(ConstInterface.LOAD) && ctrlName.Length > 0) )
				{
					
					if (!ctrlName.Equals(ConstInterface.MG_BROWSER_WINDOW))
					{

						// Normal case: the control comes from the task's form by its number. An
						// unknown task or control, or a task id that differs from the control's
						// original task id, ends the event.
						if (ctrlNumber != null && ctrlNumber.Length > 0 && tskId != null && tskId.Length > 0 && !jsEvent.Equals(EXTERNAL) && !jsEvent.Equals(STANDALONE))
						{
							Task ctrlTask = mgd.getTask(tskId);
							
							
							if (ctrlTask != null)
							{
								ctrl = ctrlTask.getForm().getCtrl(System.Int32.Parse(ctrlNumber));
							}
							
							if (ctrl == null)
							{
								return ConstInterface.PROCESS_EVENT_EXIT;
							}
							
							System.String originalTaskId = ctrl.getTask().getOriginalTaskId();
							
							origCtrlNum = "" + mgd.getControlIdx(ctrl, false);
							
							if (!originalTaskId.Equals(tskId))
							{
								return ConstInterface.PROCESS_EVENT_EXIT;
							}
							currCtrl = ctrl;
							
						}
						else if (jsEvent.Equals(EXTERNAL) || jsEvent.Equals(STANDALONE))
						{
							// EXTERNAL uses the window given by the caller and STANDALONE the
							// currently focused window; either takes that window's last focused
							// control, with its name and task id.
							int numberWin;
							if (jsEvent.Equals(EXTERNAL))
							{
								numberWin = winNum;
							}
							else
							{
								numberWin = eventProcessor.getCurrFocussedWnd();
							}
							ctrl = getLastFocusedControl(numberWin);
							
							if (ctrl != null)
							{
								ctrlName = ctrl.getName();
								tskId = ctrl.getTask().getTaskId();
								currCtrl = ctrl;
							}
							
						}
						// Without a control, only the toolbar names (VCR, edit, cancel, exit,
						// quit) and click or mouseup events go on.
						if (ctrl == null && (!ctrlName.Equals(ConstInterface.MG_VCR)) && (!ctrlName.Equals(ConstInterface.MG_EDIT)) && (!ctrlName.Equals(ConstInterface.MG_CANCEL)) && (!ctrlName.Equals(ConstInterface.MG_EXIT)) && (!ctrlName.Equals(ConstInterface.MG_QUIT)) && (!jsEvent.Equals(ConstInterface.CLICK)) && (!jsEvent.Equals(ConstInterface.MOUSEUP)))
						{
							return ConstInterface.PROCESS_EVENT_EXIT;
						}
					}
					else
					{
						ctrl = null;
					}
				}

                jsed = new JSeventDetails(jsEvent, ctrlName, ctrl, value_Renamed, origCtrlNum, tskId, winNum, mgd, modifierKey, keyCode, parkable, activeControl, activeCtrlName, activeParkable);
				
				// typeIsTimer below marks regular timers: every TIMER event except the idle one
				// and the open-window timer.
				try
				{
					//[I] return process only for onMouse* events if busy with timer event
	                bool typeIsTimer = jsed.type.Equals(ConstInterface.TIMER) && !ctrlName.Equals("idle") && !isOpenWinTimer(jsed);
					char openWinState = guiManager.getOpenWinState();
					
					// check also for message type timer
					if (isOpenWinTimer(jsed) && openWinState == 'N')
					{
	                    // An open-window timer while no window is being opened clears that
	                    // window's pending open-window timer, but only when no other event is
	                    // running.
	                    lock (this.whoIsRunning)
	                    {
	                        if (whoIsRunning == NO_ONE_RUNNING)
	                        {
	                            guiManager.getWindowsArrayElement(winNum).clearOpenWinTimer();
	                        }
	                    }
	                    return ConstInterface.PROCESS_EVENT_OK;
					}
					// An open-window timer while a window is being opened: state 'O' is moved to
					// 'N', and the caller then waits for end of work as it would for a queued
					// event.
					if (isOpenWinTimer(jsed) && openWinState != 'N')
	                {
	                    if (openWinState == 'O')
	                    {
	                        // change open state in order to process next events
	                        guiManager.setOpenWinState('N');
	                    }
	                    inJsLoop = true;
	                    return waitTillEOW(winNum);
					}
					
					// While a window is being opened, only UNLOAD and regular timers get past this
					// point.
					if ((openWinState != 'N') && !jsed.type.Equals(ConstInterface.UNLOAD) && !typeIsTimer)
					{
						return ConstInterface.PROCESS_EVENT_EXIT;
					}
					else
					{
						// javascript events can reach but there is no MGData
						if (mgd == null || !mgd.isAlive())
						{
							// With no MGData, or a dead one, a LOAD is processed here and the
							// caller then waits at the end. An UNLOAD is processed directly for
							// windows other than 0, and anything else ends here.
							if (jsed.type.Equals(ConstInterface.LOAD))
							{
								processLoad(jsed.ctrl);
							}
							else
							{
								if (jsed.type.Equals(ConstInterface.UNLOAD))
								{
									if (mgd != null && mgd.getId() != 0)
									{
										processUnload(winNum);
									}
								}
								return ConstInterface.PROCESS_EVENT_EXIT;
							}
						}
	                    else if (eventsManager.getEndOfWork() && openWinState == 'N' && !inJsLoop)
	                    {
	                        // Engine idle, no window opening and no caller waiting: the event is
	                        // queued for the window's thread and the caller waits at the end.
	                        if (jsed.type.Equals(ConstInterface.KEYDOWN))
	                        {
	                            writePmToLog("Begin handling KEYDOWN event. Key code: " + jsed.keyCode);
	                        }
	                        else if (jsed.type.Equals(ConstInterface.UNLOAD))
	                        {
	                            // An unload proceeds when the window is not unloading, or when it
	                            // is marked 'P' and its parent is missing or not unloading; any
	                            // other state ends the event.
	                            if (mgd.unloadState() != 'N')
	                            {
	                                if (mgd.unloadState() == 'P')
	                                {
	                                    MGData parentMgd = mgd.getParentMGdata();
	                                    if (parentMgd != null && parentMgd.unloadState() != 'N')
	                                    {
	                                        return ConstInterface.PROCESS_EVENT_EXIT;
	                                    }
	                                }
	                                else
	                                {
	                                    return ConstInterface.PROCESS_EVENT_EXIT;
	                                }
	                            }

	                        }
	                        else
	                        {
	                            // KEYUP is handled here on the calling thread and never queued.
	                            if (jsed.type.Equals(ConstInterface.KEYUP))
	                            {
	                                processKeyUp(jsed);
	                                return ConstInterface.PROCESS_EVENT_EXIT;
	                            }
	                            else
	                            {
	                                // Any other event is dropped while its window is unloading.
	                                if (mgd.unloadState() != 'N')
	                                {
	                                    return ConstInterface.PROCESS_EVENT_EXIT;
	                                }
	                            }
	                        }
					        mgd.putJsEvent(jsed, true);
	                    }
	                    else
	                    {
	                        // Engine busy or a window opening. An UNLOAD marks the window 'P' the
	                        // first time; if it is already marked, the unload is dropped when the
	                        // parent is also unloading. When the engine has not finished, the GUI
	                        // command running for this window is interrupted, and the unload is
	                        // stored to run later.
	                        if (jsed.type.Equals(ConstInterface.UNLOAD))
	                        {
	                            if (mgd.unloadState() == 'N')
	                            {
	                                mgd.setUnloadState('P');
	                            }
	                            else
	                            {
	                                MGData parentMgd = mgd.getParentMGdata();
	                                if (parentMgd != null && parentMgd.unloadState() != 'N')
	                                    return ConstInterface.PROCESS_EVENT_EXIT;
	                            }
	                            // support asynchronous unload
	                            if (!eventsManager.getEndOfWork() && mgd.unloadState() == 'P')
	                            {
	                                // resume execution of command fill
	                                guiManager.interruptGuiCmd(mgd.getId());
	                            }
	                            eventProcessor.addUnload(jsed);
	                            return ConstInterface.PROCESS_EVENT_UNLOAD_DELAYED;
	                        }
	                        else if (jsed.type.Equals(ConstInterface.HELP))
	                        {
	                            // Help while busy only sets the help display value, and only when
	                            // none is set yet.
	                            System.String displayMagicHelp = (System.String) guiManager.getVarValue("displayMagicHelp");
	                            if (displayMagicHelp == null || displayMagicHelp.Equals(""))
	                            {
	                                // match html id
	                                guiManager.setDisplayMagicHelp("\"" + ConstInterface.MAGIC_HELP + "\"");
	                                guiManager.setHelpServed();
	                            }
	                            return ConstInterface.PROCESS_EVENT_EXIT;
	                        }
	                        else if (jsed.type.Equals(ConstInterface.CLICK))
	                        {
	                            // A click while busy saves its control through saveControlToClick
	                            // and returns without waiting.
	                            if (!ctrlName.Equals(""))
	                            {
	                                clickProcessed = false;
	                                guiManager.saveControlToClick(ctrlName, ctrlNumber, tskId, winNum);
	                            }
	                            // return here, otherwise two events would be running (open win and the post-click)
	                            return ConstInterface.PROCESS_EVENT_EXIT;
	                        }
	                        else if (typeIsTimer)
	                        {
	                            // Regular timers are queued with false rather than the true used
	                            // when the engine is idle, and the caller does not wait.
	                            mgd.putJsEvent(jsed, false);
	                            return ConstInterface.PROCESS_EVENT_EXIT;
	                        }
	                        else if (jsed.type.Equals(STANDALONE))
	                        {

	                            // STANDALONE while busy returns PROCESS_EVENT_BUSY_EXIT, a value
	                            // distinct from the plain exit.
	                            return ConstInterface.PROCESS_EVENT_BUSY_EXIT;
	                        }
	                        else
	                        {
	                            return ConstInterface.PROCESS_EVENT_EXIT;
	                        }
	                    }
	                }
				}
				catch (System.ApplicationException e)
				{
                    // An ApplicationException from the steps above is reported through
                    // processAbortError and ends the event.
                    processAbortError(e);
					return ConstInterface.PROCESS_EVENT_EXIT;
				}
				// inJsLoop marks that a caller is waiting. waitTillEOW releases processEventLock
				// while it waits.
				inJsLoop = true;
				return waitTillEOW(winNum);
			} 
			catch (System.SystemException e)
			{
				writeErrorToLog("in clientManager processEevnt \n" + e.ToString(), e);
				return ConstInterface.PROCESS_EVENT_EXIT;
			}
			finally
			{
				// Balances the Enter above; waitTillEOW takes the lock again before it returns, so
				// this Exit always matches a lock that is held.
				System.Threading.Monitor.Exit(processEventLock);
			}
		}
		
		/// <summary>
		/// Runs the pending GUI commands for a window, using window 0's MGData when that window has
		/// none.
		/// </summary>
		public virtual void  executeGuiCommands(int winNum)
		{
			
			MGData mgd = mgDataTab.getMGData(winNum);
			
			// get back mgd from list of windows
			if (mgd == null)
			{
				mgd = mgDataTab.getMGData(0);
			}
			
			guiManager.executeGuiCommands(mgd, winNum);
		}
		
		public virtual bool peekEndOfWork()
		{
			// Used by waitTillEOW; reports the events manager's end-of-work flag.
			return eventsManager.getEndOfWork();
		}
		// applet should know that messages between different threads/form should not arrive
		public void  Run()
		{
			// Body of each window thread. The thread name must be MG_THREAD followed by the window
			// number, so the prefix plus "3" means window 3. The thread waits for the parent of a
			// modal window to start, runs the window's client commands, starts the programs, and
			// then takes events from its MGData until that window unloads or aborts. An
			// ApplicationException ends the thread through processAbortError and sets end of work.
			JSeventDetails jsed;
			MGData parent;
			bool modal;
			String curThreadName = "";
			int localWinNum = 0;
			bool finished = false;
			
			try
			{
                curThreadName = System.Threading.Thread.CurrentThread.Name;
				// A duplicate name is only logged; the thread still runs.
				for (int i = 0; i < threadNames.Count; i++)
				{
					if (curThreadName.Equals((System.String) threadNames[i]))
					{
						writeErrorToLog("in ClientManager.run() duplicate thread: " + curThreadName);
					}
				}
				threadNames.Add(curThreadName);
				errorsLog.Add("thread " + curThreadName + " started");
				
				System.String winNumStr = curThreadName.Substring(ConstInterface.MG_THREAD.Length);
				localWinNum = System.Int32.Parse(winNumStr);
				MGData mgd = mgDataTab.getMGData(localWinNum);
				parent = mgd.getParentMGdata();
				modal = mgd.isModal();

                // The main window pushes 0 onto the modal stack. If its context already completed
                // a first start, mainWinRefreshed is raised for this run.
                if (localWinNum == 0)
                {
                    modalWinsStackPush(0);
                    if (inited())
                    {
                        // tell browser to refresh the page
                        mainWinRefreshed_Renamed_Field = MAIN_REFRESHED_YES;
                    }
                }
				
				if (modal)
				{
					parent.waitForStart();
				}
				
                // A window without a task table ends the thread at once; the finally block still
                // removes the thread's name.
                if (mgd.getTaskTab() == null)
				{
                    return;
				}
                mgd.getClientCmdsTab().executeCommands(null);
                // Check if the thread had any exception during execution
                finished = mgd.isAborting();
				// A window that is aborting after its client commands skips both startProg and the
				// event loop.
				if (! finished)
				{
					startProg();
				}
				// for the first time we need to refresh, the second time no
				if (localWinNum == 0)
				{
                    // The first main-window run marks the context inited; a later run lowers the
                    // refresh flag again.
                    if (inited())
                    {
                        mainWinRefreshed_Renamed_Field = MAIN_REFRESHED_NO;
                    }
                    else
                    {
                        setInited();
                    }
                }
                
				eventsManager.setEndOfWork(true);
				
				while ((!finished))
				{
					// Each event is processed with its own window made current, unless that
					// window's MGData is aborting.
					jsed = mgd.getJsEvent();
					int prevWin = guiManager.getCurrWnd();
					// don't change wnd for prev opened win but unload is processed
					if (!jsed.mgd.isAborting())
					{
						setCurrWindow(jsed.winNum);
					}
					try
					{
						processEvent(jsed);
					}
					catch (JSException e)
					{
						// A script exception from one event is logged, and the loop goes on with
						// the next event.
						writeErrorToLog("in ClientManager.run(): JSExecption encountered: " + e.Message + ";" + e.StackTrace, null);
					}
					// in case of timer event and current window is not the previous
					// then refocus the modal windows
					if (jsed.type != null && jsed.type.Equals(ConstInterface.TIMER))
					{
						// When a timer moved the current window away from a modal window, the
						// previous window becomes current again and obtainFocus is called for the
						// window the timer moved to.
						int newWin = guiManager.getCurrWnd();
						MGData mgdTimer = getMgDataTab().getMGData(prevWin);
						// check also modal applications
						if (newWin != prevWin && mgdTimer != null && mgdTimer.isModal())
						{
							// current win back
							setCurrWindow(prevWin);
							// focus back
							guiManager.obtainFocus(newWin, true);
						}
					}
					// The loop ends when this window is unloaded ('I'), or when the event belongs
					// to this window and it is aborting or the event is an unload; otherwise end
					// of work is set again after each event.
					if (mgd.unloadState() == 'I' || (mgd == jsed.mgd && (mgd.isAborting() || jsed.type.Equals(ConstInterface.UNLOAD))))
					{
						finished = true;
					}
					else
					{
						eventsManager.setEndOfWork(true);
					}
				}
				
				// A finished modal child pops the modal stack, tells its parent through
				// sonFinished, and deletes its own MGData tree.
				if (parent != null)
				{
					if (modal)
					{
						modalWinsStackPop();
						parent.sonFinished();
						mgDataTab.deleteMGDataTree(localWinNum, true);
					}
				}
				// keep the events accumulator on refresh wait state when the last window is closed
				if (localWinNum == 0 && eventsManager != null)
				{
					eventsManager.setEndOfWork(true);
				}
			}
			catch (ApplicationException e)
			{
				processAbortError(e);
				// to support exit dispose; remained hanging for synchronized calls
				if (eventsManager != null)
				{
					eventsManager.setEndOfWork(true);
				}
			}
            finally
            {
                errorsLog.Add("thread " + curThreadName + " exited. Finished = " + finished);
                threadNames.Remove(curThreadName);
            }
        }

        private void processEvent(JSeventDetails jsed)
        {
            // Dispatches one queued event on the window thread. Timer events are not written to
            // the GUI log because start is zeroed for them; every other event is logged with its
            // duration. Except on the early returns below, handleEvents then runs the runtime
            // events the handler queued, and the finally block clears per-event state, sends
            // monitor data and checks that focus was not left on a non-parkable control.
            String type = jsed.type;
            char ctrlType = ' ';
            long startEvent;
            long moreTime;
            long start;
            start = ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000);

            startEvent = System.DateTime.Now.Ticks;
            if (type.Equals(ConstInterface.TIMER))
            {
                start = 0;
            }

            if (start > 0)
            {
                writeGuiToLog("started processing event (" + startEvent + ")-------> " + (type == null ? "null" : type) + "; ctrlName = " + (jsed.ctrlName == null ? "null" : jsed.ctrlName) + "; val = " + (jsed.value_Renamed == null ? "null" : jsed.value_Renamed));
            }

            // Make sure this line is not executed before a possible suspend/resume
            // occurs in this event processing due to OnTimer idle check and transaction start.
            guiManager.setChangeJSTimestamp();
            if (jsed.ctrl != null)
            {
                ctrlType = jsed.ctrl.getType();
            }
            guiManager.setChangeJSTimestamp();
            // A failed change only suppresses the click that follows; any other event clears the
            // flag.
            if (changeEventFailed && !type.Equals(ConstInterface.CLICK))
            {
                changeEventFailed = false;
            }
            currKbdItem = null;

            try
            {
                // The event control and the active control each record their park timestamp, using
                // the line number taken from their names.
                if (jsed.ctrl != null && !jsed.type.Equals(EXTERNAL) && !jsed.type.Equals(STANDALONE))
                {
                    jsed.ctrl.setJSParkTimestamp(jsed.parkable, getCtrlLine(jsed.ctrlName));
                }
                if (jsed.activeControl != null)
                {
                    jsed.activeControl.setJSParkTimestamp(jsed.activeParkable, getCtrlLine(jsed.activeCtrlName));
                }
                // for multilines labels and chars process only click events and same as overing simulating css
                if ((ctrlType == 'M' || ctrlType == 'O'))
                {
                    // Controls of type 'M' and 'O' get only CSS state handling through
                    // processSpecialControls, and only when property 62 holds for their line; they
                    // return without handleEvents.
                    if (jsed.ctrl.checkProp(62, true, getCtrlLine(jsed.ctrlName)))
                    {
                        processSpecialControls(jsed);
                    }
                    return;
                }
                if ((type.Equals(ConstInterface.FOCUS)))
                {
                    processFocus(jsed.value_Renamed, jsed.ctrl, jsed.ctrlName);
                }
                else if (type.Equals(ConstInterface.CHANGE))
                {
                    // A change first runs focus handling. If that stopped execution, the control's
                    // old value is restored and changeEventFailed is set.
                    processFocus(jsed.value_Renamed, jsed.ctrl, jsed.ctrlName);
                    if (!eventsManager.stopExecution())
                    {
                        processChange(jsed.value_Renamed, jsed.ctrl);
                    }
                    else
                    {
                        jsed.ctrl.restoreOldValue();
                        changeEventFailed = true;
                    }
                }
                else if (type.Equals(ConstInterface.MOUSEMOVE))
                {
                    // Mouse move only updates hover styling and returns before handleEvents.
                    processMouseMove(jsed);
                    return;
                }
                else if (type.Equals(ConstInterface.MOUSEOVER))
                {

                    setLastOverCtrl(jsed.ctrl, jsed.ctrlName);
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'O');
                    processMouseOver(jsed.ctrl);
                }
                else if (type.Equals(ConstInterface.MOUSEOUT))
                {
                    setLastMouseOutCtrl(jsed.ctrl, jsed.ctrlName);
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'D');
                    processMouseOut(jsed.ctrl);
                }
                else if (type.Equals(ConstInterface.CLICK))
                {
                    // Toolbar clicks carry their action in the value; the VCR and edit values are
                    // parsed as numbers for processNavigation and processEdit.
                    if (jsed.ctrlName.Equals(ConstInterface.MG_VCR))
                    {
                        processNavigation(int.Parse(jsed.value_Renamed));
                    }
                    else if (jsed.ctrlName.Equals(ConstInterface.MG_EDIT))
                    {
                        processEdit(int.Parse(jsed.value_Renamed));
                    }
                    else if (jsed.ctrlName.Equals(ConstInterface.MG_CANCEL))
                    {
                        processCancelExit(FF_CANCEL);
                    }
                    else if (jsed.ctrlName.Equals(ConstInterface.MG_EXIT))
                    {
                        processCancelExit(FF_EXIT);
                    }
                    else if (jsed.ctrlName.Equals(ConstInterface.MG_QUIT))
                    {
                        processCancelExit(FF_QUIT);
                    }
                    else if (!clickProcessed &&
                        (!changeEventFailed))
                        // if change event processed and click processed, it writes location in ENV valid value error - defect #2417         
                    {
                        // A click already produced on mouseup, or one that follows a failed
                        // change, is not processed again; all three click flags are cleared
                        // afterwards.
                        processClick(jsed.value_Renamed, jsed.ctrl, jsed.ctrlName);
                    }
                    changeEventFailed = false;
                    mouseDownJsed = null;
                    clickProcessed = false;
                }
                else if (type.Equals(ConstInterface.MOUSEDOWN))
                {
                    // Mousedown applies the 'W' style and stores the event for a later mouseup.
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'W');
                    mouseDownJsed = jsed;
                    clickProcessed = false;
                }
                else if (type.Equals(ConstInterface.MOUSEUP))
                {
                    // A mouseup over the control that has the hover restores its 'O' style.
                    if (jsed.ctrl == lastOverCtrl && jsed.ctrlName.Equals(lastOverCtrlName))
                    {
                        processCssStyle(jsed.ctrl, jsed.ctrlName, 'O');
                    }
                    // Don't click twice, causes double processing in map and ComboBox
                    // if combobox is clicked don't simulate mouse down
                    if (mouseDownJsed != null
                        && ctrlType != 'C'
                        && ctrlType != 'S'
                        && ctrlType != 'R'
                        && ctrlType != 'B'
                        && !astraRecord) // no mouseDown * uses keyDown instead
                    {
                        // Mouseup turns the stored mousedown into a click, except for control
                        // types C, S, R and B and in astra record mode. clickProcessed then makes
                        // the browser's own click event be skipped.
                        processClick(mouseDownJsed.value_Renamed, mouseDownJsed.ctrl, mouseDownJsed.ctrlName);
                        clickProcessed = true;
                    }
                }
                else if (type.Equals(ConstInterface.DBLCLICK))
                {
                    processDblClick(jsed.value_Renamed, jsed.ctrl, jsed.ctrlName);
                }
                else if (type.Equals(ConstInterface.KEYDOWN))
                {
                    processKeyDown(jsed.ctrl, jsed.ctrlName, jsed.value_Renamed, jsed.modifierKey, int.Parse(jsed.keyCode));
                }
                else if (type.Equals(ConstInterface.TIMER))
                {
                    processTimer(jsed.value_Renamed, jsed.winNum, jsed.ctrlName);
                }
                else if (type.Equals(ConstInterface.LOAD))
                {

                    processLoad(jsed.ctrl);
                }
                else if (type.Equals(ConstInterface.UNLOAD))
                {

                    processUnload(jsed.winNum);
                }
                else if (type.Equals(ConstInterface.HELP))
                {

                    processHelp(jsed.ctrl, jsed.mgd);
                }
                else if (type.Equals(ConstInterface.MOUSEWHEEL))
                {
                    processMouseWheel(jsed.ctrl, jsed.keyCode);
                }
                else if (type.Equals(EXTERNAL))
                {
                    processExternal(jsed.ctrl, jsed.values);
                }
                else if (type.Equals(STANDALONE))
                {
                    processStandAlone(jsed.ctrl, jsed.value_Renamed);
                }
                else if (type.Equals(ConstInterface.RESIZE) || type.Equals(ConstInterface.MOVE))
                {
                    processResize(jsed.ctrl);
                }
                // Runs the runtime events that the handler queued.
                eventsManager.handleEvents();
            }
            catch (SystemException e)
            {
                // Only SystemException is caught here: it is logged and answered with a beep,
                // while an ApplicationException leaves this method.
                writeErrorToLog(e.Message, e);
                writeErrorToLog(e.StackTrace);
                guiManager.beep();
            }
            finally
            {
                // Once mouseup produced a click, the stored mousedown is dropped.
                if (clickProcessed)
                {
                    resetClick();
                }
                // The F1 flag survives only events whose key code is F1.
                if (jsed.mgd.F1pressed())
                {
                    if (jsed.keyCode == null || !jsed.keyCode.Equals("" + ConstInterface.KEY_F1))
                    {
                        jsed.mgd.setF1pressed(false);
                    }
                }
                currCtrl = null;

                server.sendMonitorOnly();

                if (start > 0)
                {
                    moreTime = (DateTime.Now.Ticks - 621355968000000000L) / 10000 - start;
                    writeGuiToLog("end processing event (" + startEvent + ")-------> " + (type == null ? "null" : type) + "; ctrlName = " + (jsed.ctrlName == null ? "null" : jsed.ctrlName) + "; val = " + (jsed.value_Renamed == null ? "null" : jsed.value_Renamed) + "(" + moreTime + ")");
                }

                // If focus is on a non-parkable control, the cursor is moved on in the row. If
                // that fails and execution was stopped, the stop is cleared, the task level is set
                // to 'R', and the previous and then the next position are tried. If nothing works,
                // an ApplicationException with the cannot-park message leaves this finally block
                // and Run handles it through processAbortError.
                Control loseFocusCtrl = getLastFocusedControl();
                if (loseFocusCtrl != null && !loseFocusCtrl.isParkable())
                {
                    bool hasMovedInRow = loseFocusCtrl.getForm().moveInRow('N');
                    if (!hasMovedInRow)
                    {
                        if (eventsManager.stopExecution())
                        {
                            eventsManager.setStopExecution(false);
                            loseFocusCtrl.getTask().setLevel('R');
                            bool hasMovedToPrev = loseFocusCtrl.getForm().moveInRow('P');
                            if (!hasMovedToPrev)
                            {
                                hasMovedInRow = loseFocusCtrl.getForm().moveInRow('N');
                                if (!hasMovedInRow)
                                {
                                    throw new System.ApplicationException(getMessageString(MsgInterface.RT_STR_CRSR_CANT_PARK));
                                }
                            }
                        }
                        else
                        {
                            throw new ApplicationException(getMessageString(MsgInterface.RT_STR_CRSR_CANT_PARK));
                        }
                    }
                }
                // The timestamp is set once more, since the handler may have suspended and
                // resumed.
                if (guiManager != null)
                {
                    // posponed from the beginning of this method because might have suspend/resume in processEvent
                    guiManager.setChangeJSTimestamp();
                }
            }
        }

        protected internal void resetClick()
        {
            mouseDownJsed = null;
        }

        private void  writeToLog(String msg)
        {
            // Writes only when a level is set and a writer is open. Each line holds the wall-clock
            // time, the milliseconds since init padded to seven digits, and the message; a value
            // longer than seven digits keeps only its last seven.
            if (logLevel != LL_NONE && logWriter != null)
            {
                long diff;
                String timeLabel;
                diff = (System.DateTime.Now.Ticks - 621355968000000000L) / 10000 - startTime;
                timeLabel = LOG_TIME_LEADING_ZEROS + diff;
                timeLabel = timeLabel.Substring(timeLabel.Length - LOG_TIME_LEADING_ZEROS.Length);
				logWriter.WriteLine(System.DateTime.Now.ToLongTimeString() + " " + timeLabel + ": " + msg);
                logWriter.Flush();
            }
        }
        
        //=======================================================================
        // log methods
        protected internal virtual void  writeErrorToLog(String msg, System.Exception e)
		{
			// Keeps the message, the exception's message and its stack trace in errorsLog before
			// the level-checked file write.
			if (e != null)
			{
                errorsLog.Add(msg + ". " + e.Message);
                errorsLog.Add(e.StackTrace);
			}
			else
			{
                errorsLog.Add(msg);
			}
			writeErrorToLog(msg);
		}
		
        protected internal virtual void writeErrorToLog(String msg)
        {
            // Errors are logged from QC level up. With no open writer, the file is opened just for
            // this line and closed again. Each logged error also beeps once the GUI manager
            // exists.
            if (logLevel >= LL_QC)
            {
                bool lastLogger = false;
                if (logWriter == null)
                {
                    openLogFile();
                    lastLogger = true;
                }
                writeToLog("ERROR: " + msg);
                if (guiManager != null)
                {
                    guiManager.beep();
                }
                if (lastLogger && logWriter != null)
                {
                    logWriter.Close();
                    logWriter = null;
                }

            }
        }

        protected internal virtual void  writeDevToLog(String msg)
		{
			// DEV messages need level 5, the highest level init can set.
			if (logLevel >= LL_DEV)
			{
				writeToLog("DEV: " + msg);
			}
		}
		
		protected internal virtual void  writePerfToLog(String msg)
		{
			if (logLevel >= LL_PERF)
			{
				writeToLog("Performance: " + msg);
			}
		}
		
		protected internal virtual void  writeGuiToLog(String msg)
		{
            // GUI messages are written at GUI and DEV levels only.
            if (logLevel >= LL_GUI)
			{
				writeToLog("GUI: " + msg);
			}
		}

        protected internal virtual void writePmToLog(String msg)
        {
            if (logLevel >= LL_PM)
            {
                writeToLog("PM: " + msg);
            }
        }

        protected internal virtual void writeQcToLog(String msg)
        {
            if (logLevel >= LL_QC)
            {
                writeToLog("QC: " + msg);
            }
        }

		//=======================================================================
		// Event handlers - transfer event from JS to runtime
		// This block also deals with the UNLOAD
		//=======================================================================
		private int getCtrlLine(System.String ctrlName)
		{
			// Repeated controls carry their line number after the last underscore of their name,
			// so "name_12" gives 12. Only the first two and last two characters are tested for
			// digits; "12a45" passes that test and is then caught by the FormatException handler.
			// Empty or non-numeric suffixes give 0, which is never a real line. A name without an
			// underscore is examined whole, so "abc" gives 0.
			int lineNo;
			System.String lineNoStr = ctrlName.Substring(ctrlName.LastIndexOf("_") + 1).Trim();
			
			if (lineNoStr == null || lineNoStr.Length == 0)
			{
				return 0;
			}
			
			bool nonNumeric = false;
			
			// character at last position is not a number OR
			// character at first position is not a number
			if ((!(System.Char.IsDigit(lineNoStr[0])))||
				(lineNoStr.Length >= 2 && (!(System.Char.IsDigit(lineNoStr[1])))) ||
				(lineNoStr.Length >= 3 && (!(System.Char.IsDigit(lineNoStr[lineNoStr.Length-1])))) ||
				(lineNoStr.Length >= 4 && (!(System.Char.IsDigit(lineNoStr[lineNoStr.Length-2])))))
			{
				nonNumeric = true;
			}
			
			if (nonNumeric == true)
			{
				return 0; // 0 is not a line number at all!
			}
			
			try
			{
				lineNo = System.Convert.ToInt32(lineNoStr, 10); // scanning for line numbers
			}
			catch (System.FormatException)
			{
				lineNo = 0; // 0 is not a line number at all!
			}
			
			return lineNo;
		}
		
		//=======================================================================
		// Methods that mimic the user actions
		//=======================================================================
		
		private bool processFocus(System.String value_Renamed, Control ctrl, System.String ctrlName)
		{
			// Moves focus to ctrl through runtime events and returns whether the control counts as
			// focused; processClick uses the result to decide how to treat the click. Null
			// controls and type 'A' controls return true without any event.
			RunTimeEvent rte;
			int ln = System.Int32.MinValue;
			Control curFocusCtrl = getLastFocusedControl();
			setNextParkedCtrl(ctrl);
			if (ctrl == null || ctrl.getType() == 'A')
			{
				return true;
			}
			
			Task curTask = (curFocusCtrl == null) ? null : curFocusCtrl.getTask();
			Task ctrlTask = ctrl.getTask();
			int currRow = ctrlTask.getForm().getCurrRow();
			
			ctrlOldValue = value_Renamed;
			
			// Leaving a control in another task first handles internal event 1006 on the old
			// control, and a stop there ends focus handling.
			if ((curTask != null) && (curTask != ctrlTask))
			{
				eventsManager.handleInternalEvent(curFocusCtrl, 1006);
				if (eventsManager.stopExecution())
				{
					return true;
				}
			}
			
			// get the line number this control belongs to
			if (ctrl.isRepeatable())
			{
				ln = getCtrlLine(ctrlName);
			}
			
			// if the control is "repeatable", we might need to move down from the currently focussed control
			if (ctrl.isRepeatable())
			{
				// A repeated control queues event 1003 with its line when the line differs from
				// the form's current row, or the current task is missing or not a descendant of
				// the control's task. Other controls queue it only when a current task exists and
				// is not a descendant.
				if ((ln != currRow) || curTask == null || (!curTask.isDescendentOf(ctrlTask)))
				{
					rte = new RunTimeEvent(ctrl, ln, this);
					rte.setInternal(1003);
					eventsManager.addToTail(rte);
				}
			}
			else
			{
				if (curTask != null && (!curTask.isDescendentOf(ctrlTask)))
				{
					rte = new RunTimeEvent(ctrl, this);
					rte.setInternal(1003);
					eventsManager.addToTail(rte);
				}
			}
			
			eventsManager.handleEvents();
			if (eventsManager.stopExecution())
			{
				return true;
			}
			// take care that user could left ctrl and set focus back from script
			// by moving to line, clicking on rows 
			bool focused = false;
			if (environment.getSpecialExitCtrl() || ctrl.getField() != null || ctrl.isRepeatable() || (curTask != null && (curTask != ctrlTask)))
			{
				focused = true;
			}
			else
			if (ctrl.getType() != 'B' && ctrl.getType() != 'I' && ctrl.getType() != 'H')
			{
				focused = true;
			}
			
			if (focused)
			{
				rte = new RunTimeEvent(ctrl, this);
				rte.setInternal(1005);
				eventsManager.addToTail(rte);
				eventsManager.handleEvents();
			}
			else
			{
				if (curFocusCtrl != null)
				{
					if (!curFocusCtrl.isModifiable())
					{
						curFocusCtrl.restoreOldValue();
					}
					else
					{
						System.String curCtrlVal = guiManager.getCtrlVal(curFocusCtrl);
						eventsManager.validCtrlValue(curCtrlVal, curFocusCtrl, true);
					}
				}
			}
			// The control is recorded as last focused only when execution was not stopped and
			// event handling chose it as the return-to control.
			if (!eventsManager.stopExecution() && returnToCtrl_Renamed_Field == ctrl)
			{
				setLastFocusedCtrl(ctrl);
			}
			return focused;
		}
		
		private void  processChange(System.String value_Renamed, Control ctrl)
		{
			// The runtime event is pushed as the current event while the value is validated, and
			// popped in finally even on failure. For a non-modifiable control the typed value is
			// ignored: the control's own value is validated and its field display refreshed.
			RunTimeEvent rte = new RunTimeEvent(ctrl, this);
			rte.setInternal(1111);
			try
			{
				eventsManager.pushRtEvent(rte);
				if (!ctrl.isModifiable())
				{
					eventsManager.validCtrlValue(ctrl.getValue(), ctrl, true);
					// just to get the correct text in case the Ctrl was a LiteralField
					ctrl.getField().updateDisplay();
				}
				else
				{
					eventsManager.validCtrlValue(value_Renamed, ctrl, true);
				}
			}
			finally
			{
				eventsManager.popRtEvent();
			}
		}
		
		internal void  returnToCtrl(Control ctrl)
		{
			// Puts focus back on ctrl and beeps.
			guiManager.setFocus(ctrl);
			guiManager.beep();
		}
		
		private void  processMouseOver(Control ctrl)
		{
			// Mouse over and mouse out only queue internal events 304 and 303; the calling
			// processEvent runs them afterwards.
			RunTimeEvent rte = new RunTimeEvent(ctrl, this);
			rte.setInternal(304);
			eventsManager.addToTail(rte);
		}
		
		private void  processMouseMove(JSeventDetails jsed)
		{
			
			// Handles the pointer moving between controls, or between lines of a repeated control
			// since names are compared too, without separate over and out events. The previous out
			// control returns to 'D' style, and the new control becomes the hover control with 'O'
			// style. Null controls are ignored.
			if (jsed.ctrl == null)
			{
				return ;
			}
			
			if (lastOverCtrl != jsed.ctrl || !lastOverCtrlName.Equals(jsed.ctrlName))
			{
				if (lastOutCtrl != null && lastOutCtrlName != null)
				{
					setLastMouseOutCtrl(lastOutCtrl, lastOutCtrlName);
					processCssStyle(lastOutCtrl, lastOutCtrlName, 'D');
				}
				setLastOverCtrl(jsed.ctrl, jsed.ctrlName);
				processCssStyle(jsed.ctrl, jsed.ctrlName, 'O');
			}
		}
		
		private void  processMouseOut(Control ctrl)
		{
			RunTimeEvent rte = new RunTimeEvent(ctrl, this);
			rte.setInternal(303);
			eventsManager.addToTail(rte);
		}
		
		private void  processClick(System.String value_Renamed, Control ctrl, System.String ctrlName)
		{
			// Null controls return at once. A radio button stays in currClickedRadio while the
			// click runs, for getCurrClickedRadio to read, and is cleared in finally.
			if (ctrl == null)
			{
				return ;
			}
			if (ctrl.getType() == 'R')
			{
				currClickedRadio = ctrl;
			}
			try
			{
				ctrl.getTask().setLastClickedControl(ctrl);
				RunTimeEvent rte;
				int lineNo = getCtrlLine(ctrlName);
				
				// The click is ignored unless property 62 holds for the clicked line.
				if (!ctrl.checkProp(62, true, lineNo))
				{
					return ;
				}
				
				// When focus handling did not accept the control, focus goes back to the last
				// focused control. When it stopped execution on another control, that control's
				// window is made current and the control focused.
				bool requestClick = processFocus(value_Renamed, ctrl, ctrlName);
				
				if (!requestClick)
				{
					guiManager.setFocus(getLastFocusedControl());
				}
				else
				{
					if (eventsManager.stopExecution() && returnToCtrl_Renamed_Field != ctrl)
					{
						setCurrWindow(returnToCtrl_Renamed_Field.getTask().getWinNum());
						guiManager.setFocus(returnToCtrl_Renamed_Field);
						// Saved last parked control to keep track of the focus, due to alter focus in focus event from script
						returnToCtrl_Renamed_Field.getTask().setLastParkedCtrl(returnToCtrl_Renamed_Field);
					}
				}
				
				if (eventsManager.stopExecution())
				{
					return ;
				}
				
				// Event 302 is only queued here; the calling processEvent runs handleEvents
				// afterwards.
				rte = new RunTimeEvent(ctrl, this);
				rte.setInternal(302);
				eventsManager.addToTail(rte);
				
				switch (ctrl.getType())
				{
					
					case 'C': 
					case 'R': 
					case 'S': 
						if (ctrl.getType() == 'C')
						{
							// Check box accepts true and false
							if (value_Renamed.ToUpper().Equals("false".ToUpper()) || value_Renamed.Equals("0"))
							{
								// Check boxes read "false" in any case, or "0", as 0 and anything
								// else as 1: "TRUE" gives 1 and "False" gives 0.
								value_Renamed = "0";
							}
							else
							{
								value_Renamed = "1";
							}
						}
						// For check boxes, radio buttons and 'S' controls, a non-modifiable
						// control gets its old value back instead of being validated.
						if (!ctrl.isModifiable())
						{
							ctrl.restoreOldValue();
						}
						else
						{
							eventsManager.validCtrlValue(value_Renamed, ctrl, true);
						}
						break;
					
				}
				
			}
			finally
			{
				currClickedRadio = null;
			}
		}
		
		internal Control getCurrClickedRadio()
		{
			return currClickedRadio;
		}
		
		private void  processDblClick(System.String value_Renamed, Control ctrl, System.String ctrlName)
		{
			// Uses the same line-based property 62 check as a click, then queues event 301 without
			// any focus handling.
			RunTimeEvent rte;
			int lineNo = getCtrlLine(ctrlName);
			
			if (!ctrl.checkProp(62, true, lineNo))
			{
				return ;
			}
			
			rte = new RunTimeEvent(ctrl, this);
			rte.setInternal(301);
			eventsManager.addToTail(rte);
		}
		
		private void  processKeyDown(Control ctrl, System.String ctrlName, System.String value_Renamed, char modifier, int keyCode)
		{
			
			// The time of the key press is recorded before any other check.
			lastActionTime = ((System.DateTime.Now.Ticks - 621355968000000000L) / 10000);
			
			try
			{
				// Tab with a blank modifier or S sets moveByTab for the length of this call;
				// finally clears it even when handling fails.
				if (keyCode == ConstInterface.KEY_TAB)
				{
					// Fix Bug #538
					if (modifier == ' ' || modifier == 'S')
					{
						setMoveByTab(true);
					}
				}
				// A key on a control other than the last focused one first moves focus to it.
				if (ctrl != getLastFocusedControl())
				{
					processFocus(value_Renamed, ctrl, ctrlName);
				}
				ctrl.refreshPrompt();
				currKbdItem = new KeyboardItem(keyCode, modifier, this);
				// Up and down arrows on 'S' and 'R' controls produce no runtime event.
				if (currKbdItem.equals(KBI_DOWN) || currKbdItem.equals(KBI_UP))
				{
					// for scroller up and DOWN should not be processed
					if (ctrl.getType() == 'S' || ctrl.getType() == 'R')
					{
						return ;
					}
				}
				RunTimeEvent rte = new RunTimeEvent(ctrl, this);
				rte.setSystem(currKbdItem);
				eventsManager.addToTail(rte);
				
				// isSystemEvent is true only while the key's runtime event is handled, so
				// getIsSystemEvent reports it to code running inside that handling.
				try
				{
					isSystemEvent = true;
					eventsManager.handleEvents();
				}
				finally
				{
					isSystemEvent = false;
					// After a stop, the return-to control is recorded as its task's last parked
					// control.
					if (eventsManager.stopExecution())
					{
						returnToCtrl_Renamed_Field.getTask().setLastParkedCtrl(returnToCtrl_Renamed_Field);
					}
				}
				
				// Expression handlers run after each key unless the current window is aborting.
				MGData curMgd = getCurrMGData();
				if (curMgd != null && !curMgd.isAborting())
				{
					processExpressionHandlers();
				}

                writePmToLog("End handling KEYDOWN event. Key code: " + keyCode);
			}
			finally
			{
				setMoveByTab(false);
			}
		}
		
		private void  processKeyUp(JSeventDetails jsed)
		{
			// Runs on the calling thread. Dots in the value become the environment's decimal
			// separator, so "12.5" becomes "12,5" when that separator is a comma. The onkeyup
			// handler is detached, the value written back without raising events, and the caret
			// set one position before where it was read.
			int htmlId = System.Int32.Parse(jsed.ctrl.getHtmlId());
			DOMWndData currWindow = guiManager.getWindowsArrayElement(jsed.winNum);
			System.String sValue = jsed.value_Renamed;
			int caretPos = currWindow.caretPosGet(htmlId) - 1;
			currWindow.detachEvent(htmlId, "onkeyup");
			// decimal separator for user may be , (comma)
			sValue = sValue.Replace('.', getEnvironment().getDecimal());
			// Parameter "false" - to send no events at this point
			currWindow.setCtrlValue(htmlId, sValue, false);
			// fix cursor position to the right place.
			currWindow.caretPosSet(htmlId, caretPos);
		}
		//=======================================================================
		// methods for JS events processing
		
		private void  processLoad(Control ctrl)
		{
			// A load without a control is the page load: window 0 becomes current, the page XML is
			// read and loaded as a client load, and freeWindow is then called for window 0. A load
			// on a repeated image control ('I') only refreshes its form's display with 'C'; other
			// controls are ignored.
			System.String xml;
			int winNum;
			Form form;
			winNum = 0;
			if (ctrl == null)
			{
				setCurrWindow(winNum);
				xml = guiManager.getXML();
				guiManager.writeToStatus(" ");
				initData(xml, winNum, false, false, null, null);
				guiManager.freeWindow(winNum);
			}
			else
			{
				if (ctrl.isRepeatable())
				{
					if (ctrl.getType() == 'I')
					{
						form = ctrl.getForm();
						if (form != null)
						{
							form.refreshDisplay('C');
						}
					}
				}
			}
		}
		
		private void  processUnload(int winNum)
		{
			// Marks the window 'I', which also ends its thread's event loop in Run. Closing window
			// 0 undoes uncommitted changes in every live MGData from the highest index down, sets
			// the GUI manager aborting, queues an unload command and calls the server. Closing
			// another window undoes its own changes and raises non-reversible event 14 on its
			// first task. Nothing of this runs when the window or the GUI manager is already
			// aborting; the MGData tree is deleted in every case.
			MGData mgd = mgDataTab.getMGData(winNum);
			Command cmd;
			if (mgd != null)
			{
				mgd.setUnloadState('I');
				if (!mgd.isAborting() && !guiManager.isAborting())
				{
					if (winNum == 0)
					{
                        // to be executed when user signs off
                        for (int i = mgDataTab.getSize() - 1; i >= 0; i--)
                        {
                            if (mgDataTab.getMGData(i) != null && !mgDataTab.getMGData(i).isAborting())
                            {
                                deleteUncommitedChanges(mgDataTab.getMGData(i));
                            }
                        }
						guiManager.setAborting();
						cmd = Command.createUnloadCommand(this);
						mgd.getServerCmdsTab().addCmd(cmd);
						server.callAppServer(false);
					}
					else
					{
                        deleteUncommitedChanges(mgd);
						// Should process unload only if destruction of the son was initiated from console
						eventsManager.handleNonReversibleEvent(mgd.getFirstTask(), 14);
					}
				}
			}
			// deletes only mgdata that is responsible for form, to support many mgdatas for one form
			mgDataTab.deleteMGDataTree(winNum, false);
		}
		
		private void  processHelp(Control ctrl, MGData mgd)
		{
			// Event 156 is raised for the control unless F1 was pressed; with F1 pressed, help is
			// only marked as served.
			if (ctrl != null)
			{
				if (!mgd.F1pressed())
				{
					eventsManager.handleInternalEvent(ctrl, 156);
				}
			}
			if (mgd.F1pressed())
			{
				guiManager.setHelpServed();
			}
		}
		
		private void  processMouseWheel(Control ctrl, System.String val)
		{
			// Scroll Up\Down processing
			int scrollDelta = System.Int32.Parse(val);
			// The delta becomes one scroll event per started step of 120 in its direction, on
			// repeated controls and type 'A' but never on 'S'. For example, 240 gives two events
			// 64, 100 gives one, -120 gives one event 65, and 0 gives none. setMagicEvent(true)
			// follows on any such control, even when no event was raised.
			int direction = scrollDelta > 0?1:- 1;
            const int _WHEEL_DELTA = 120; // 120 ticks are the minimal mouse wheel rotation
            
            if (ctrl != null)
			{
                // wheel also for grid column
                if (ctrl.isRepeatable() || (ctrl.getType() == 'A'))
				{
					// make many events with the same speed as when you use the scroll
                    if (ctrl.getType() != 'S')
                    {
                        for (; scrollDelta * direction > 0; scrollDelta -= _WHEEL_DELTA * direction)
                        {
                            if (direction > 0)
                            {
                                eventsManager.handleInternalEvent(ctrl, 64);
                            }
                            else
                            {
                                eventsManager.handleInternalEvent(ctrl, 65);
                            }
                        }
                        // refresh all the display records
                        guiManager.setMagicEvent(true);
                    }
				}
			}
		}
		
		private void  processTimer(System.String value_Renamed, int wndNum, String source)
		{
			
			MGData mgd;
			
			// Ends quietly when the table, the window's MGData or its task table is missing.
			if (mgDataTab != null)
			{
				// check if mgd is null, because of the following scenario;
				// connection to the server is lost, and checkServer method tries to wait for an interval of x seconds
				// in a loop of 15 times, (x*15). at the same time, if the user clicks anywhere outside the browser window,
				// the browser shifts its focus from the process in which the thread is running, to the notepad (or whereever the user has clicked)
				// the effect is that the thread's execution will stop, but the JS timer event would fire another instance of the thread from ClientManager.
				// when checkServer has timed out, the execution of these two threads crashes due to alot of inconsistency, and the mgdata is set to null.
				mgd = mgDataTab.getMGData(wndNum);
				
				if (mgd == null || mgd.getTaskTab() == null)
				{
					return ;
				}
			}
			else
			{
				return ;
			}
			
			// The value carries the interval. The timer event uses the current window's last
			// focused control, and its task as creator. The idle timer runs only the expression
			// handlers; any other timer runs the window's timer handlers with this event.
			int interval = System.Int32.Parse(value_Renamed);
			RunTimeEvent rte = new RunTimeEvent(getLastFocusedControl(), this);
			rte.setTimer(interval, wndNum);
			rte.setMainPrgCreator(rte.getTask());
			
			if (source != null && source.Equals("idle"))
			{
				processExpressionHandlers();
				return ;
			}
			
			eventsManager.handleEvents(mgd.getTimerHandlers(), rte);
		}
		
		private void  processExpressionHandlers()
		{
			// One expression event, built on the last focused control, is passed to the expression
			// handlers of every MGData that is present and not aborting, in index order.
			int i;
			MGData mgd;
			RunTimeEvent rte = new RunTimeEvent(getLastFocusedControl(), this);
			rte.setExpression(null);
			rte.setMainPrgCreator(rte.getTask());
			
			for (i = 0; i < mgDataTab.getSize(); i++)
			{
				mgd = mgDataTab.getMGData(i);
				if (mgd != null && !mgd.isAborting())
				{
					eventsManager.handleEvents(mgd.getExpHandlers(), rte);
				}
			}
		}
		
		private void  processNavigation(int action)
		{
			// VCR actions 1 to 6 map to internal events 72, 66, 64, 65, 67 and 73; an unknown
			// action is logged and nothing is queued. After the event runs, focus returns to the
			// last focused control.
			RunTimeEvent rte = new RunTimeEvent(getLastFocusedControl(), this);
			switch (action)
			{
				
				case 1: 
					rte.setInternal(72);
					break;
				
				case 2: 
					rte.setInternal(66);
					break;
				
				case 3: 
					rte.setInternal(64);
					break;
				
				case 4: 
					rte.setInternal(65);
					break;
				
				case 5: 
					rte.setInternal(67);
					break;
				
				case 6: 
					rte.setInternal(73);
					break;
				
				default: 
					writeErrorToLog("in ClientManager.processNavigation() undefined action: " + action);
					return ;
				
			}
			
			eventsManager.addToTail(rte);
			eventsManager.handleEvents();
			
			returnFocus();
		}
		
		private void  processEdit(int action)
		{
			// Ignored when the focused control's task is in mode 'E'. Actions 1 to 3 map to events
			// 37, 36 and 33; any other action is logged and nothing is queued.
			RunTimeEvent rte;
			Control curCtrl = getLastFocusedControl();
			
			rte = new RunTimeEvent(curCtrl, this);
			Task task = rte.getTask();
			
			if (task.getMode() == 'E')
			{
				return ;
			}
			
			switch (action)
			{
				
				case 1: 
					rte.setInternal(37);
					break;
				
				case 2: 
					rte.setInternal(36);
					break;
				
				case 3: 
					rte.setInternal(33);
					break;
				
				default: 
					writeErrorToLog("in ClientManager.processEdit() undefined action: " + action);
					return ;
				
			}
			
			eventsManager.addToTail(rte);
			eventsManager.handleEvents();
		}
		
		private void  processCancelExit(int action)
		{
			// Cancel, exit and quit map to events 33, 14 and 393 on the last focused control, and
			// the event is handled at once.
			RunTimeEvent rte;
			Control curCtrl = getLastFocusedControl();
			
			rte = new RunTimeEvent(curCtrl, this);
			Task task = rte.getTask();
			
			switch (action)
			{
				
				case FF_CANCEL: 
					rte.setInternal(33);
					break;
				
				case FF_EXIT: 
					rte.setInternal(14);
					break;
				
				case FF_QUIT: 
					rte.setInternal(393);
					break;
				
				default: 
					writeErrorToLog("in ClientManager.processCancelExit() undefined action: " + action);
					return ;
				
			}
			
			eventsManager.addToTail(rte);
			eventsManager.handleEvents();
		}
		
		private void  processExternal(Control ctrl, System.String[] val)
		{
			// External calls queue event 377 carrying the parameter values; processEvent runs it
			// afterwards.
			RunTimeEvent rte = new RunTimeEvent(ctrl, this);
			
			rte.setInternal(377);
			rte.setParamVals(val);
			eventsManager.addToTail(rte);
		}
		
		// support external call for stand alone program
		private void  processStandAlone(Control ctrl, System.String val)
		{
			// Reads the program name after PRG= or, failing that, PRGNAME=, found ignoring case
			// and read up to the next & or the end, keeping the original case:
			// "x?prgname=Orders&y=1" gives "Orders". With neither key nothing happens. Otherwise a
			// stand-alone command for the first main program's task is queued on window 0's server
			// commands, and a window is opened for it.
			String mgStandAlonePrgName;
			Task dummyTask = getMgDataTab().getMainProgByCtlIdx(getEventsManager().getCompMainPrgTab().getCtlIdx(0));
			CommandsTable cmdTab = mgDataTab.getMGData(0).getServerCmdsTab();
			String val_Upper = val.ToUpper();
			int prgStart = val_Upper.IndexOf("PRG=");
			if (prgStart < 0)
			{
				prgStart = val_Upper.IndexOf("PRGNAME=");
			}
			
			if (prgStart < 0)
			{
				return ;
			}
			prgStart = val_Upper.IndexOf('=', prgStart) + 1;
			int prgEnd = val_Upper.IndexOf('&', prgStart);
			if (prgEnd < 0)
				prgEnd = val_Upper.Length;
			mgStandAlonePrgName = val.Substring(prgStart, (prgEnd) - (prgStart));
			Command cmd = Command.createStandAloneCmd(dummyTask.getTaskId(), mgStandAlonePrgName, this);
			cmdTab.addCmd(cmd);
			guiManager.openWin(dummyTask, null, null, null, false, true);
		}
		
		private void  processResize(Control ctrl)
		{
			// Only type 'A' controls with property 216 react, by selecting the row of the control
			// returned by getControlFromTable.
			if (ctrl != null)
			{
				if (ctrl.getType() == 'A')
				{
					if (ctrl.checkProp(216, true))
					{
						Control resizeCtrl = ctrl.getControlFromTable();
						if (resizeCtrl != null)
						{
							guiManager.selectRow(resizeCtrl);
						}
					}
				}
			}
		}
		
		private void  returnFocus()
		{
			Control ctrl = getLastFocusedControl();
			if (ctrl != null)
			{
				guiManager.setFocus(ctrl);
			}
		}
		
		//=======================================================================
		// get the current window index from the application
		public virtual void  setCurrWindow(int numberWnd)
		{
			// Does nothing before init has created the GUI manager.
			if (guiManager != null)
			{
				guiManager.setCurrWnd(numberWnd);
			}
		}
		
		internal MGData getCurrMGData()
		{
			return mgDataTab.getCurrMGData();
		}
		
		internal Control getLastFocusedControl()
		{
			// Uses the GUI manager's current window, or window 0 before init.
			int winNum = 0;
			if (guiManager != null)
			{
				winNum = guiManager.getCurrWnd();
			}
			return lastFocusedControls.getCtrl(winNum);
		}
		
		internal Control getLastFocusedControl(int winNum)
		{
			return lastFocusedControls.getCtrl(winNum);
		}

        public virtual void  saveClickCoordinates(System.String number, int numberWnd, int clientX, int clientY, int offsetX, int offsetY)
		{
			// The coordinates are always saved. The control number and window are saved only when
			// the number parses; otherwise both become 0, and a bad number is also logged.
			LastCoord[0] = clientX;
			LastCoord[1] = clientY;
			LastCoord[2] = offsetX;
			LastCoord[3] = offsetY;
			if (number != null && number.Length > 0)
			{
				try
				{
					CtrlHitId = System.Int32.Parse(number);
					CtrlHitIdWnd = numberWnd;
				}
				catch (System.FormatException)
				{
					writeErrorToLog("in ClientManager.saveClickCoordinates() bad coordinates");
					CtrlHitId = CtrlHitIdWnd = 0;
				}
			}
			else
			{
				CtrlHitId = CtrlHitIdWnd = 0;
			}
		}
		
		protected internal virtual int getClickProp(int index)
		{
			// Index 0 to 3 reads LastCoord, 4 the clicked control number and 5 its window; any
			// other index throws ApplicationException.
			if (index >= 0 && index < 4)
			{
				return LastCoord[index];
			}
			else if (index == 4)
			{
				return CtrlHitId;
			}
			else if (index == 5)
			{
				return CtrlHitIdWnd;
			}
			else
			{
				throw new System.ApplicationException("in ClientManager.getClickProp() illegal index: " + index);
			}
		}
		
		protected internal virtual long getLastActionTime()
		{
			return lastActionTime;
		}
		
		internal MGDataTable getMgDataTab()
		{
			return mgDataTab;
		}
		
		protected internal static void  MGassert(bool trueCond, System.String msg)
		{
			// Throws ApplicationException carrying msg when the condition is false.
			if (!trueCond)
			{
				throw new System.ApplicationException(msg);
			}
		}
		
		internal Control getCurrCtrl()
		{
			return currCtrl;
		}
		
		private void  processAbortError(System.ApplicationException e)
		{
            // Final handling of an ApplicationException: it is recorded, window 0 is made current,
            // and the stack trace is written to standard error. A message that does not already
            // start with <HTML (any case) is shown in a message box and wrapped in a small HTML
            // page with a heading and a paragraph; an HTML message is passed on as it is. The GUI
            // manager then beeps and aborts with that text. A null message is replaced by the
            // exception's type name.
            string exceptionMessage = e.Message;

            errorsLog.Add(e.ToString());
            errorsLog.Add(e.StackTrace);

            setCurrWindow(0);
            SupportClass.WriteStackTrace(e, Console.Error);
            if (exceptionMessage == null)
            {
                exceptionMessage = e.GetType().FullName;
            }
            String finalMessage;
            // situation of previous matl version
            if (exceptionMessage.Length < 5 || !exceptionMessage.Substring(0, 5).ToUpper().Equals(("<HTML").ToUpper()))
            {
                finalMessage = "<HTML>";
                finalMessage += "<H1>Magic's Browser Client Internal Error:</H1>";
                finalMessage += "<P>" + exceptionMessage + "</P>";
                finalMessage += "</HTML>";
                guiManager.writeToMessageBox(exceptionMessage);
            }
            else
            {
                finalMessage = exceptionMessage;
            }

            guiManager.beep();
			guiManager.abort(finalMessage, false, false, null);
		}
		
		public void  printConsole(String msg)
		{
			// Writes without any level check, opening the log just for this line when none is
			// open; if it cannot be opened, the message is dropped.
			bool lastLogger = false;
			if (logWriter == null)
			{
				lastLogger = true;
				openLogFile();
			}
			// a log file that cannot be opened takes nothing
			if (logWriter == null)
				return;
			logWriter.WriteLine(msg);
			logWriter.Flush();
			if (lastLogger)
			{
				logWriter.Close();
				logWriter = null;
			}
		}
		
		internal void  setLastFocusedCtrl(Control ctrl)
		{
			// The slot is the window number of the control's task.
			int winNum = ctrl.getTask().getWinNum();
			lastFocusedControls.setControlAt(ctrl, winNum);
		}
		
		protected internal virtual bool serverStarted()
		{
			return serverStarted_Renamed_Field;
		}
		
		protected internal virtual void  startServer()
		{
			// The flag is set before server.init, so a failing init is not attempted again.
			if (!serverStarted_Renamed_Field)
			{
				serverStarted_Renamed_Field = true; // do not start the server again
				server.init(isIE, (IHTMLDocument2) container);
			}
		}
		
		protected internal virtual bool getIsSystemEvent()
		{
			return isSystemEvent;
		}
		
		protected internal virtual void  modalWinsStackPush(int winNum)
		{
			modalWinsStack.Push(winNum);
		}
		
		protected internal virtual int modalWinsStackPop()
		{
			// Returns -1 when the stack is empty.
			System.Object winNumOb = null;
			int winNum = - 1;
			
			if (modalWinsStack.Count != 0)
			{
				winNumOb = modalWinsStack.Pop();
			}
			
			if (winNumOb != null)
			{
				winNum = (System.Int32) winNumOb;
			}
			
			return winNum;
		}
		
		protected internal virtual int modalWinsStackPeek()
		{
			System.Object winNumOb = null;
			int winNum = - 1;
			
			if (modalWinsStack.Count != 0)
			{
				winNumOb = modalWinsStack.Peek();
			}
			
			if (winNumOb != null)
			{
				winNum = (System.Int32) winNumOb;
			}
			
			return winNum;
		}
		
		protected internal virtual bool isScrambled()
		{
			return scrambled;
		}
		
		protected internal virtual void  setScramble()
		{
			scrambled = true;
		}

        private void setLastOverCtrl(Control ctrl, String ctrlName)
        {
            lastOverCtrl = ctrl;
            lastOverCtrlName = ctrlName;
        }

        private void setLastMouseOutCtrl(Control ctrl, String ctrlName)
        {
            lastOutCtrl = ctrl;
            lastOutCtrlName = ctrlName;
        }

        private void processCssStyle(Control ctrl, String ctrlName, char state)
        {
            // Applies the class and style CSS properties for a state to the control: callers pass
            // 'O' on mouse over, 'W' on mouse down and 'D' on mouse out. Repeated controls use the
            // line taken from their name and get their row selected after a change. Null or
            // unnamed controls are skipped.
            bool isClass = false;
            bool isStyle = false;
            bool rptble = false;
            int line = 0;

            if (ctrl == null || ctrlName == null || ctrlName.Length == 0)
            {
                return;
            }
            rptble = ctrl.isRepeatable();
            if (rptble)
            {
                line = getCtrlLine(ctrlName);
            }
            isClass = ctrl.hasCSSPropClass();
            isStyle = ctrl.hasCSSPropStyle();

            if (isClass)
            {
                Property newCSSClassProp = getCSSProp(ctrl, state, true);
                ctrl.refreshPropCSS(newCSSClassProp, line);
            }

            if (isStyle)
            {
                Property newCSSStyleProp = getCSSProp(ctrl, state, false);
                ctrl.refreshPropCSS(newCSSStyleProp, line);
            }

            if (isClass || isStyle)
            {
                if (rptble)
                {
                    guiManager.selectRow(ctrl);
                }
            }
        }

        private Property getCSSProp(Control ctrl, char state, bool isClass)
        {
            // Property codes by state: 'O' uses 262 or 265, 'W' 263 or 266, anything else 261 or
            // 264, the first of each pair for class and the second for style. A missing state
            // property falls back to 261 or 264, so a control that has only the default entry
            // keeps it in every state.
            int propCode;
            Property prop;
            switch (state)
            {
                case 'O':
                    propCode = isClass ? 262 : 265;
                    break;
                case 'W':
                    propCode = isClass ? 263 : 266;
                    break;
                default:
                    propCode = isClass ? 261 : 264;
                    break;
            }
            // fall back to the default css property when the state property is missing
            prop = ctrl.getProp(propCode);
            if (prop == null)
            {
                prop = isClass ? ctrl.getProp(261) : ctrl.getProp(264);
            }
            return prop;
        }

        internal KeyboardItem getCurrKbdItm()
        {
            return currKbdItem;
        }

        internal void setNextParkedCtrl(Control ctrl)
        {
            nextParkedCtrl = ctrl;
        }

        internal Control getNextParkedCtrl()
        {
            return nextParkedCtrl;
        }

        internal JSeventDetails getMouseDownJsed()
        {
            return mouseDownJsed;
        }

        protected internal virtual bool logGuiMsgs()
        {
            return logLevel >= LL_GUI;
        }

        // means that OpenWindow callback timer is executed
        private bool isOpenWinTimer(JSeventDetails jsed)
        {
            // True only for TIMER events whose value equals OPENWIN_TIMER_STR.
            return jsed.type != null && jsed.value_Renamed != null && jsed.type.Equals(ConstInterface.TIMER) && jsed.value_Renamed.Equals(ConstInterface.OPENWIN_TIMER_STR);
        }

        protected internal void resetInJsLoop()
        {
            // Runs the late commands in the order they were added, each against its own window,
            // then clears them and lowers inJsLoop.
            for (int i = 0; i < lateCmd.Count; i += 2)
            {
                int winNum = (System.Int32)lateCmd[i];
                GUICommands cmd = (GUICommands)lateCmd[i + 1];
                DOMWndData win = guiManager.getWindowsArrayElement(winNum);
                cmd.execCs(win);
            }
            lateCmd.Clear();
            inJsLoop = false;
        }

        protected internal bool getInJsLoop()
        {
            return inJsLoop;
        }

        internal virtual void addLateCmd(int winNum, GUICommands cmd)
        {
            lateCmd.Add(winNum);
            lateCmd.Add(cmd);
        }

        protected internal virtual bool mainWinRefreshed()
        {
            return (mainWinRefreshed_Renamed_Field == MAIN_REFRESHED_YES);
        }

        private bool inited()
        {
            String contextId = eventsManager.getContextId();
            return inited_Renamed_Field.ContainsKey(contextId);
        }

        private void setInited()
        {
            String contextId = eventsManager.getContextId();
            //processing multimple refreshes like menu and main after close to allow change in mode
            //so do not reset init yeat as it is needed for other pending refreshes
            if (mainWinRefreshed_Renamed_Field != MAIN_REFRESHED_YES)
            {
                // Hashtable.Add throws on a key that is already present; Run calls this only after
                // inited() returned false.
                inited_Renamed_Field.Add(contextId, contextId);
            }
        }

        protected internal virtual void resetInited()
        {
            String contextId = eventsManager.getContextId();
            // Removing a missing key is allowed by Hashtable. The refresh state set here has the
            // same value as MAIN_REFRESHED_YES.
            inited_Renamed_Field.Remove(contextId);
            mainWinRefreshed_Renamed_Field = MAIN_REFRESHED_RESETED;
        }

        public virtual System.String getMessageString(int msgId)
        {
            System.String retMsg = "";
            System.String errMsg;
            XmlElement node = null;
            try
            {
                // Loaded on first use from the XML island "XMLMsg": the text of the second
                // returned string between the encrypted-island open and close markers is parsed as
                // XML. Messages are then found by id with GetElementById, which only finds
                // elements whose attributes the document's DTD declares as ID; a missing id gives
                // an empty string. Any failure returns a fixed text asking to verify the
                // installation.
                if (errMsgTable == null)
                {
                    System.String[] retVal = guiManager.getXMLIslandData(0, 0, "XMLMsg", false);
                    int i = retVal[1].IndexOf(ConstInterface.XML_ISLAND_ENCRY_CLOSE);
                    errMsg = retVal[1].Substring(ConstInterface.XML_ISLAND_ENCRY_OPEN.Length, (i) - (ConstInterface.XML_ISLAND_ENCRY_OPEN.Length));
                    errMsgTable = new XmlDocument();
                    errMsgTable.LoadXml(errMsg);
                }
                retMsg = "";
                node = errMsgTable.GetElementById("" + msgId);
                if (node != null)
                {
                    retMsg = node.InnerText;
                    retMsg = retMsg.Trim();
                }
            }
            catch (SystemException e)
            {
                retMsg = "Could not access language file. Please verify installation";
                SupportClass.WriteStackTrace(e, Console.Error);
            }
            catch
            {
                retMsg = "Could not access language file. Please verify installation";
            }
            return retMsg;
        }

        private void processSpecialControls(JSeventDetails jsed)
        {
            try
            {
                // Styling path for the controls that processEvent sends here. Pending GUI script
                // commands run in finally whatever happens.
                String type = jsed.type;
                if ((type.Equals(ConstInterface.MOUSEOVER)))
                {
                    setLastOverCtrl(jsed.ctrl, jsed.ctrlName);
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'O');
                }
                else if (type.Equals(ConstInterface.MOUSEOUT))
                {
                    setLastMouseOutCtrl(jsed.ctrl, jsed.ctrlName);
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'D');
                }
                else if (type.Equals(ConstInterface.MOUSEDOWN))
                {
                    processCssStyle(jsed.ctrl, jsed.ctrlName, 'W');
                }
                else if (type.Equals(ConstInterface.MOUSEUP))
                {
                    if (jsed.ctrl == lastOverCtrl && jsed.ctrlName.Equals(lastOverCtrlName))
                    {
                        processCssStyle(jsed.ctrl, jsed.ctrlName, 'O');
                    }
                }
            }
            finally
            {
                // execute pending GUI commands
                guiManager.execJSqueue();
            }
        }

        protected internal virtual bool isServerAccess()
        {
            return serverAccessFlag;
        }

        // undo operations client side on exit when data cannot be saved on the server
        private void deleteUncommitedChanges(MGData mgd)
        {
            // Works on the first task's current record. When the transaction failed for 'O', a
            // new, modified insert that also failed for 'P' is switched to delete mode and marked
            // modified. An update of an existing record has its edit cancelled but keeps the
            // modified-field flags copied from a replica taken just before, and is marked
            // modified. Without that failure, a new insert simply has its edit cancelled, and
            // records in other states are left alone.
            Task task = mgd.getFirstTask();
            DataView dv = task.getDataView();
            Record rec = dv.getCurrRec();
            if (rec != null && task.transactionFailed('O'))
            {
                if (rec.getMode() == 'i' && rec.isNewRec() && task.transactionFailed('P'))
                {
                    if (rec.modified())
                    {
                        rec.clearMode();
                        rec.setMode('d');
                        dv.addCurrToModified();
                    }
                }
                else if (rec.getMode() == 'u' && (!rec.isNewRec()))
                {
                    Record oldRec = rec.replicate();
                    dv.cancelEdit();
                    rec.copyCrsrModifiedFlags(oldRec); // copy data modified ind
                    dv.addCurrToModified();
                }
            }
            else
            {
                if (rec != null && rec.getMode() == 'i' && rec.isNewRec())
                {
                    dv.cancelEdit();
                }
            }
        }

        protected internal virtual void addTaskNotStartCount(int i)
        {
            taskNotStartCount += i;
        }

        protected internal virtual int tasksNotStarted()
        {
            return taskNotStartCount;
        }

        protected internal virtual void clean(int index)
        {
            // Drops the per-window state for window index: its last focused control, and any hover
            // or mouse-out control whose MGData has that id.
            if (lastFocusedControls != null)
            {
                lastFocusedControls.deleteControlAt(index);
            }
            if (lastOutCtrl != null)
            {
                if (lastOutCtrl.getTask().getMGData().getId() == index)
                {
                    lastOutCtrl = null;
                }
            }
            if (lastOverCtrl != null)
            {
                if (lastOverCtrl.getTask().getMGData().getId() == index)
                {
                    lastOverCtrl = null;
                }
            }
        }

        protected internal DcValues getEmptyChoice()
        {
            return emptyChoice;
        }

        private String waitTillEOW(int winNum)
        {
            // Only the first caller proceeds; any other gets PROCESS_EVENT_EXIT at once. The
            // caller holds processEventLock from the public processEvent, which is released here
            // so window threads and other callers can work, and taken again before returning so
            // that method's finally can exit it. The loop waits on waitForEOWOrCmd while work is
            // pending and runs the window's GUI commands after every wake-up, including one last
            // pass once end of work is seen.
            if (testAndSetAlreadyHandlingEvent())
            {

                System.Threading.Monitor.Exit(processEventLock);

                bool endOfWork;
                do
                {
                    endOfWork = peekEndOfWork();
                    if (!endOfWork)
                    {
                        // Wait until some thread signals EndOfWork or OpenWin has been staged.
                        waitForEOWOrCmd.startWait(-1);
                    }
                    executeGuiCommands(winNum);
                }
                while (!endOfWork);

                System.Threading.Monitor.Enter(processEventLock);

                resetAlreadyHandlingEvent();

                return ConstInterface.PROCESS_EVENT_OK;
            }

            return ConstInterface.PROCESS_EVENT_EXIT;
        }

        private bool testAndSetAlreadyHandlingEvent()
        {
            // Sets the flag and returns true only when it was clear; lock(this) makes the test and
            // the set one step.
            bool ret;
            lock (this)
            {
                ret = false;
                if (!alreadyHandlingEvent)
                {
                    alreadyHandlingEvent = true;
                    ret = true;
                }
            }
            return ret;
        }

        private void resetAlreadyHandlingEvent()
        {
            lock (this)
            {
                alreadyHandlingEvent = false;
            }
        }

        protected internal virtual void signalEOW()
        {
            waitForEOWOrCmd.signal();
        }

        protected internal virtual void clearEOW()
        {
            waitForEOWOrCmd.clear();
        }

        protected internal string GetStackTrace()
        {
            // Concatenates the text of every frame of the current call stack, captured with file
            // information requested, with no separator between frames.
            StringBuilder stackText = new StringBuilder();
            StackTrace stackTrace = new StackTrace(true);
            int frameCount = stackTrace.FrameCount;
            for (int i = 0; i < frameCount; i++)
            {
                StackFrame frame = stackTrace.GetFrame(i);
                stackText.Append(frame.ToString());
            }
            return stackText.ToString();
        }

        protected internal bool isAstra()
        {
            return astraRecord;
        }

        [DispId(0)]
        public bool MGEventProcessing(IHTMLEventObj evt)
        {
            // Default dispatch member for browser events. Event types outside the discardable list
            // are forced through. Any other event passes only when no timer is running, and focus
            // and mouse out, move and over are still refused while a window is being opened or the
            // engine is busy. A passing event marks a non-timer run until finally; the result,
            // also stored in returnValue, is the event processor's answer when it runs, and
            // otherwise true for forced events or the pass decision.
            bool force = false;
            bool pass = false;

            force = evt != null && evt.type != null && (!isDiscardable(evt.type));
            long start = DateTime.Now.Ticks;
            writeGuiToLog("accepted event (" + start + ")-------> " + (evt == null || evt.type == null ? "null" : evt.type));

            {
                bool val;
                try
                {
                    lock (whoIsRunning)
                    {
                        if (!force && !(whoIsRunning.Equals(TIMER_EVENT_RUNNING)))
                        {
                            if (evt != null
                                && (guiManager.getOpenWinState() != 'N' || !(eventsManager.getEndOfWork()))
                                && (evt.type.Equals(ConstInterface.FOCUS) || evt.type.Equals(ConstInterface.MOUSEOUT) || evt.type.Equals(ConstInterface.MOUSEMOVE) || evt.type.Equals(ConstInterface.MOUSEOVER)))
                            {
                                pass = false;
                            }
                            else
                            {
                                whoIsRunning = NON_TIMER_EVENT_RUNNING;
                                pass = true;
                            }
                        }
                    }
                    if (force || pass)
                    {
                        if (eventProcessor != null)
                        {
                            val = eventProcessor.MGEventProcessing(evt);
                            if (evt != null)
                            {
                                evt.returnValue = val;
                            }
                            return val;
                        }
                    }
                }
                finally
                {
                    writeGuiToLog("finished event (" + start + ")-------> " + (evt == null || evt.type == null ? "null" : evt.type) + ". forceEvent = " + (force) + ". passEvent = " + (pass));
                    if (pass)
                    {
                        lock (whoIsRunning)
                        {
                            whoIsRunning = NO_ONE_RUNNING;
                        }
                    }
                }
                if (evt != null)
                {
                    evt.returnValue = (force) ? true : pass;
                }
                return force ? true : pass;
            }
        }

        private bool isDiscardable(System.String eventType)
        {
            // Types in this list may be refused while the client is busy; any other type, such as
            // change, load or unload, is forced through by MGEventProcessing.
            return (eventType.Equals(ConstInterface.MOUSEMOVE) || eventType.Equals(ConstInterface.MOUSEOVER) || eventType.Equals(ConstInterface.MOUSEOUT) || eventType.Equals(ConstInterface.KEYDOWN) || eventType.Equals(ConstInterface.KEYUP) || eventType.Equals(ConstInterface.HELP) || eventType.Equals(ConstInterface.MOUSEWHEEL) || eventType.Equals(ConstInterface.TIMER) || eventType.Equals(ConstInterface.RESIZE) || eventType.Equals(ConstInterface.MOUSEDOWN) || eventType.Equals(ConstInterface.MOUSEUP) || eventType.Equals(ConstInterface.CLICK) || eventType.Equals(ConstInterface.FOCUS) || eventType.Equals(ConstInterface.DBLCLICK) || eventType.Equals(ConstInterface.MOVE));
        }

        public bool processExternalEvent(String parameters, int noOfParams, int winNum)
        {
            // Forwards to the event processor as an EXTERNAL event, passing the parameter string,
            // their count and the window as strings; returns true when no event processor exists.
            if (eventProcessor != null)
            {
                return eventProcessor.callProcessEvent(EXTERNAL, null, parameters, "" + noOfParams, null, "" + winNum, ' ', null, winNum);
            }
            return true;
        }

        public void runTimer(int seconds, bool isIdleTimer, int numberWnd)
        {
            bool force = false;
            bool pass = false;
            
			// Forced while a window is being opened or for the open-window timer interval.
			// Otherwise a timer runs only when no non-timer event is running, and marks a timer
			// run until finally. A timer that is neither forced nor passed is dropped without
			// notice.
			force = guiManager.getOpenWinState() != 'N'
                     || seconds == ConstInterface.OPENWIN_TIMER;
            

            long start;
            start = DateTime.Now.Ticks;
            writeGuiToLog("accepted event (" + start + ")-------> TIMER. Secs = " + seconds + ". IsIdle = " + isIdleTimer);
            try
            {
                lock (whoIsRunning)
                {
                    if (!force && !(whoIsRunning.Equals(NON_TIMER_EVENT_RUNNING)))
                    {
                        whoIsRunning = TIMER_EVENT_RUNNING;
                        pass = true;
                    }
                }
                if (force || pass)
                {
                    if (eventProcessor != null)
                    {
                        eventProcessor.runTimer(seconds, isIdleTimer, numberWnd);
                    }
                }
            }
            finally
            {
                writeGuiToLog("finished event (" + start + ")-------> TIMER. Secs = " + seconds + ". IsIdle = " + isIdleTimer);
                if (pass)
                {
                    lock (whoIsRunning)
                    {
                        whoIsRunning = NO_ONE_RUNNING;
                    }
                }
            }
        }

        public void setInOpenWinVal(bool newVal)
        {
            guiManager.setInOpenWinVal(newVal);
        }

        // Called by the js code
        public mshtml.IHTMLWindow2 getWindowsArrayElement(int winNum)
        {
            DOMWndData win = guiManager.getWindowsArrayElement(winNum);
            if (win != null)
            {
                // Returns null when the window slot is empty.
                return win.getWinRef();
            }
            return null;
        }

        // Called by the js code
        public void setWindowsArrayElement(int winNum, Object wnd)
        {
            // A window object updates the reference of an existing slot, and nothing happens when
            // there is no slot. Null or any non-window object clears the slot.
            mshtml.IHTMLWindow2 htmlWnd = wnd as mshtml.IHTMLWindow2;
            if (htmlWnd != null)
            {
                DOMWndData domWndData = guiManager.getWindowsArrayElement(winNum);
                if (domWndData != null)
                {
                    domWndData.setWinRef(htmlWnd);
                    return;
                }
            }
            else
            {
                // null value should get here, cause of windowsArray elements to be null
                guiManager.setWindowsArrayElement(winNum, null);
            }
        }

        // Called by the js code
        public int getWindowsArraySize()
        {
            return guiManager.getWindowsArraySize();
        }

        protected internal IOleContainer getContainer()
        {
            return container;
        }

        // only one thread can be open at any given moment
        public void callBatchOpenWin(mshtml.IHTMLWindow2 target, System.String url)
        {
            // Only one batch window at a time: while one is recorded, further calls return at
            // once, and nothing here clears it. The STANDALONE event is retried while the event
            // processor reports false, up to 30 more times, with a pause of 10000 ticks (one
            // millisecond) between tries; exceptions during a retry are ignored.
            if (guiManager.getBatchStandAloneWin() != null)
            {
                return;
            }
            guiManager.setBatchStandAloneWin(target);
            guiManager.setBatchStandAloneURL(url);
            int count = 0;
            bool ret = eventProcessor.callProcessEvent(STANDALONE, null, url, "" + 0, null, "" + 0, ' ', null, 0);
            while (!ret && count < 30)
            {
                count++;
                try
                {
                    Thread.Sleep(new TimeSpan(10000L));
                    ret = eventProcessor.callProcessEvent(STANDALONE, null, url, "" + 0, null, "" + 0, ' ', null, 0);
                }
                catch
                {
                }
            }
        }

        // months & days localization
        public String[] getLocalMonths()
        {
            String months;
            int i;
            int len = DATE_MONTH_HEB_LEN;
            // Filled once, on the first call, and reused afterwards. Slot 0 always takes the
            // built-in entry; slots 1 to 12 are cut from the message string in 10-character
            // pieces, and the piece that reaches the end of the string takes the rest, padded with
            // spaces. A 120-character string gives 12 exact pieces, the last of them taken by
            // Substring(110).
            if (localMonths[0] == null)
            {
                months = getMessageString(MsgInterface.DATEHEB_MONTH_STR);
                months = getMessageString(MsgInterface.MONTHS_PTR);
                len = DATE_MONTH_LEN;
                if (months != null)
                {
                    localMonths[0] = PICInterface.date_month_str[0];
                    for (i = 1; i < localMonths.GetLength(0); i++)
                    {
                        if (i* len >= months.Length)
                        {
                            localMonths[i] = months.Substring((i - 1) * len);
                            if (localMonths[i].Length < len)
                            {
                                localMonths[i] = localMonths[i] + new String(' ', len - localMonths[i].Length);
                            }
                        }
                        else
                        {
                            localMonths[i] = months.Substring((i - 1) * len, len);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < localMonths.GetLength(0); i++)
                    {
                        localMonths[i] = PICInterface.date_month_str[i];
                    }
                }
            }
            return localMonths;
        }

        public String[] getLocalDays()
        {
            String days;
            int i;
            int len = DATE_DOW_HEB_LEN;
            // Same scheme as getLocalMonths, with day slots 1 to 7 of 10 characters each, so a
            // 70-character string gives seven exact pieces.
            if (localDays[0] == null)
            {
                days = getMessageString(MsgInterface.DATEHEB_DOW_STR);
                days = getMessageString(MsgInterface.DAYS_PTR);
                len = DATE_DOW_LEN;
                if (days != null)
                {
                    localDays[0] = PICInterface.date_dow_str[0];
                    for (i = 1; i < localDays.GetLength(0); i++)
                    {
                        if (i * len >= days.Length)
                        {
                            localDays[i] = days.Substring((i - 1) * len);
                            if (localDays[i].Length < len)
                            {
                                localDays[i] = localDays[i] + new String(' ', len - localDays[i].Length);
                            }
                        }
                        else
                        {
                            localDays[i] = days.Substring((i - 1) * len, len);
                        }
                    }
                }
                else
                {
                    for (i = 0; i < localDays.GetLength(0); i++)
                    {
                        localDays[i] = PICInterface.date_dow_str[i];
                    }
                }
            }
            return localDays;
        }

        internal TableCacheManager getTableCacheManager()
        {
            return tableCacheManager;
        }

        protected internal bool getMoveByTab()
        {
            return moveByTab;
        }

        protected internal bool setMoveByTab(bool val)
        {
            // Returns the previous value so that a caller can restore it.
            bool tmp = moveByTab;
            moveByTab = val;
            return tmp;
        }

        protected internal ArrayList getPendingVarChangeEvents()
        {
            return variableChangeEvts;
        }

        // Releases resources to avoid memory leak
        protected internal void releaseResources()
        {
            // release site object
            try
            {
                while (Marshal.ReleaseComObject(m_IUnkSite) > 0) ;
                // Each COM reference (site, browser, container and every window not yet released,
                // from the last window to the first) is released until its count reaches 0, and
                // its field is then cleared; the managers are dropped at the end. Any exception
                // stops the remaining steps without notice.
                m_IUnkSite = null;
                // release webbrowser object
                while (Marshal.ReleaseComObject(iWebBrowser) > 0) ;
                iWebBrowser = null;
                // release container object
                while (Marshal.ReleaseComObject(container) > 0) ;
                container = null;
                // clean window array
                for (int i = guiManager.getWindowsArraySize() - 1; i >= 0; i--)
                {

                    if (guiManager.getWindowsArrayElement(i) != null && (!guiManager.getWindowsArrayElement(i).isAlreadyRelease()))
                    {
                        guiManager.getWindowsArrayElement(i).tryToReleaseControls();
                        guiManager.getWindowsArrayElement(i).tryToRelease();                        
                        while (Marshal.ReleaseComObject(guiManager.getWindowsArrayElement(i).getWinRef()) > 0) ;
                    }

                }
                guiManager = null;
                eventProcessor = null;
                eventsManager = null;
            }
            catch
            {
            }
        }

        protected internal bool canSpawnIEonNewMergeWin()
        {
            return spawnIEonNewMergeWin;
        }

        public String getEnvVersion()
        {
            // Reads MinorVersion under the Internet Settings key; a missing key or value gives a
            // single space.
            String retStr;
            try
            {
              using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Internet Settings"))
                retStr = (String)key.GetValue("MinorVersion");
            }
            catch
            {
                retStr = null;
            }
            if (retStr == null)
            {
                retStr = " ";
            }
            return retStr;
        }

        public int getIEMajorVersion()
        {
            // Returns the part of the Version value before its first dot, so "9.11.1" gives 9;
            // when the value cannot be read the result is 0.
            String retStr = null;
            int retValue = 0;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer"))
                    retStr = (String)key.GetValue("Version");
            }
            catch
            {
            }
            if (retStr != null)
            {
                retValue = Int32.Parse(retStr.Substring(0, retStr.IndexOf(".")));
            }
            return retValue;
        }

        // checks the Thread.CurrentThread.Name starts with MG programs thread prefix 
        public static bool isMagicThread()
        {
            // True when the current thread's name starts with MG_THREAD; an unnamed thread gives
            // false.
            string threadName = System.Threading.Thread.CurrentThread.Name;
            if (threadName != null && threadName.Length >= ConstInterface.MG_THREAD.Length && threadName.Substring(0, ConstInterface.MG_THREAD.Length) == ConstInterface.MG_THREAD)
            {
                return true;
            }
            return false;
        }

        public static String getCommandString(long commandNumber)
        {
            // An index outside the table is caught and reported as text that includes the number.
            try
            {
                return ConstInterface.COMMANDS_STRINGS[commandNumber];
            }
            catch (System.Exception)
            {
                return "Command not found in table (" + commandNumber + ")";
            }
        }

        public void setEventWindow(mshtml.IHTMLWindow2 srcWin)
        {
            // Replaces any earlier window. getEventWindow throws if called before any window was
            // set, because the list is then empty.
            this.eventWindow.Clear();
            this.eventWindow.Add(srcWin);
        }

        public mshtml.IHTMLWindow2 getEventWindow()
        {
            return (mshtml.IHTMLWindow2)this.eventWindow[0];
        }


        public string encryptString(string strToEncrypt)
        {
            // Encrypts the ASCII bytes of the text with Rijndael, using the key and IV below and
            // the class defaults for mode and padding, and returns Base64. Characters outside
            // ASCII become '?' before encryption. decryptString uses the same key and IV to
            // reverse it.
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();

            RijndaelManaged aes = new RijndaelManaged();

            //Encryption key
            byte[] Key = ascii.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");

            //Initialization vector
            byte[] IV = ascii.GetBytes("REPLACE_16BYTEIV");

            //encryt
            byte[] xBuff = null;

            ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV);


            MemoryStream fsEncrypted = new MemoryStream();
            CryptoStream cryptostream = new CryptoStream(fsEncrypted, encryptor, CryptoStreamMode.Write);
            byte[] toEncrypt = ascii.GetBytes(strToEncrypt);
            cryptostream.Write(toEncrypt, 0, toEncrypt.Length);
            cryptostream.FlushFinalBlock();
            xBuff = fsEncrypted.ToArray();

            return Convert.ToBase64String(xBuff);

        }

        public string decryptString(string strToDecrypt)
        {
            // Decodes the Base64 text, decrypts it into a buffer as long as the ciphertext, and
            // returns the ASCII text up to the first zero byte, or the whole buffer when there is
            // none. Padding makes the plain text shorter than the buffer, and the zero check cuts
            // off that unused tail; a zero byte inside the text also ends it.
            System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();

            RijndaelManaged aes = new RijndaelManaged();

            //Encryption key
            byte[] Key = ascii.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");

            //Initialization vector
            byte[] IV = ascii.GetBytes("REPLACE_16BYTEIV");

            //decrypt
            byte[] toDecrypt;


            byte[] decryptBuff;
            int index;
            int iByte;

            ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV);

            toDecrypt = Convert.FromBase64String(strToDecrypt);
            MemoryStream fsDecrpted = new MemoryStream(toDecrypt);

            CryptoStream cryptostream = new CryptoStream(fsDecrpted, decryptor, CryptoStreamMode.Read);
            decryptBuff = new byte[toDecrypt.Length];
            cryptostream.Read(decryptBuff, 0, decryptBuff.Length);
            index = 0;
            for (iByte = 0; iByte < decryptBuff.Length; iByte++)
            {
                if (decryptBuff[iByte] == 0)
                {
                    break;
                }
                index = index + 1;
            }
            return ascii.GetString(decryptBuff, 0, index);
        }
    }
}
