/*
 * Runs a TCP listener that accepts clients asynchronously, keeps each accepted connection in a
 * shared list, and passes received bytes to subscribers. Accepts chain through AcceptCallback,
 * which turns away connections past the limit with a message or else starts a receive loop and
 * raises the connected event under the list lock. Each ReceiveCallback queues the bytes, raises
 * the received event, sends any reply and drops the processed bytes before starting the next
 * receive. A closed peer or any error in that path leads to RemoveClient, which raises the
 * disconnected event and closes the connection. Start must run before Stop, since Stop uses the
 * listener Start creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;

namespace GarvoNia.Common.Communication
{
    /// <summary>
	///     SocketServer will listen for connections on the specified port.  It maintains a
	///     list of connected clients and can broadcast messages to them.
	/// </summary>
    /// <example>
    /// <code>
    /// class Program
    /// {
    ///     static void Main(string[] args)
    ///     {
    ///         CommTCPServer server = new CommTCPServer(8080, -1);
    ///         server.ConnectedEvent += server_ConnectedEvent;
    ///         server.ReceivedEvent += server_ReceivedEvent;
    ///         server.DisconnectedEvent += server_DisconnectedEvent;
    ///         server.ServerFullMessage = "Sorry, server is full...try again later!\r\n";
    ///         server.Start();
    ///         
    ///         string line = Console.ReadLine();
    ///         while (line != "exit")
    ///         {
    ///             server.Broadcast(line);
    ///             line = Console.ReadLine();
    ///         }
    ///     }
    /// 
    ///     static void server_DisconnectedEvent(CommTCPServer server, CommTCPServer.DisconnectedEventArgs args)
    ///     {
    ///         System.Diagnostics.Trace.WriteLine("Socket disconnected");
    ///         args.State = 0;
    ///     }
    /// 
    ///     static void server_ReceivedEvent(CommTCPServer server, CommTCPServer.ReceivedEventArgs args)
    ///     {
    ///         System.Diagnostics.Trace.WriteLine("Socket received: " + System.Text.Encoding.ASCII.GetString(args.ReceiveBytes));
    ///         args.NumReceiveBytesProcessed = args.ReceiveBytes.Length;
    ///         args.ReplyBytes = args.ReceiveBytes;
    ///     }
    ///     
    ///     static void server_ConnectedEvent(CommTCPServer server, CommTCPServer.ConnectedEventArgs args)
    ///     {
    ///         System.Diagnostics.Trace.WriteLine("Socket connected");
    ///         args.State = 0;
    ///     }
    /// }
    /// 
    /// </code>
    /// </example>
	public class CommTCPServer
	{
        /// <summary>
        /// Called when an accepted connection has completed setup and before it is added to the "active clients" list.
        /// </summary>
        public event ConnectedEventHandler ConnectedEvent
        {
            // Lock-free subscription: it reads the current delegate, builds a combined copy and
            // publishes it only if the field still holds the value read. If another thread changed
            // it in between, CompareExchange returns that newer value and the loop retries, so
            // concurrent subscribers are not lost.
            add
            {
                ConnectedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Connected;
                    ConnectedEventHandler newHandler = (ConnectedEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<ConnectedEventHandler>(ref Connected, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
            // Same retry loop with Delegate.Remove; removing a handler that is not subscribed
            // leaves the list as it was.
            remove
            {
                ConnectedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Connected;
                    ConnectedEventHandler newHandler = (ConnectedEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<ConnectedEventHandler>(ref Connected, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
        }
        /// <summary>
        /// Delegate represents defining a method that handles ConnectedEvent.
        /// </summary>
        public delegate void ConnectedEventHandler(CommTCPServer server, ConnectedEventArgs args);
        /// <summary>
        /// Arguments provided to a ConnectedEvent handler.
        /// </summary>
        public class ConnectedEventArgs : EventArgs
        {
            /// <summary>
            /// Seeded from the client's stored state and written back after the handlers return, so
            /// a handler can attach per-connection data that later events receive.
            /// </summary>
            public object State;
            public TcpClient Client;
            /// <summary>
            /// Starts false for each new connection; a handler must set it true for the client to
            /// be included by Broadcast.
            /// </summary>
            public bool Broadcast;

            public ConnectedEventArgs(object state, TcpClient client)
			{
				State = state;
				this.Client = client;
			}
        }
        /// <summary>
        /// Raises ConnectedEvent and handles any exceptions raised by the event handlers.
        /// </summary>
        /// <param name="client"></param>
        private void RaiseConnectedEvent(Client client)
        {
            if (Connected != null)
            {
                try
                {
                    // Exceptions from handlers are swallowed below, so a throwing handler leaves
                    // the client's state and broadcast flag unchanged, and AcceptCallback still
                    // adds the client.
                    ConnectedEventArgs args = new ConnectedEventArgs(client.state, client.client);
                    Connected(this, args);
                    client.state = args.State;
                    client.broadcast = args.Broadcast;
                    Trace.TraceError("Adding client");
                }
                #pragma warning disable 168
                catch (Exception ex)
                #pragma warning restore 168
                {
                }
            }
        }

        /// <summary>
        /// Called when bytes are received on the server socket.
        /// </summary>
        public event ReceivedEventHandler ReceivedEvent
        {
            // Same compare-and-swap subscription pattern as ConnectedEvent, applied to the
            // Received field.
            add
            {
                ReceivedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Received;
                    ReceivedEventHandler newHandler = (ReceivedEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<ReceivedEventHandler>(ref Received, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
            remove
            {
                ReceivedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Received;
                    ReceivedEventHandler newHandler = (ReceivedEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<ReceivedEventHandler>(ref Received, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
        }
        /// <summary>
        /// Delegate represents defining a method that will handle ReceiveEvent.
        /// </summary>
        public delegate void ReceivedEventHandler(CommTCPServer server, ReceivedEventArgs args);
        /// <summary>
        /// Arguments provided to a ReceivedEvent handler.
        /// </summary>
        public class ReceivedEventArgs : EventArgs
        {
            private byte[] _receiveBytes;
            public bool Broadcast;
            /// <summary>
            /// How many bytes from the front of ReceiveBytes the handler consumed; that many are
            /// dequeued afterwards. For example, with 10 bytes received and 6 reported, the next
            /// event starts with the remaining 4 bytes plus any new ones.
            /// </summary>
            public int NumReceiveBytesProcessed;
            private byte[] _replyBytes;
            public object State;
            public byte[] ReceiveBytes { get { return _receiveBytes; } }
            /// <summary>
            /// The getter is internal, so handlers can only set a reply, and RaiseReceivedEvent is
            /// what reads and sends it.
            /// </summary>
            public byte[] ReplyBytes { internal get { return _replyBytes; } set { _replyBytes = value; } }
            /// <summary>
            /// The encoding used for this client's text.
            /// </summary>
            public Encoding Encoding { get { return _encoding; } set { _encoding = value; } }
            /// <summary>
            /// This ASCII default is overwritten by the constructor with the client's current
            /// encoding.
            /// </summary>
            private Encoding _encoding = Encoding.ASCII;

            public ReceivedEventArgs(byte[] received, object state, bool broadcast, Encoding encoding)
			{
				State = state;
				_receiveBytes = received;
				Broadcast = broadcast;
				Encoding = encoding;
			}
        }
        /// <summary>
        /// Raises the ReceivedEvent.
        /// </summary>
        /// <param name="client"></param>
        private void RaiseReceivedEvent(Client client)
        {
            // With no subscriber nothing is dequeued, so received bytes keep accumulating in the
            // client's queue.
            if (Received != null)
            {
                byte[] bytes;
                // Copies the queue under its lock so handlers get a snapshot array and need no
                // locking of their own.
                lock (client.received)
                    bytes = client.received.ToArray(); // cheaper than using locks in event handlers

                ReceivedEventArgs args = new ReceivedEventArgs(bytes, client.state, client.broadcast, client.Encoding);
                // Unlike the connected and disconnected events, handler exceptions are not caught
                // here; they reach ReceiveCallback, which removes the client.
                Received(this, args);
                client.state = args.State;
                client.broadcast = args.Broadcast;
                // Changes a handler made to state, broadcast and encoding persist on the client
                // for later events and for Broadcast.
                client.Encoding = args.Encoding;

                // send reply bytes
                if (args.ReplyBytes != null && args.ReplyBytes.Length > 0)
                {
                    // The reply is sent synchronously on the receive callback thread before any
                    // processed bytes are dropped.
                    client.client.Client.Send(args.ReplyBytes);
                }

                if (args.NumReceiveBytesProcessed > 0)
                {
                    lock (client.received)
                    {
                        // Removes exactly the reported count; asking for more than is queued makes
                        // Dequeue throw InvalidOperationException, which ReceiveCallback handles
                        // by removing the client.
                        for (int i = 0; i < args.NumReceiveBytesProcessed; ++i)
                        {
                            client.received.Dequeue();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a socket connection is closed (for any reason).
        /// </summary>
        public event DisconnectedEventHandler DisconnectedEvent
        {
            add
            {
                DisconnectedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Disconnected;
                    DisconnectedEventHandler newHandler = (DisconnectedEventHandler)Delegate.Combine(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<DisconnectedEventHandler>(ref Disconnected, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
            remove
            {
                DisconnectedEventHandler previousHandler, currentHandler;
                do
                {
                    previousHandler = Disconnected;
                    DisconnectedEventHandler newHandler = (DisconnectedEventHandler)Delegate.Remove(previousHandler, value);
                    currentHandler = Interlocked.CompareExchange<DisconnectedEventHandler>(ref Disconnected, newHandler, previousHandler);
                } while (previousHandler != currentHandler);
            }
        }
        /// <summary>
        /// Delegate that defines the method signature for a method handling DisconnectedEvent.
        /// </summary>
        public delegate void DisconnectedEventHandler(CommTCPServer server, DisconnectedEventArgs args);
        /// <summary>
        /// Arguments provided to DisconnectedEvent handlers.
        /// </summary>
        public class DisconnectedEventArgs : EventArgs
        {
            public object State;
            public bool Broadcast;
            public DisconnectedEventArgs(object state, bool broadcast)
			{
				this.State = state;
				this.Broadcast = broadcast;
			}
        }
        /// <summary>
        /// Raises the DisconnectedEvent and handles any exceptions from the event handlers.
        /// </summary>
        /// <param name="client"></param>
        private void RaiseDisconnectedEvent(Client client)
        {
            if (Disconnected != null)
            {
                try
                {
                    // Exceptions from handlers are swallowed, so RemoveClient goes on to remove
                    // and close the client regardless.
                    DisconnectedEventArgs args = new DisconnectedEventArgs(client.state, client.broadcast);
                    Disconnected(this, args);
                    client.state = args.State;
                    client.broadcast = args.Broadcast;
                }
                #pragma warning disable 168
                catch (Exception ex)
                #pragma warning restore 168
                {
                }
            }
        }

        /// <summary>
        /// Remove the indicated client (somewhere) from the _clients list and close its connection.
        /// </summary>
        /// <param name="client"></param>
        private void RemoveClient(Client client)
        {
            // The whole removal runs under the list lock. The Contains check turns a second
            // removal of the same client into a no-op, so the disconnected event is raised at most
            // once per client.
            lock (_clients)
            {
                try
                {
                    if (_clients.Contains(client))
                    {
                        // Raised before the client is removed and closed, so handlers run while
                        // the connection is still open.
                        RaiseDisconnectedEvent(client);
                        _clients.Remove(client);
                        client.client.Close();
                        Console.WriteLine("Removing client");
                    }
                }
                #pragma warning disable 168
                catch (Exception ex)
                #pragma warning restore 168
                {
                }
            }
        }

        /// <summary>
        /// Broadcasts text to all connected clients whose broadcast flag is set.
        /// </summary>
        /// <param name="message">The message to broadcast.</param>
        public void Broadcast(string message)
        {
            byte[] buf;
            lock (_clients)
            {
                try
                {
                    foreach (Client client in _clients)
                    {
                        if (client.broadcast)
                        {
                            // Each client's bytes come from its own encoding, and a send failure
                            // is swallowed so one broken socket does not stop delivery to the
                            // rest.
                            lock (client.client)
                            {
                                try
                                {
                                    buf = client.Encoding.GetBytes(message);
                                    client.client.Client.Send(buf, SocketFlags.None);
                                }
                                #pragma warning disable 168
                                catch (Exception ex)
                                #pragma warning restore 168
                                {
                                }
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Set by Start and cleared by Stop; AcceptCallback reads this field rather than its async
        /// state to decide whether to keep accepting.
        /// </summary>
        private TcpListener _listener;
        private IPEndPoint _endPoint;
        private ConnectedEventHandler Connected;
        private ReceivedEventHandler Received;
        private DisconnectedEventHandler Disconnected;
        /// <summary>
        /// Sent ASCII-encoded to connections turned away when the server is full.
        /// </summary>
        public string ServerFullMessage = "Server Full\r\n";
        /// <summary>
        /// A value of zero or less disables the limit, because AcceptCallback only checks it when
        /// it is greater than zero.
        /// </summary>
        private int _maxClients = -1;
        private List<Client> _clients = new List<Client>();	
		public CommTCPServer(int port, int maxClients)
		{
			// Zero is rejected, but negative values are allowed and mean unlimited. With
			// maxClients 2, a third concurrent connection gets ServerFullMessage and is closed.
			if (maxClients == 0)
			{
				throw new InvalidOperationException();
			}

			_maxClients = maxClients;

			// IPAddress.Any listens on all local interfaces at the given port.
			_endPoint = new IPEndPoint(IPAddress.Any, port);
		}

		public void Start()
		{
            _listener = new TcpListener(_endPoint);
			_listener.Start();
			_listener.BeginAcceptTcpClient(new AsyncCallback(AcceptCallback), _listener);
		}

		/// <summary>
		/// Stops accepting connections and disconnects all clients.
		/// </summary>
		public void Stop()
		{
			// Clearing the field before stopping matters: the pending accept completes when the
			// listener stops, and AcceptCallback then sees null and neither accepts nor re-arms.
			TcpListener listener = _listener;
			_listener = null;
			listener.Stop();

			lock (_clients)
			{
				// DisconnectedEvent is not raised here, and the later failing receive callbacks
				// find the list already cleared, so RemoveClient does nothing for them.
				foreach (Client c in _clients)
				{
					c.client.Close();
					c.client = null;
				}
				_clients.Clear();
			}
		}

		private void AcceptCallback(IAsyncResult ar)
		{
			// A null listener means Stop has run, so the callback does nothing and does not start
			// another accept.
			if (_listener != null)
			{
                TcpClient client = null;
                try
                {
                    client = _listener.EndAcceptTcpClient(ar);

                    // For example, with _maxClients 5 and 5 clients listed, the sixth connection
                    // is rejected.
                    if (_maxClients > 0 && _clients.Count >= _maxClients)
                    {
                        // If this send or close throws, the catch below closes the TcpClient.
                        client.Client.Send(Encoding.ASCII.GetBytes(ServerFullMessage));
                        client.Client.Close();
                    }
                    else
                    {
                        Client c = new Client();
                        c.client = client;
                        // The Client object is the async state, which lets ReceiveCallback find
                        // this connection's buffer and queue.
                        c.client.Client.BeginReceive(c.receiveBuf, 0, c.receiveBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), c);

                        // Raising the event and adding the client under the list lock makes
                        // Broadcast and RemoveClient wait until the handler has set state and the
                        // broadcast flag.
                        lock (_clients)
                        {
                            RaiseConnectedEvent(c);
                            _clients.Add(c);
                        }
                    }
                }
                #pragma warning disable 168
                catch (Exception ex)
                #pragma warning restore 168
                {
                    // A client that could not be told the server is full, or not started, is
                    // closed here.
                    if (client != null)
                        client.Close();
                }
                finally
                {
                    // re-establish the callback
                    try
                    {
                        // Re-arms after both success and failure, so one bad connection does not
                        // stop further accepts.
                        if (_listener != null) // ensure we haven't been asked to stop
                        {
                            _listener.BeginAcceptTcpClient(new AsyncCallback(AcceptCallback), null);
                        }
                    }
                    #pragma warning disable 168
                    catch (Exception ex)
                    #pragma warning restore 168
                    {
                    }
                }
			}
		}

		private void ReceiveCallback(IAsyncResult ar)
		{
			try
			{
				Client client = (Client)ar.AsyncState;
				// EndReceive returns 0 when the peer has shut down its side of the connection.
				int bytesRead = client.client.Client.EndReceive(ar);
				// Zero bytes, a readable poll and a zero-byte peek together mean the peer has
				// closed. Throwing SocketException sends this into the same removal path as real
				// socket errors.
				if (bytesRead == 0 && client.client.Client.Poll(0, SelectMode.SelectRead)) // disconnected
				{
					byte[] buf = new byte[1];
					if (client.client.Client.Receive(buf, SocketFlags.Peek) == 0)
					{
						throw new SocketException((int)SocketError.ConnectionAborted);
					}
				}

				if (bytesRead > 0)
				{
					lock (client.received)
					{
						// Copies only the bytesRead bytes that arrived. A 300-byte message arrives
						// over at least three callbacks, and each one raises the event with
						// everything queued so far.
						for (int i = 0; i < bytesRead; ++i)
						{
							client.received.Enqueue(client.receiveBuf[i]);
						}
					}

					RaiseReceivedEvent(client);
				}

                // re-establish callback
                Client c = (Client)ar.AsyncState;
                // The next receive is started only after the handlers and the reply have finished,
                // so events for one client never overlap.
                c.client.Client.BeginReceive(c.receiveBuf, 0, c.receiveBuf.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), c);
			}
			#pragma warning disable 168
            catch (ObjectDisposedException ode)
            {
                // Every catch logs and removes the client without starting a new receive, which
                // ends this connection's receive loop.
                Trace.TraceError("ObjectDisposedException at CommTCPServer:126");
                Trace.TraceError(String.Format("SocketException = {0}", ode.Message));
                RemoveClient((Client)ar.AsyncState);
            }
            catch (SocketException se)
            {
                Trace.TraceError("SocketException at CommTCPServer:128");
                Trace.TraceError(String.Format("SocketException = {0}", se.Message));
                RemoveClient((Client)ar.AsyncState);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Exception at CommTCPServer:130");
                Trace.TraceError(String.Format("SocketException = {0}", ex.Message));
                RemoveClient((Client)ar.AsyncState);
            }
			#pragma warning restore 168
		}


        // TCP/IP client
        private class Client
        {
            public TcpClient client;
            /// <summary>
            /// Mirror the values passed in and out of the event args, so they persist between
            /// events.
            /// </summary>
            public object state;
            public bool broadcast;
            /// <summary>
            /// A single 128-byte buffer reused for every receive; its bytes are queued before the
            /// next BeginReceive overwrites it.
            /// </summary>
            public byte[] receiveBuf = new byte[128];
            /// <summary>
            /// Locked both by ReceiveCallback when it enqueues and by RaiseReceivedEvent when it
            /// takes a snapshot or dequeues.
            /// </summary>
            public Queue<byte> received = new Queue<byte>();
            public Encoding Encoding = Encoding.ASCII;
        }
	}
}
