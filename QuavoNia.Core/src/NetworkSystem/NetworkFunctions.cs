/*
 * Resolves the local host name through DNS and returns its first IPv4 address, throwing when the
 * host has none.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace QuavoNia.Core.NetworkSystem
{
	public static class NetworkFunctions
	{
		public static string GetLocalIPAddress()
		{
			var host = Dns.GetHostEntry(Dns.GetHostName());
			foreach (var ip in host.AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					return ip.ToString();
				}
			}
			throw new Exception("Local IP Address Not Found!");
		}

	}
}
