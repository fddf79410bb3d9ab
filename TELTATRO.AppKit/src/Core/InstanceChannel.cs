using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TELTATRO.AppKit
{
	// One running instance per Win32Identifier: the first instance listens on a loopback port whose
	// number it writes to a file named after the identifier; a later start sends its file
	// arguments there instead of opening a window.
	internal static class InstanceChannel
	{
		private static string PortFile(string identifier)
		{
			return Path.Combine(Path.GetTempPath(), identifier + ".instance");
		}

		public static bool TrySend(string identifier, string[] args)
		{
			try
			{
				string file = PortFile(identifier);
				if (!File.Exists(file))
				{
					return false;
				}
				int port = int.Parse(File.ReadAllText(file).Trim());
				using (TcpClient client = new TcpClient())
				{
					IAsyncResult ar = client.BeginConnect(IPAddress.Loopback, port, null, null);
					if (!ar.AsyncWaitHandle.WaitOne(2000) || !client.Connected)
					{
						return false;
					}
					client.EndConnect(ar);
					byte[] data = Encoding.UTF8.GetBytes(string.Join("\n", args) + "\n");
					client.GetStream().Write(data, 0, data.Length);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		// Calls received (on a worker thread) with the arguments of each later start.
		public static bool TryListen(string identifier, Action<string[]> received)
		{
			try
			{
				TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
				listener.Start();
				File.WriteAllText(PortFile(identifier), ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
				Thread thread = new Thread(() =>
				{
					while (true)
					{
						try
						{
							using (TcpClient client = listener.AcceptTcpClient())
							using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
							{
								string text = reader.ReadToEnd();
								received(text.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
							}
						}
						catch (Exception)
						{
						}
					}
				});
				thread.IsBackground = true;
				thread.Start();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
