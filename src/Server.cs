/*
 * Sends client messages to the application server over HTTP POST and returns the server's replies
 * as text. callAppServer builds a message, sends it with sendMsgToSrvr, retries up to three times
 * on a not-received marker, then hands the reply to the client manager and refreshes every task.
 * sendMsgToSrvr works in one of two modes. When the recovery time is zero it makes a single
 * blocking request. Otherwise it runs the request on a worker thread and polls the server by
 * request id through pingSrvr, which calls sendMsgToSrvr again. createRequest rebuilds cookies,
 * credentials and the proxy for every attempt, so logins entered during an authentication prompt
 * apply on the retry.
 */
using System;

namespace browserClient
{
	
	/// <summary>
	/// Holds the server URL, the session counter, stored proxy and server logins, and reusable
	/// buffers, so one instance serves every call from the client manager.
	/// </summary>
	class Server
	{		
		//HTTP-header name constants
		private const string NAME_VALUE_DELIMITER = "=";
		private const string PAIRS_DELIMITER = ";";
		/// <summary>
		/// stringToCookieArray keeps tokens with these names attached to the preceding cookie. The
		/// names are matched exactly against the text before '='.
		/// </summary>
		private const string EXPIRES = "expires";
		private const string DOMAIN = "domain";
		private const string PATH = "path";
		private const string SECURE = "secure";
		private const string HTTP_ONLY = "httponly";
		
		//Session number, begins with 0 and increments with each server message
		private long sessionCount;
		
		//The url of the application server.
		private String serverUrl;
		
		//A reference to the clientManager
		private readonly ClientManager clientManager;
		
		//A reference to the guiManager
		private readonly GUIManager guiManager;
		
		//A reference to the eventsManager
		private EventsManager eventsManager;
		
		//A reference to the flowMonitor.
		private FlowMonitorQueue flowMonitor;
		
		/// <summary>
		/// Filled from the mgbc_state_1 cookie on every createRequest, or by setProxyParams.
		/// ConnectionManager.Run reads it from the worker thread.
		/// </summary>
		public String usernameProxy;
		private String passwordProxy;
		private String domainProxy;
		private String authorizationMethodProxy;
		
		private String usernameServer;
		private String passwordServer;
		private String domainServer;
		private String authorizationMethodServer;
		
		/// <summary>
		/// Set through setIsFormCanceled while an authentication command runs. The
		/// Handle*Authorization methods return its negation.
		/// </summary>
		private bool isFormCanceled = false;
		
		/// <summary>
		/// Becomes true once a response arrives through a proxy with no stored proxy username.
		/// While it is false, a "connection was closed" error through a proxy counts as an
		/// authentication request.
		/// </summary>
		public bool SuccessConnectProxyNoAuto = false;
		
		/// <summary>
		/// Accepts a server certificate only when the SSL policy reports no errors. init installs
		/// it as the process-wide validation callback.
		/// </summary>
		public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
		
		//Tells if the calling browser is IE or not.
		//Used to decide where urls should open.
		private bool isIE = true;
		
		//mg message buffer
		private System.Text.StringBuilder buffer = new System.Text.StringBuilder(1000);
		
		//server response buffer
		private byte[] byteArray = new byte[10000];
		private char[] chrArray = new char[20000];
		
		protected internal Server(ClientManager clientManager_)
		{
			clientManager = clientManager_;
			// guiManager is fetched at construction, but eventsManager is fetched only in init.
			// getUrlSuffix therefore needs init to have run.
			guiManager = clientManager.getGUIManager();
		}
		
		//Called when a new html document is opened (in OnDocumentComplete)
		protected internal virtual void init(bool isIexplorer, mshtml.IHTMLDocument2 doc)
		{
			isIE = isIexplorer;
			// A non-null serverUrl means init already ran. The check comes before anything is
			// overwritten.
			if (serverUrl != null)
				throw new System.ApplicationException("Multiple call to Server.init() is not allowed");
			serverUrl = getServerUrl(doc);
			eventsManager = clientManager.getEventsManager();
			// This replaces the validation callback for every HttpWebRequest in the process, not
			// only for requests to this server.
			System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(ValidateServerCertificate);
			
			// This must follow getServerUrl, because the proxies manager is initialised with the
			// resolved URL.
			ProxiesMgr.getInstance(clientManager).initProxiesManager(serverUrl);
		}
		
		//This method returns the url of the server from which the current html document arrived
		//It uses the url of the attributes ServerName and Port with fallback default values
		private string getServerUrl(mshtml.IHTMLDocument2 doc)
		{
			String url;
			
			MGData currMgData = clientManager.getCurrMGData();
			
			System.Uri u = new System.Uri(doc.url);
			
			int port = u.Port;
			
			String httpReq = currMgData.getHttpReq();
			
			String portSufix = (port == - 1)?"":":" + port;
			if (u != null && u.Host.Length > 0)
			{
				if (httpReq.Substring(0, 4).ToUpper().Equals("http".ToUpper()))
					url = httpReq;
				else
				{
					url = u.Scheme + "://" + u.Host + portSufix;
					if (!url.EndsWith("/") && !httpReq.StartsWith("/"))
						//add '/'
						url += "/";
					url += httpReq;
				}
			}
			else
				url = "http://127.0.0.1/scripts/mgrqispi93.dll";
			
			return url;
		}
				
		protected internal virtual void  callAppServer(bool ackOnly)
		{
			callAppServer(ackOnly, null);
		}
		
		/// <summary>
		/// The busy cursor is set before sending, and the finally block restores it even when the
		/// send, initData or a refresh throws. The session count increases once per accepted reply, so the next message
		/// carries a new SESSION value. If all three attempts return the not-received marker, the
		/// count is unchanged and the marker reply is passed to initData.
		/// </summary>
		protected internal virtual void  callAppServer(bool ackOnly, Expression exp)
		{
			String xml;
			String reply = null;
			MGDataTable mgDataTab;
			Task task;
			
			int saveCurrWnd;
			int currWnd;
			
			int attempts = 0;
			
			currWnd = guiManager.getCurrWnd();
			guiManager.dipslayImmidiate();

			guiManager.setCursorNow(true, currWnd);
			saveCurrWnd = currWnd;
			try 
			{
			if (ackOnly)
				xml = null; // no data to server, just ack request
			else
				xml = clientManager.buildXML(null);
				
			do 
			{
				attempts++;
				clientManager.writeQcToLog("\nMESSAGE TO SERVER (Attempt #" + attempts + "): (size = " + (xml == null ? 0 : xml.Length) + ")\n" + xml);
				reply = sendMsgToSrvr(xml, 0);
				if (!reply.Equals("<!--REQ_NOT_RECIEVED-->"))
				{
					incrementSessionCount();
					break;
				}
			}
			while (attempts < 3);
			
			clientManager.writeQcToLog("\nREPLY FROM SERVER: (size = " + reply.Length + ")\n" + reply);
			if (reply != null)
			{
				// An empty reply is passed on as is, because unScramble needs the opening tag to
				// be present.
				if (clientManager.isScrambled() && reply.Length > 0)
				{
					reply = unScramble(reply);
				}
				clientManager.initData(reply, guiManager.getCurrWnd(), true, true, null, exp);
			}
			
			// this should be the behavior in case of success AND error
			saveCurrWnd = guiManager.getCurrWnd();
			
				mgDataTab = clientManager.getMgDataTab();
				mgDataTab.startTasksIteration();
				while ((task = mgDataTab.getNextTask()) != null)
				{
					task.refreshDisplay(false);
				}
			}
			finally 
			{
				guiManager.setCurrWnd(saveCurrWnd);
				guiManager.setCursorNow(false, currWnd);
			}
		}
		
		/// <summary>
		/// When reqId is 0 and a recovery time is set, a new id is generated and the full request
		/// runs on a worker thread. A non-zero reqId marks a status ping (async), which returns
		/// "EXCEPTION" on a failure instead of polling further. The result is the decoded reply
		/// text, or a marker string from the server.
		/// </summary>
		private string sendMsgToSrvr(string xmlMsg, long reqId)
		{
			System.Net.HttpWebRequest request = null;
			System.IO.Stream poster = null;
			System.IO.StreamReader reader = null;
			System.IO.BufferedStream bis = null;
			
			String reply;
			String res = null;
			long initTime;
			int length = 0;
			int size = 0;
			
			System.Text.Encoding encoding = System.Text.Encoding.UTF8;
			System.Text.Decoder decoder = encoding.GetDecoder();
			System.Net.WebResponse webRes = null;
	
			//End of variable definition
			
			ConnectionManager connectionManager = null;
			System.Threading.Thread connectionThread = null;
			bool async = false;
			
			int recoveryMillis = 0;
			bool retry;
			int retryTime = 0;
			
			try
			{
				if (serverUrl == null)
				{
					clientManager.writeErrorToLog("in clientManager.sendMsgToSrvr() unknown server");
					return null;
				}
				
				ProxiesMgr pm = ProxiesMgr.getInstance(clientManager);
				// recoveryMillis is always 0 here, so whenever more than one proxy is known the recovery
				// time is forced to 30 seconds. This selects the threaded path.
				if (pm.count() > 1 && recoveryMillis == 0)
				{
					clientManager.getEnvironment().setBCRecoveryTime(30);
				}

				// For example, 30 seconds becomes a Join timeout of 30000 ms.
				recoveryMillis = clientManager.getEnvironment().getBCRecoveryTime() * 1000; //in miliseconds, not seconds.
				
				if (recoveryMillis > 0)
				{
					if (reqId == 0)
					{
						reqId = generateReqId();
					}
					else
						async = true;
				}
				// For example, the suffix could be
				// "APPNAME=app&CTX=7&REQID=123&CLIENTNETWORKRECOVERYINTERVAL=30&SESSION=4&DATA=".
				// It is logged before the URL-encoded UTF-8 message is appended, so the log never
				// holds the payload twice.
				String suffix = getUrlSuffix(!(xmlMsg == null), reqId, async);
				clientManager.writeQcToLog("\n (" + suffix + ")\n");
				if (xmlMsg != null)
				{
					byte[] userData = encoding.GetBytes(xmlMsg);      // this malloc's!
					suffix += System.Web.HttpUtility.UrlEncode(userData);
				}
				
				// The loop repeats only after an authentication prompt succeeds. Every other
				// outcome either leaves the loop with a result or throws.
				do 
				{
					retry = false;
					try
					{
						// A fresh request is built on each pass, because an HttpWebRequest cannot
						// be sent twice. Building it again also picks up any credentials just
						// entered.
						request = createRequest(serverUrl);
						
						clientManager.writePerfToLog(">>> Calling server");
						// This millisecond stamp is used only for the elapsed time written to the
						// performance log.
						initTime = (DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
						// This is the blocking path. With Timeout set to -1 it waits for the
						// server as long as it takes.
						if (recoveryMillis == 0)
						{
							byte[] message_bytes = System.Text.Encoding.UTF8.GetBytes(suffix);
							request.ContentLength = message_bytes.Length;
							System.IO.Stream stream = request.GetRequestStream();
							stream.Write(message_bytes, 0, message_bytes.Length);
							stream.Close();
							guiManager.writeServerAccess();
							webRes = request.GetResponse();
							// for proxy/security check, we assume an automatic connect. If this fails no proxy is defined, apparently.
							if (request.Proxy != null && usernameProxy == null)
								SuccessConnectProxyNoAuto = true;
						}
						else
						{
							connectionManager = new ConnectionManager(clientManager, request, suffix);
							connectionThread = new System.Threading.Thread(connectionManager.Run);
							connectionThread.Start();
							
							// Each Join waits up to recoveryMillis ms. If the worker is still running or
							// has failed, the server is asked about the request by its id instead
							// of waiting blindly.
							while (connectionThread.IsAlive)
							{
								res = null;
								connectionThread.Join(recoveryMillis);
								if (connectionThread.IsAlive || connectionManager.exception != null)
								{
									if (connectionManager.exception != null)
									{
										System.Exception exception = connectionManager.exception;
										System.Net.WebException webEx = exception as System.Net.WebException;
										bool authRequired = false;
										// Authentication handling mirrors the catch block below
										// and shares retryTime with it. The break leaves the
										// polling loop with retry set, so the outer loop builds a
										// new request.
										if (isAuthenticationRequired(request, exception))
										{
											if (retryTime++ < 3)
											{
												System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.ProxyAuthenticationRequired;
												if (webEx.Response != null)
												{
													httpStatusCode = ((System.Net.HttpWebResponse)webEx.Response).StatusCode;
												}
												authRequired = HandleAuthorization(request, httpStatusCode);
											}
											if (authRequired)
											{
												//Let the user handle authentication, unless we haven't managed to for 3 retries.
												//In that case, throw an exception.
												
												res = null;
												length = 0;
												retry = true;
												clientManager.writeErrorToLog("\n In sendMsgToSrvr - " + webEx.Message + ", Retrying ...\n", webEx);
												break;
											}
											else
											{
												throw new System.ApplicationException("Authentication cancelled");
											}
										}
										//Let's tell the pm that there is a communication problem with the current proxy and the pm will decide if to mark it as non-responsive
										ProxiesMgr.getInstance(clientManager).setResponsive((System.Net.WebProxy) request.Proxy, false);
									}
									// This call is itself a ping, so it does not start a nested
									// ping. pingSrvr counts the "EXCEPTION" reply as a failed
									// attempt.
									if (async == true)
									{
										return "EXCEPTION";
									}
									
									reply = pingSrvr(connectionManager, reqId);
									
									// For example, "<!--REQ_COMPLETE--><mg...>" becomes "<mg...>",
									// and that ping reply becomes the result instead of the
									// worker's response.
									if (reply.StartsWith("<!--REQ_COMPLETE-->"))
									{
										res = reply.Substring("<!--REQ_COMPLETE-->".Length);
									}
									else
									{
										res = reply;
									}
									// While the server reports the request in process, the worker
									// keeps its connection and the loop waits again. Any other
									// reply ends the worker and the wait, even while the aborted
									// worker is still alive.
									if (!res.Equals("<!--REQ_IN_PROCESS-->"))
									{
										connectionThread.Abort();
										break;
									}
								}
							}
						}
						
						// A null res with no retry means the response came from the request
						// itself, either the blocking call or the worker that finished in time.
						if (!retry && res == null)
						{
							//call worked OK; remeber the proxy configuration in cache
							ProxiesMgr.getInstance(clientManager).setResponsive((System.Net.WebProxy) request.Proxy, true);
							
							if (webRes == null)
								webRes = connectionManager.webResponse;

							reader = new System.IO.StreamReader(webRes.GetResponseStream(), encoding);
							bis = new System.IO.BufferedStream(reader.BaseStream);
							// The decoder keeps state between reads, so a multibyte character
							// split across two 10000-byte reads still decodes correctly. UTF-8
							// gives at most one char per byte, so one growth step of 10000 chars
							// always covers one read.
							while ((length = bis.Read(byteArray, 0, byteArray.Length)) > 0)
							{
								if (size + length > chrArray.Length)
								{
									char[] nchrArray = new char[chrArray.Length + 10000];
									chrArray.CopyTo(nchrArray, 0);
									chrArray = nchrArray;
								}
								size += decoder.GetChars(byteArray, 0, length, chrArray, size);
							}
							res = new string(chrArray, 0, size);
						}
						
						clientManager.writePerfToLog("<<<<Call server completed (" + ((DateTime.Now.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond - initTime) + ")");
						// A reply starting with "<html" in any case, such as an error page, is
						// thrown as an ApplicationException whose message is the page.
						if (res != null && res.Length > 5 && res.Substring(0, 5).ToUpper().Equals("<html".ToUpper()))
						{
							throw new System.ApplicationException(res);
						}
						if (res != null && res.Equals("EXCEPTION"))
						{
							res = "<BODY><H1>The requester is unreachable</H1><H2>Check the validity of the following URL:</H2><P>";
							res = res + serverUrl + "<BR>Network Error";
							res += "</P></BODY>";
							throw new System.ApplicationException(res);
						}
					}
					catch (System.SystemException ex)
					{
						System.Net.WebException webEx = ex as System.Net.WebException;
						bool authRequired = false;
						if (isAuthenticationRequired(request, ex))
						{
							if (retryTime++ < 3)
							{
								System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.ProxyAuthenticationRequired;
								if (webEx.Response != null)
								{
									httpStatusCode = ((System.Net.HttpWebResponse)webEx.Response).StatusCode;
								}
								authRequired = HandleAuthorization(request, httpStatusCode);
							}
							if (authRequired)
							{
								//Let the user handle authentication, unless we haven't managed to for 3 retries.
								//In that case, throw an exception.
								res = null;
								length = 0;
								retry = true;
								clientManager.writeErrorToLog("\n In sendMsgToSrvr - " + webEx.Message + ", Retrying ...\n", webEx);
							}
							else
							{
								throw new System.ApplicationException("Authentication cancelled");
							}
						}
						else
						{
							clientManager.writeErrorToLog("\n ERROR: In sendMsgToSrvr - " + ex.Message + ", Can't retry.\n", ex);
							throw;
						}
					}
				}
				while (retry);
			}
			catch (System.IO.IOException ex)
			{
				// The I/O failure is wrapped in an HTML message naming the server URL, in the same
				// form as the "EXCEPTION" case above.
				res = "<BODY><H1>The requester is unreachable</H1><H2>Check the validity of the following URL:</H2><P>";
				res = res + serverUrl + "<BR>" + ex.Message;
				res += "</P></BODY>";
				throw new System.ApplicationException(res);
			}
			catch (System.Exception ex)
			{
				clientManager.writeErrorToLog("\n ERROR: In sendMsgToSrvr - " + ex.Message, ex);
				throw;
			}
			finally
			{
				// Closing and aborting run on every exit, including after a successful read. Any
				// error they raise is ignored so that it cannot hide the result or the original
				// exception.
				try 
				{
					if (bis != null) bis.Close();
					if (reader != null) reader.Close();
					if (poster != null) poster.Close();
					if (connectionThread != null && connectionThread.IsAlive)
						connectionThread.Abort();
				}
				catch (Exception t)
				{ }
			}
			
			return res;
		}
		
		/// <summary>
		/// This returns true for a 401 or 407 protocol error. It also returns true for a
		/// "connection was closed" message on a proxied request when no proxy connection has yet
		/// succeeded without a stored username.
		/// </summary>
		private bool isAuthenticationRequired(System.Net.HttpWebRequest request, System.Exception e)
		{
			bool authRequired = false;
			System.Net.WebException webEx = e as System.Net.WebException;
			if (webEx != null && webEx.Response != null && webEx.Status == System.Net.WebExceptionStatus.ProtocolError)
			{
				if (((System.Net.HttpWebResponse)webEx.Response).StatusCode == System.Net.HttpStatusCode.Unauthorized || ((System.Net.HttpWebResponse)webEx.Response).StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
				{
					authRequired = true;
				}
			}
			if (!authRequired)
			{
				//security test fails if proxy requires auth at connect
				if (e != null && e.Message != null && e.Message.IndexOf("The underlying connection was closed") >= 0 &&
					request.Proxy != null && SuccessConnectProxyNoAuto == false)
				{
					authRequired = true;
				}
			}
			return authRequired;
		}
		
		//this returns the url suffix to be used for server method calls
		private string getUrlSuffix(bool hasContent, long reqId, bool isPing)
		{
			string suffix;
			int reqRecTime = clientManager.getEnvironment().getBCRecoveryTime();
			string appName = (System.Web.HttpUtility.UrlEncode(clientManager.getEnvironment().getSystem()));
			suffix = "APPNAME=" + appName + "&CTX=" + eventsManager.getContextId();
			if (reqRecTime > 0)
			{
				String reqIdString = reqId.ToString();
				if (isPing)
				{
					suffix += "&REQSTATUS=1";
					reqIdString = XMLparser.scramble(reqIdString);
				}
				suffix += "&REQID=" + reqIdString + "&CLIENTNETWORKRECOVERYINTERVAL=" + reqRecTime;
			}
			if (hasContent)
				suffix += "&SESSION=" + getSessionCount() + "&DATA=";
			return suffix;
		}
		
		/// <summary>
		/// The 16 bytes of a new GUID are passed to NUM_TYPE.hash_str_new, so each call yields a
		/// fresh value for a new request.
		/// </summary>
		public long generateReqId()
		{
			sbyte[] guidBytes = SupportClass.ToSByteArray(System.Guid.NewGuid().ToByteArray());
			return NUM_TYPE.hash_str_new(guidBytes, clientManager);
		}
		
		protected internal string pingSrvr(ConnectionManager connectionManager, long reqId)
		{
			string res = null;
			int loops = 0;
			// One extra attempt is allowed per additional proxy. For example, two proxies give 3 +
			// 1 = 4 failed pings before giving up.
			int maxLoops = 3 + (ProxiesMgr.getInstance(clientManager).count() - 1);
			
			while (loops < maxLoops)
			{
				if (connectionManager != null && connectionManager.exception != null)
				{
					//If Intranet is down we have lost our BC.
					//Let's wait a few secs (5?) Before retrying with the Extranet again.
					//Note that we only do this in case of an error. (In a good case scenario,
					//the server sleeps longer than that.)
					try
					{
						// 10000 × 5000 ticks is 50,000,000 ticks, which is five seconds. The wait
						// happens only while the worker has failed.
						System.Threading.Thread.Sleep(new System.TimeSpan((System.Int64) 10000 * 5000));
					}
					catch (System.Threading.ThreadInterruptedException e)
					{
						res = "<BODY><H1>The requester is unreachable</H1><H2>Check the validity of the following URL:</H2><P>";
						res = res + serverUrl + "<BR>" + e.Message;
						res += "</P></BODY>";
						throw new System.ApplicationException(res);
					}
				}
				// A null message with a non-zero reqId makes sendMsgToSrvr send a REQSTATUS ping
				// and take its async branch.
				res = sendMsgToSrvr(null, reqId);
				if (res.Equals("<!--REQ_IN_PROCESS-->"))
				{
					// An in-process reply ends polling only while the worker is healthy. Otherwise
					// the loop pings again without counting an attempt.
					if (connectionManager == null || connectionManager.exception == null)
						break;
				}
				else if (res.StartsWith("<!--REQ_COMPLETE-->") || res.Equals("<!--REQ_NOT_RECIEVED-->"))
				{
					break;
				}
				else if (res.Equals("EXCEPTION"))
				{
					//Failed has occurred
					loops++;
				}
			}
			return res;
		}
		
		private string unScramble(string in_Renamed)
		{
			string scrambled, acc_tag, tail;
			// The text up to the end of the opening MG tag and the text from the last tag opening
			// are kept as they are. Only the part between them is unscrambled and then rejoined.
			int endPos = in_Renamed.IndexOf(ConstInterface.MG_TAG_OPEN) + ConstInterface.MG_TAG_OPEN.Length;
			acc_tag = in_Renamed.Substring(0, endPos);
			int startIndex = in_Renamed.LastIndexOf(ConstInterface.TAG_OPEN);
			tail = in_Renamed.Substring(startIndex);
			scrambled = clientManager.getXMLParser().unScramble(in_Renamed, endPos, startIndex - 1);
			scrambled = acc_tag + scrambled + tail;
			return scrambled;
		}
		
		//Called from Task.showHTML, to open a url in a new proper window in the browser app
		// should have an acc tag , wrapped with <mg>
		public virtual string buildUrl(string msg)
		{
			bool hasContent = msg.Length > 0;
			String url = serverUrl + "?" + getUrlSuffix(hasContent, 0, false);
			if (msg.Length > 0)
				url += System.Web.HttpUtility.UrlEncode(msg);
			return url;
		}		
		
		//Called from clientManager.__init__, to register the flowMonitor.
		protected internal virtual void  setFlowMonitor(FlowMonitorQueue flowMonitor_)
		{
			flowMonitor = flowMonitor_;
		}
		
		//Called from flowMonitor.close(), to send flow monitor data (if there's any)
		//To the server.
		protected internal virtual void  sendMonitorOnly()
		{
			String res;
			int attempts = 0;

			MGDataTable mgdat = clientManager.getMgDataTab();// when abort, should not call the server
			// Nothing is sent while the main MGData is missing or aborting.
			if (mgdat == null || mgdat.getMGData(0) == null || mgdat.getMGData(0).isAborting())
				return ;
			if (!flowMonitor.isEmpty())
			{
				buffer.Length = 0;
				// When scrambling is on, only the header and monitor XML are scrambled. The MG
				// opening and closing tags stay readable.
				if (!clientManager.isScrambled())
				{
					buffer.Append(ConstInterface.MG_TAG_OPEN);
					buildMonitorMessage(buffer);
				}
				else
				{
					buildMonitorMessage(buffer);
					string m = XMLparser.scramble(buffer.ToString());
					buffer.Length = 0;
					buffer.Append(ConstInterface.MG_TAG_OPEN + m);
				}
				buffer.Append("</" + ConstInterface.MG_TAG_XML + ConstInterface.TAG_CLOSE);
				clientManager.writeQcToLog("\nMESSAGE TO SERVER: (size = " + buffer.Length + ")\n" + buffer.ToString());
				
				// The same retry rule as callAppServer applies: up to three sends, and only the
				// not-received marker causes another attempt.
				while (attempts < 3)
				{
					attempts++;
					res = sendMsgToSrvr(buffer.ToString(), 0);
					if (!res.Equals("<!--REQ_NOT_RECIEVED-->"))
					{
						incrementSessionCount();
						break;
					}
				}
			}
		}
		
		private void  buildMonitorMessage(System.Text.StringBuilder buffer)
		{
			clientManager.appendHeaderXML(buffer);
			flowMonitor.buildXML(buffer);
		}

		//Return the app server URL
		protected internal virtual string getServerURL()
		{
			return serverUrl;
		}

		/// <summary>
		/// This splits a browser cookie string into separate cookies. A name=value token starts a
		/// new cookie. Attribute tokens, and tokens without exactly one '=', are appended to the
		/// current cookie. For example, "a=1;path=/;b=2" gives ["a=1;path=/", "b=2"]. A null string
		/// gives an empty array.
		/// </summary>
		private static String[] stringToCookieArray(String str)
		{
			if (str == null)
			{
				return new String[0];
			}
			
			System.Collections.ArrayList cookiesList = new System.Collections.ArrayList();
			String[] strArr = str.Split(PAIRS_DELIMITER.ToCharArray());
			String[] tempStrArr;
			String bufCookie = "";
			for (int j = 0; j < strArr.Length; j++)
			{
				tempStrArr = strArr[j].Split(NAME_VALUE_DELIMITER.ToCharArray());
				if (tempStrArr[0].Trim().Equals("mgbc_state_1") || tempStrArr[0].Trim().Equals("mgbc_state_2") || tempStrArr[0].Trim().Equals("mgbc_state_3")
					|| tempStrArr[0].Trim().Equals("mgbc_state_4") || tempStrArr[0].Trim().Equals("mgbc_state_5") || tempStrArr[0].Trim().Equals("mgbc_state_6"))
				{
					// The values of the login cookies may contain '=', so only the first '=' is
					// used to split them.
					tempStrArr = strArr[j].Split(NAME_VALUE_DELIMITER.ToCharArray(), 2);
				}
				if (tempStrArr.Length != 2)
				{
					bufCookie = bufCookie + ((bufCookie.Length > 0)?PAIRS_DELIMITER:"") + strArr[j];
				}
				else
				{
					switch(tempStrArr[0])
					{
						
						case EXPIRES: 
						case DOMAIN: 
						case PATH: 
						case SECURE: 
						case HTTP_ONLY:  //not a header term, continue to next token
							bufCookie = bufCookie + ((bufCookie.Length > 0)?PAIRS_DELIMITER:"") + strArr[j];
							continue;
						
					}
					if (bufCookie != null && bufCookie.Length > 0)
					{
						cookiesList.Add(bufCookie);
						bufCookie = "";
					}
					bufCookie = strArr[j];
				}
			}
			if (bufCookie != null && bufCookie.Length > 0)
			{
				cookiesList.Add(bufCookie);
			}

			// ToArray with the string type yields a String[] instead of object[].
			return (String[]) cookiesList.ToArray(bufCookie.GetType());
		}

		private System.Net.HttpWebRequest createRequest(System.String url)
		{
			System.Net.HttpWebRequest con = null;
			System.Uri u = null;
			String[] stringCookiesList = null;
            System.String value_Renamed = null;
			System.Net.WebHeaderCollection webHeaderCollection = null;
			//Create the POST connection
			u = new System.Uri(url);
			con = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(u);
			con.AllowAutoRedirect = true;
			con.Method = "POST";
			con.ContentType = "application/x-www-form-urlencoded";
			//Get cookies from browser
			value_Renamed = guiManager.getCookies(0);
							
			//Set cookies in header
            stringCookiesList = stringToCookieArray(value_Renamed);
            if (stringCookiesList.Length > 0)
            {
                webHeaderCollection = new System.Net.WebHeaderCollection();
                for (int i = 0; i < stringCookiesList.Length; i++)
                {
                    // IndexOf matches the name anywhere in the cookie text. mgbc_state_1 to 3 are
                    // decrypted into the proxy login fields, mgbc_state_4 to 6 into the server's,
                    // and never forwarded. Every other cookie is sent as a Cookie header.
                    if (stringCookiesList[i].IndexOf("mgbc_state_1") != - 1)
                    {
                        usernameProxy = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1, (stringCookiesList[i].Length) - (stringCookiesList[i].IndexOf("=") + 1)));
                    }
                    else if (stringCookiesList[i].IndexOf("mgbc_state_2") != - 1)
                    {
                        passwordProxy = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1, (stringCookiesList[i].Length) - (stringCookiesList[i].IndexOf("=") + 1)));
                    }
                    else if (stringCookiesList[i].IndexOf("mgbc_state_3") != - 1)
                    {
                        domainProxy = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1, (stringCookiesList[i].Length) - (stringCookiesList[i].IndexOf("=") + 1)));
                    }
                    else if (stringCookiesList[i].IndexOf("mgbc_state_4") != - 1)
                    {
                        usernameServer = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1));
                    }
                    else if (stringCookiesList[i].IndexOf("mgbc_state_5") != - 1)
                    {
                        passwordServer = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1));
                    }
                    else if (stringCookiesList[i].IndexOf("mgbc_state_6") != - 1)
                    {
                        domainServer = clientManager.decryptString(stringCookiesList[i].Substring(stringCookiesList[i].IndexOf("=") + 1));
                    }
                    else
                    {
                        webHeaderCollection.Add("Cookie", stringCookiesList[i]);
                    }
                }
                con.Headers.Add(webHeaderCollection);
            }

			//Credentials doesn't work for GET Requests, change to POST
			if (usernameServer != null)
			{
				clientManager.writeQcToLog("\n INFO: in createRequest we have a server username");
				System.Net.CredentialCache credentialCache = new System.Net.CredentialCache();
                credentialCache.Add(u, "NTLM", new System.Net.NetworkCredential(usernameServer, passwordServer, domainServer));
                credentialCache.Add(u, "Basic", new System.Net.NetworkCredential(usernameServer, passwordServer, domainServer));
                credentialCache.Add(u, "Digest", new System.Net.NetworkCredential(usernameServer, passwordServer, domainServer));

				con.Credentials = credentialCache;
			}
			else
			{
				clientManager.writeQcToLog("\n INFO: in createRequest default server username");
				con.Credentials = System.Net.CredentialCache.DefaultCredentials;
			}
			
			//Add proxy user + password
			//Now choose the proxy address
			System.Net.WebProxy proxy = ProxiesMgr.getInstance(clientManager).select();
			
			if (usernameProxy != null)
			{
				clientManager.writeQcToLog("\n INFO: in createRequest we have a username");
                System.Net.CredentialCache credentialCache = new System.Net.CredentialCache();
                credentialCache.Add(proxy.Address, "NTLM", new System.Net.NetworkCredential(usernameProxy, passwordProxy, domainProxy));
                credentialCache.Add(proxy.Address, "Basic", new System.Net.NetworkCredential(usernameProxy, passwordProxy, domainProxy));
                credentialCache.Add(proxy.Address, "Digest", new System.Net.NetworkCredential(usernameProxy, passwordProxy, domainProxy));

				proxy.Credentials = credentialCache;
			}
			else
			{
				clientManager.writeQcToLog("\n INFO: in createRequest default username");
				proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
			}
			con.Proxy = proxy;
			con.KeepAlive = true;//true default but explicit
			// A value of -1 means no timeout. On the threaded path, waiting is bounded by the Join
			// interval instead.
			con.Timeout = - 1;//defaults seems to be 100 secs
			return con;
		}
		

		/// <summary>
		/// The next createRequest uses these values. Proxy cookies present at that time overwrite
		/// them.
		/// </summary>
		public void setProxyParams(System.String username, System.String password, System.String domain, System.String authorizationMethod)
		{
			this.usernameProxy = username;
			this.passwordProxy = password;
			this.domainProxy = domain;
			this.authorizationMethodProxy = authorizationMethod;
		}
		
		public void setServerParams(System.String username, System.String password, System.String domain, System.String authorizationMethod)
		{
			this.usernameServer = username;
			this.passwordServer = password;
			this.domainServer = domain;
			this.authorizationMethodServer = authorizationMethod;
		}
		
		public void setIsFormCanceled(bool newVal)
		{
			isFormCanceled = newVal;
		}
		
		/// <summary>
		/// A 407 prompts for the selected proxy's host. Every other status prompts for the
		/// request's host.
		/// </summary>
		private bool HandleAuthorization(System.Net.HttpWebRequest request, System.Net.HttpStatusCode httpStatusCode)
		{
            bool isHandled = false;

            if (httpStatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
            {
                clientManager.writeDevToLog("Proxy: " + ((System.Net.WebProxy)request.Proxy).Address.Host);
                isHandled = HandleProxyAuthorization(((System.Net.WebProxy)request.Proxy).Address.Host);
            }
            else
            {
                clientManager.writeDevToLog("Server: " + request.Address.Host);
                isHandled = HandleServerAuthorization(request.Address.Host);
            }
            return isHandled;
		}

		/// <summary>
		/// The current window and host are passed to CS_CMD_PROXY_SCREEN. Then the stored proxy login
		/// and the cookie names mgbc_state_1 to mgbc_state_3 are passed to CS_CMD_SET_COOKIES. The result
		/// is true unless the form was cancelled by the time these return.
		/// </summary>
		public bool HandleProxyAuthorization(System.String uri)
		{
			object [] params_Renamed = new object[]{guiManager.getCurrWnd(), uri};
			guiManager.callCSCommand(ConstInterface.CS_CMD_PROXY_SCREEN, params_Renamed, guiManager.getCurrWnd());
			params_Renamed = new object[]{guiManager.getCurrWnd(), usernameProxy, passwordProxy, domainProxy, "mgbc_state_1", "mgbc_state_2", "mgbc_state_3"};
			guiManager.callCSCommand(ConstInterface.CS_CMD_SET_COOKIES, params_Renamed, guiManager.getCurrWnd());
			return !isFormCanceled;
		}
		
		public bool HandleServerAuthorization(System.String uri)
		{
			object [] params_Renamed = new object[]{guiManager.getCurrWnd(), uri};
			guiManager.callCSCommand(ConstInterface.CS_CMD_SERVER_SECURITY_SCREEN, params_Renamed, guiManager.getCurrWnd());
			// createRequest reads the login back from the cookies mgbc_state_4 to mgbc_state_6.
			params_Renamed = new object[]{guiManager.getCurrWnd(), usernameServer, passwordServer, domainServer, "mgbc_state_4", "mgbc_state_5", "mgbc_state_6"};
			guiManager.callCSCommand(ConstInterface.CS_CMD_SET_COOKIES, params_Renamed, guiManager.getCurrWnd());
			return !isFormCanceled;
		}
		
		virtual internal protected void  setSessionCount(long newCount)
		{
			// This value is sent as SESSION in the next request that carries data.
			sessionCount = newCount;
		}
		
		virtual internal protected void  incrementSessionCount()
		{
			sessionCount++;
		}
		
		virtual internal protected long getSessionCount()
		{
			return sessionCount;
		}
		
		/// <summary> Used for async connections with timeout and to verify connection activity.
		/// The WebRequest object passed in the ctor will be call in a separate thread.
		/// Note that the call method completes when we get a connection... not necessarily when we get data.
		/// </summary>
		internal protected class ConnectionManager
		{
			private ClientManager clientManager;
			private Server server;
			private System.Net.WebRequest requesterURLCon;
			private String urlMsg;
			public System.Net.WebResponse webResponse;
			public System.Exception exception;
			
			internal protected ConnectionManager(ClientManager cManager, System.Net.WebRequest connection, String msg)
			{
				clientManager = cManager;
				server = clientManager.getServer();
				requesterURLCon = connection;
				urlMsg = msg;
				exception = null;
			}
			
			/// <summary>
			/// Any failure is stored instead of thrown, so that the polling thread can inspect it.
			/// </summary>
			public void  Run()
			{
				try
				{
					byte[] message_bytes = System.Text.Encoding.UTF8.GetBytes(urlMsg);
					requesterURLCon.ContentLength = message_bytes.Length;
					System.IO.Stream stream = requesterURLCon.GetRequestStream();
					stream.Write(message_bytes, 0, message_bytes.Length);
					stream.Close();
					clientManager.getGUIManager().writeServerAccess();
					webResponse = requesterURLCon.GetResponse();
					// for proxy/security check, we assume an automatic connect. If this fails no proxy is defined, apparently.
					if (requesterURLCon.Proxy != null && server.usernameProxy == null)
						server.SuccessConnectProxyNoAuto = true;
				}
				catch (System.Exception ex)
				{
					exception = ex;
				}
			}
		}
		
		/// <summary>
		/// This accepts a certificate only when the problem code is 0.
		/// </summary>
		protected internal class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
		{
			public TrustAllCertificatePolicy()
			{
			}
			public bool CheckValidationResult(System.Net.ServicePoint sp, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Net.WebRequest req, int problem)
			{
				return problem == 0;
			}
		}
	}
}
