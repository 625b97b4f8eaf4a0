using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using appserver;

// The server stand-in serving a folder on a free port of 127.0.0.1, on a thread of its own.
internal static class TestServer
{
	internal static AppServer start(String folder, out int port)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		AppServer server = new AppServer(port, folder);
		new Thread(server.run) { IsBackground = true }.Start();
		return server;
	}
}
