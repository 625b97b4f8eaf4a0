/*
 * The ways to reach the application server: the proxy that the system's settings give for the
 * server's URL, when there is one, and then the direct connection (a WebProxy without an address).
 * select gives the first one not marked unresponsive; when all are marked, the marks are dropped
 * and the first is tried again. One instance serves the program.
 */
using System;
using System.Collections;
using System.Net;

namespace browserClient
{
	internal class ProxiesMgr
	{
		private static ProxiesMgr instance = null;
		private ArrayList proxies = new ArrayList();
		private ArrayList unresponsive = new ArrayList();
		private readonly ClientManager clientManager;

		private ProxiesMgr(ClientManager clientManager_)
		{
			clientManager = clientManager_;
		}

		protected internal static ProxiesMgr getInstance(ClientManager clientManager)
		{
			lock (typeof(ProxiesMgr))
			{
				if (instance == null)
					instance = new ProxiesMgr(clientManager);
				return instance;
			}
		}

		protected internal virtual void initProxiesManager(String serverUrl)
		{
			lock (this)
			{
				proxies.Clear();
				unresponsive.Clear();
				Uri uri = new Uri(serverUrl);
				IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
				if (systemProxy != null && !systemProxy.IsBypassed(uri))
					proxies.Add(new WebProxy(systemProxy.GetProxy(uri)));
				proxies.Add(new WebProxy());
			}
		}

		protected internal virtual WebProxy select()
		{
			lock (this)
			{
				if (unresponsive.Count >= proxies.Count)
					unresponsive.Clear();
				for (int i = 0; i < proxies.Count; i++)
				{
					if (!unresponsive.Contains(proxies[i]))
						return (WebProxy) proxies[i];
				}
				return null;
			}
		}

		protected internal virtual void setResponsive(WebProxy proxy, bool responsive)
		{
			lock (this)
			{
				if (responsive)
					unresponsive.Remove(proxy);
				else if (proxies.Contains(proxy) && !unresponsive.Contains(proxy))
					unresponsive.Add(proxy);
			}
		}

		protected internal virtual int count()
		{
			return proxies.Count;
		}
	}
}
