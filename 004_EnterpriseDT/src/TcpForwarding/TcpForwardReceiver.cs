/*
 * Forwards bytes in both directions between an SSH server channel and a TCP connection to a given
 * host and port. The constructor opens an IPv4 socket and starts an asynchronous connect.
 * OnConnect flushes any data that Write buffered before the connection was up, marks the receiver
 * connected and starts a receive loop that hands each chunk to channel.Write. Socket end-of-stream
 * closes the channel with exit status 0, and any failure closes it with status 1. pendingLock
 * guards the connected flag and pendingData, which Write, the connect callback and CloseSocket
 * share across threads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using EnterpriseDT.Util.Debug;
using Transport.Channels;
using App.Sessions;

namespace TcpForwarding
{
	/// <summary>
	/// This class implements a TCP/IP port forwarder to a destination host
	/// </summary>
	internal class TcpForwardReceiver : IDataChannel
	{
        private static Logger log = Logger.GetLogger("TCPIPForward");
		
        /// <summary>
        /// The SSH side: bytes read from the socket are written to it, and the exit status and
        /// close are sent through it.
        /// </summary>
        private SshServerChannels.SshServerChannel channel;
        protected SftpSession Details;
		
        private string remoteHost;
        private int remotePort;

        private Socket socket;
        /// <summary>
        /// Reused by every receive; the next receive is posted only after channel.Write returns, so
        /// one buffer serves all reads.
        /// </summary>
        private byte[] receiveBuffer;
        private bool connected;

        /// <summary>
        /// Holds bytes written before the connection completes; it is null once CloseSocket has
        /// run, after which Write discards data.
        /// </summary>
        private MemoryStream pendingData; 
        private object pendingLock;
        
        /// <summary>
        /// Set to 1 just before each CloseWithError call, and reported to the channel by it.
        /// </summary>
        private int exitStatus;
		
        private ILogTag logTag;

        internal TcpForwardReceiver(SshServerChannels.SshServerChannel channel, SftpSession session, string host, int port, int originPort, ILogTag tag)
        {
            receiveBuffer = new byte[65535];
            pendingLock = new Object();
            this.channel = channel;
            Details = session;
            remoteHost = host;
            remotePort = port;
            pendingData = new MemoryStream();
            logTag = tag;
            try {
	            // The socket is IPv4 only. Any exception from creating, resolving or starting the
	            // connect closes the channel with status 1, and the debug line below still runs.
	            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
	            socket.NoDelay = true;
	            IPAddress address = EnterpriseDT.Net.AddressResolver.Resolve(host);
	            socket.BeginConnect(new IPEndPoint(address, port), new AsyncCallback(OnConnect), null);
            } catch (Exception ex) {
	            log.Error("Connect error: " + ex.Message);
	            exitStatus = 1;
	            CloseWithError();
            }
            log.Debug("Set up TCP/IP forward to {0}:{1} on channel {2}", host, port, channel.LocalId);
        }

        internal void OnConnect(IAsyncResult result)
        {
            try {
                Logger.SetTag(logTag);
                socket.EndConnect(result);

                // The connected flag is set under this lock after the buffered data is flushed
                // in one send, so a Write racing with this block either buffers before the flush
                // or sends after it.
                lock(pendingLock) {
                    // All buffered bytes go out in a single send; the length is passed as the
                    // async state so OnSendComplete can check it was sent in full.
                    if(pendingData.Length > 0) {
                        byte[] data = pendingData.ToArray();
                        pendingData.Close();
                        pendingData = new MemoryStream();
                        socket.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(OnSendComplete), data.Length);
                    }
                    connected = true;
                }

                // Receiving starts only after the flush and the connected flag, so the receive
                // loop never runs before the connection is marked up.
                socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
            } catch (Exception ex) {
                log.Error("Connect error: " + ex.Message);
                exitStatus = 1;
                CloseWithError();
            }
            Logger.ClearTag();
        }

		private void OnReceive(IAsyncResult result)
		{
		    try {		        
    		    Logger.SetTag(logTag);
    			if (null != socket)
    			{
    				try
    				{
    					int bytesRead = socket.EndReceive(result);
    					
    					// A zero-byte read means the remote host ended the stream, which is
    					// treated as a clean close with status 0.
    					if (bytesRead > 0)
    					{
                            log.Log(Level.ALL, "OnReceive {0} bytes (from {1}:{2})", bytesRead, 
                                remoteHost, remotePort);
    						channel.Write(receiveBuffer, 0, bytesRead);
    						// Reposts the receive only after this chunk is forwarded, keeping
    						// exactly one receive pending at a time.
    						socket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, new AsyncCallback(OnReceive), null);
    					}
    					else
    					{
                            log.Debug("{1}:{2} has closed the connection", remoteHost, remotePort);
                            CloseSuccess2();
    					}
    				}
    				catch(ObjectDisposedException) {
			    		log.Debug("Socket closed");
                        exitStatus = 1;
                        CloseWithError();
    				}
    				catch(SocketException ex) {
    				    // These two codes are logged as a warning rather than an error, but both
    				    // paths still close with status 1.
    				    if(ex.ErrorCode != 10053 && ex.ErrorCode != 10054) {
    					    log.Error("Receive error: " + ex.Message);
    					} else {
    					    log.Warn("Connection abruptly closed: {0}", null, ex.Message);
    					}
                        exitStatus = 1;
                        CloseWithError();
    				}
    				catch(Exception ex) 
    				{
    					log.Error("Receive error: " + ex.Message, ex);
                        exitStatus = 1;
                        CloseWithError();
    				}
    			} else {
    			    // The socket is null after CloseSocket, so a late callback is ignored.
    			    log.Debug("OnReceive: socket closed - ignoring data");    
    			}
		    } finally {
		        Logger.ClearTag();
		    }
		}

        public string Name()
        {
            return "SSH";
        }

        public void Write(byte[] data, int offset, int count)
        {
            // The connected flag is read under pendingLock: before the connection is up, data is
            // appended to pendingData and sent by OnConnect ahead of later data; once the socket
            // is closed it is dropped.
            lock(pendingLock) {
                if(connected) {
		            try {
		                // The count travels as async state; for example, a 100-byte Write makes
		                // OnSendComplete expect 100 sent bytes.
		                socket.BeginSend(data, offset, count, SocketFlags.None, new AsyncCallback(OnSendComplete), count);
		            } catch(Exception ex) {
		                log.Error("send failed", ex);
                        exitStatus = 1;
                        CloseWithError();
		            }
                } else {
                    if(pendingData != null)
                        pendingData.Write(data, offset, count);
                }
            }
        }
		
		private void OnSendComplete(IAsyncResult result)
		{
		    int expected = (int)result.AsyncState;
		    try {
    	        Logger.SetTag(logTag);
                int sent = socket.EndSend(result);
                log.Debug("Sent {0} bytes to {1}:{2}", sent, remoteHost, remotePort);
                // A partial send counts as failure: 40 of an expected 100 bytes closes the channel
                // with status 1.
                if (sent != expected)
                {
                    log.Error("send failed - did not send entire buffer to host (" + sent + " != " + expected + ")");
                    exitStatus = 1;
                    CloseWithError();
                }
            } catch(ObjectDisposedException) {
    			log.Debug("Socket closed");
                exitStatus = 1;
                CloseWithError();
            } catch(Exception ex) {
                log.Error("send failed", ex);
                exitStatus = 1;
                CloseWithError();
            }
            Logger.ClearTag();
		}
		
		/// <summary>
		/// Closes the socket and drops the pending buffer. Any exception is swallowed. Afterwards
		/// Write discards data and OnReceive ignores callbacks.
		/// </summary>
		private void CloseSocket()
		{
            try {
                if (null != socket)
                {
                    socket.Close();
                    socket = null;
                }
                lock(pendingLock) {
                    pendingData.Close();
                    pendingData = null;
                }
            } catch (Exception) {
            }
		}
		
		public void OnExtendedData(int type, byte[] data)
		{
            log.Debug("OnExtendedData(type=" + type + ")");			
		}

		/// <summary>
		/// Closes the socket before reporting exitStatus and closing the channel. An exception at
		/// any step is logged, and the steps after it are skipped.
		/// </summary>
		internal void CloseWithError()
		{   
		    try {
                log.Info("CloseError(status=" + exitStatus + ")");
                this.CloseSocket();
                channel.SendExitStatus(exitStatus);
                channel.CloseIfOpen();
		    } catch(Exception ex) {
		        log.Error("Error while closing", ex);
		    }
		}

		/// <summary>
		/// Same close sequence as CloseWithError but always reports status 0, with no exception
		/// handling.
		/// </summary>
		internal void CloseSuccess2()
		{
            log.Info("CloseSuccess()");
            CloseSocket();
            channel.SendExitStatus(0);
            channel.CloseIfOpen();
		}
		
		/// <summary>
		/// Only closes the socket; no exit status is sent and the channel is left open.
		/// </summary>
		public void Flush()
		{
            log.Debug("Closed local forwarding receiver");
            CloseSocket();
		}
		
		/// <summary>
		/// Closes the socket and sends status 0, but unlike the close methods it does not close the
		/// channel.
		/// </summary>
		public void Connect()
		{
            log.Debug("OnChannelEOF()");
            CloseSocket();
            channel.SendExitStatus(0);
		}		
		
		/// <summary>
		/// Only logs the message and exception; nothing is closed.
		/// </summary>
		public void RaiseFailure(Exception ex, string message)
		{
            log.Debug(message, ex);
		}

		public void Disconnect()
		{
            log.Debug("Local forward receiver ready");
		}

		/// <summary>
		/// Only logs the type; the data is not forwarded.
		/// </summary>
		public void WriteEncoded(byte type, byte[] data, int offset, int count)
		{
            log.Debug("OnMiscPacket(" + type + ")");
		}
	}
	
}
