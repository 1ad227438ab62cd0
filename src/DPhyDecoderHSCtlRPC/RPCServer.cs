using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace DPhyDecoderHSCtlRPC
{
	/// <summary>
	/// TCP server on 127.0.0.1 for the remote commands, served on its own thread, one client
	/// connection at a time. All integers are 32-bit little-endian.
	/// Request: length n, then n bytes: the command code followed by the argument bytes.
	/// Reply: length m, then m bytes: the status returned by the callback followed by the
	/// response bytes.
	/// </summary>
	public class RPCServer : IDisposable
	{
		private TcpListener m_listener;
		private Thread m_thread;
		private TcpClient m_client;
		private RPCCallback m_callback;
		private volatile bool m_stop;

		/// <summary>
		/// False when the port could not be opened (for example, it is in use).
		/// </summary>
		public bool Ready;

		public RPCServer(int port, RPCCallback callback)
		{
			m_callback = callback;
			try
			{
				m_listener = new TcpListener(IPAddress.Loopback, port);
				m_listener.Start();
			}
			catch (Exception)
			{
				m_listener = null;
				Ready = false;
				return;
			}
			Ready = true;
			m_thread = new Thread(ServerThread);
			m_thread.Name = "RPCServer";
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		private void ServerThread()
		{
			TcpListener listener = m_listener;
			while (!m_stop)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;		// listener closed
				}
				lock (this)
				{
					if (m_stop)
					{
						client.Close();
						return;
					}
					m_client = client;
				}
				try
				{
					ServeClient(client.GetStream());
				}
				catch (Exception)
				{
					// the client went away or the server is closing
				}
				finally
				{
					lock (this)
					{
						m_client = null;
					}
					client.Close();
				}
			}
		}

		private void ServeClient(NetworkStream stream)
		{
			byte[] lenBuf = new byte[4];
			while (!m_stop)
			{
				if (!ReadFull(stream, lenBuf, 4))
					return;
				int len = BitConverter.ToInt32(lenBuf, 0);
				if (len < 4)
					return;
				byte[] req = new byte[len];
				if (!ReadFull(stream, req, len))
					return;

				int cmd = BitConverter.ToInt32(req, 0);
				byte[] args = new byte[len - 4];
				Array.Copy(req, 4, args, 0, args.Length);

				byte[] resp = new byte[0];
				int status = m_callback(cmd, args, ref resp);
				if (resp == null)
					resp = new byte[0];

				byte[] reply = new byte[8 + resp.Length];
				Array.Copy(BitConverter.GetBytes(4 + resp.Length), 0, reply, 0, 4);
				Array.Copy(BitConverter.GetBytes(status), 0, reply, 4, 4);
				Array.Copy(resp, 0, reply, 8, resp.Length);
				stream.Write(reply, 0, reply.Length);
				stream.Flush();
			}
		}

		/// <summary>
		/// Reads exactly cnt bytes; false when the connection ends first.
		/// </summary>
		private static bool ReadFull(Stream stream, byte[] buf, int cnt)
		{
			int off = 0;
			while (off < cnt)
			{
				int n = stream.Read(buf, off, cnt - off);
				if (n <= 0)
					return false;
				off += n;
			}
			return true;
		}

		/// <summary>
		/// Closes the port at once, so a new server can open it again. Does not wait for the
		/// server thread, which may be waiting on the UI thread inside the callback.
		/// </summary>
		public void Dispose()
		{
			m_stop = true;
			Ready = false;
			if (m_listener != null)
			{
				m_listener.Stop();
				m_listener = null;
			}
			lock (this)
			{
				if (m_client != null)
				{
					// reset rather than close, so the port is not held in TIME_WAIT
					m_client.Client.LingerState = new LingerOption(true, 0);
					m_client.Close();
				}
			}
		}
	}
}
