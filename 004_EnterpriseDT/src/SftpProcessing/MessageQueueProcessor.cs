/*
 * Runs a session's queued SFTP read, write, set-stat and close requests one at a time on a single
 * background worker thread, sending each reply through the server itself. Enqueue appends a
 * request, signals the event and starts the worker if none is running. The worker takes requests
 * from the front of the list under its lock, dispatches them by message type and waits on the
 * event when nothing is left. If no signal arrives within 15 seconds and the list is still empty,
 * it clears threadRunning and exits, so the next Enqueue starts a fresh thread. Set-stat requests
 * for a path that still has an open handle are held back and applied when that handle closes.
 */
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using SftpFileHandles;
using SftpDataReplies;
using VirtualFiles;
using EnterpriseDT.Util.Debug;
using SftpServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SftpWriteRequests;
using SftpQueuing;
namespace SftpProcessing
{
	internal class MessageQueueProcessor
	{
		private static Logger log;
		/// <summary>
		/// Set by Enqueue and Stop, and reset by the worker only when it has just emptied the
		/// request list.
		/// </summary>
		private ManualResetEvent messageAvailable;

		/// <summary>
		/// Used as a FIFO, and its lock also guards threadRunning.
		/// </summary>
		private List<QueuedRequest> requests;

		/// <summary>
		/// Set-stat requests waiting for a path's handle to close; it is touched only while holding
		/// the server's path handle map lock.
		/// </summary>
		private Queue<QueuedRequest> deferredMessages;

		private SftpSubsystemServer server;

		/// <summary>
		/// Changed only under the requests lock. WaitForMessages clears it only after seeing an
		/// empty list under that same lock, so a concurrent Enqueue either adds before that check
		/// and is served by the running worker, or sees false and starts a new thread.
		/// </summary>
		private bool threadRunning;

		private bool stopping;

		private Exception exception;

		internal Exception Exception
		{
			get
			{
				return this.exception;
			}
		}

		static MessageQueueProcessor()
		{
			MessageQueueProcessor.log = Logger.GetLogger("MessageQueueProcessor");
		}

		internal MessageQueueProcessor(SftpSubsystemServer server)
		{
			this.messageAvailable = new ManualResetEvent(false);
			this.requests = new List<QueuedRequest>();
			this.deferredMessages = new Queue<QueuedRequest>();
			this.server = server;
		}

		private bool IsQueueEmpty()
		{
			bool result;
			lock (this.requests)
			{
				result = this.requests.Count == 0;
			}
			return result;
		}

		/// <summary>
		/// Sets the flag and then wakes the worker so the loop condition is rechecked; a request
		/// already being processed still finishes.
		/// </summary>
		internal void Stop()
		{
			this.stopping = true;
			this.messageAvailable.Set();
		}

		internal void Enqueue(QueuedRequest request)
		{
			lock (this.requests)
			{
				this.requests.Add(request);
				this.messageAvailable.Set();
				if (!this.threadRunning)
				{
					this.threadRunning = true;
					new Thread(new ThreadStart(this.ProcessMessages)).Start();
				}
			}
		}

		/// <summary>
		/// Appends without signalling or starting a thread, so it depends on the running worker;
		/// WaitForMessages still returns true after its timeout when the list is not empty.
		/// </summary>
		internal void Requeue(QueuedRequest request)
		{
			MessageQueueProcessor.log.Debug("Requeue message {0}", new object[]
			{
				request.Message.GetRequestId()
			});
			lock (this.requests)
			{
				this.requests.Add(request);
			}
		}

		private void ProcessMessages()
		{
			try
			{
				Logger.SetTag(this.server.GetLogTag());
				while (!this.stopping)
				{
					QueuedRequest request = null;
					lock (this.requests)
					{
						if (this.requests.Count > 0)
						{
							request = this.requests[0];
							this.requests.RemoveAt(0);
						}
						// Resetting only when the list is now empty keeps the event set while
						// requests remain, so the next wait returns at once.
						if (this.requests.Count == 0)
						{
							this.messageAvailable.Reset();
						}
					}
					if (request != null)
					{
						SFTPMessage message = request.Message;
						OpenFileHandle fileDetails = request.FileDetails;
						if (message is SftpReadRequests.ReadRequest)
						{
							this.ProcessRead((SftpReadRequests.ReadRequest)message, fileDetails);
							continue;
						}
						if (message is SftpWriteRequests.WriteRequest)
						{
							this.ProcessWrite((SftpWriteRequests.WriteRequest)message, fileDetails);
							continue;
						}
						if (message is SftpSetStatRequests.SetStatRequest || message is SftpFSetStatRequests.FSetStatRequest)
						{
							this.ProcessSetStat(request);
							continue;
						}
						if (message is SftpCloseRequests.CloseRequest)
						{
							this.ProcessClose(request);
							continue;
						}
						// A message of any other type goes back to the end of the list, and the
						// worker waits before taking the next request.
						this.Requeue(request);
						if (this.WaitForMessages())
						{
							continue;
						}
						break;
					}
					// Nothing was dequeued; block until signalled or until the idle timeout ends
					// the thread.
					if (!this.WaitForMessages())
					{
						break;
					}
				}
			}
			catch (Exception exception)
			{
				MessageQueueProcessor.log.Error("Error in ProcessMessages()", exception);
			}
			finally
			{
				MessageQueueProcessor.log.Debug("Exiting ProcessMessages()");
				Logger.ClearTag();
			}
		}

		/// <summary>
		/// Returns true when signalled, or when the 15-second wait times out but requests are still
		/// listed. Returns false only when it has recorded that the thread is stopping because it
		/// is idle.
		/// </summary>
		private bool WaitForMessages()
		{
			bool result;
			if (!this.messageAvailable.WaitOne(15000, false))
			{
				lock (this.requests)
				{
					if (this.requests.Count == 0)
					{
						this.threadRunning = false;
						MessageQueueProcessor.log.Debug("Ending message thread as idle");
						result = false;
						return result;
					}
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Replies with a data packet, or with status 1 (SFTP end-of-file) when the offset is at or
		/// past the stream length or nothing could be read. Example: length 1000, offset 800,
		/// requested 4096 gives a buffer of min(4096, 200) = 200 bytes.
		/// </summary>
		private void ProcessRead(SftpReadRequests.ReadRequest a, OpenFileHandle b)
		{
			try
			{
				bool flag = false;
				if (a.GetOffset() >= b.GetStream().Length)
				{
					flag = true;
				}
				else
				{
					if (b.GetPosition() != a.GetOffset())
					{
						b.GetStream().Seek(a.GetOffset(), SeekOrigin.Begin);
						if (MessageQueueProcessor.log.DebugEnabled)
						{
							MessageQueueProcessor.log.Log(Level.DEBUG, "Seek to " + a.GetOffset() + "(currently at " + b.GetPosition() + ")", new object[0]);
						}
						b.SetPosition(a.GetOffset());
					}
					long remaining = b.GetStream().Length - a.GetOffset();
					byte[] array = new byte[(int)Math.Min((long)a.Length, remaining)];
					int num = b.GetStream().Read(array, 0, array.Length);
					if (num != 0)
					{
						b.SetPosition(b.GetPosition() + (long)num);
						// Trims the buffer to the bytes actually read, so the packet carries no
						// unread zero bytes.
						if (num != array.Length)
						{
							byte[] array2 = new byte[num];
							Buffer.BlockCopy(array, 0, array2, 0, num);
							array = array2;
						}
						DataPacket m = new DataPacket(a.GetRequestId(), array);
						this.server.SendMessage(m);
						this.server.Session.Site.GetMonitor().Add(MonitorCounter.BytesDownloaded, MonitorProtocol.SSH, (long)array.Length);
						b.SetBytesTransferred(b.GetBytesTransferred() + (long)array.Length);
					}
					else
					{
						flag = true;
					}
				}
				if (flag)
				{
					if (MessageQueueProcessor.log.DebugEnabled)
					{
						MessageQueueProcessor.log.Log(Level.DEBUG, b.Path.GetFullPath() + ": EOF reached", new object[0]);
					}
					this.server.SendStatus(a.GetRequestId(), 1, "");
				}
			}
			catch (Exception exception)
			{
				this.exception = exception;
				MessageQueueProcessor.log.Error(b.Path.GetFullPath() + ": read file failed", exception);
				try
				{
					// Status 4 is the generic SFTP failure code; failure to send it is only
					// logged.
					this.server.SendStatus(a.GetRequestId(), 4, "read error");
				}
				catch (Exception exception2)
				{
					MessageQueueProcessor.log.Error("Failed to send status message", exception2);
				}
			}
		}

		/// <summary>
		/// Seeks when needed, reserves quota for growth, writes, updates counters and replies with
		/// status 0. Example with quota, size 1000, offset 1500, 200 bytes: 500 is reserved for the
		/// gap, then 200 more because 1700 &gt; 1000, and Size becomes 1700.
		/// </summary>
		private void ProcessWrite(SftpWriteRequests.WriteRequest a, OpenFileHandle b)
		{
			try
			{
				if (MessageQueueProcessor.log.DebugEnabled)
				{
					MessageQueueProcessor.log.Log(Level.DEBUG, "Writing at offset {0} requestid {1}", new object[]
					{
						a.GetOffset(),
						a.GetRequestId()
					});
				}
				if (b.GetPosition() != a.GetOffset())
				{
					if (b.GetHasQuota() && a.GetOffset() > b.Size)
					{
						this.server.Session.ReserveQuota(a.GetOffset() - b.Size);
					}
					b.GetStream().Seek(a.GetOffset(), SeekOrigin.Begin);
					if (MessageQueueProcessor.log.DebugEnabled)
					{
						MessageQueueProcessor.log.Log(Level.DEBUG, "Seek to offset {0} (currently at {1})", new object[]
						{
							a.GetOffset(),
							b.GetPosition()
						});
					}
					b.SetPosition(a.GetOffset());
				}
				if (a.GetOffset() + (long)a.GetData().Length > b.Size)
				{
					if (b.GetHasQuota())
					{
						this.server.Session.ReserveQuota(a.GetData().Length);
					}
					b.Size = a.GetOffset() + (long)a.GetData().Length;
				}
				// If quota reservation throws first, nothing is written and the position is
				// unchanged.
				b.GetStream().Write(a.GetData(), 0, a.GetData().Length);
				b.SetBytesTransferred(b.GetBytesTransferred() + (long)a.GetData().Length);
				this.server.Session.Site.GetMonitor().Add(MonitorCounter.BytesUploaded, MonitorProtocol.SSH, (long)a.GetData().Length);
				if (MessageQueueProcessor.log.DebugEnabled)
				{
					MessageQueueProcessor.log.Log(Level.DEBUG, "Wrote {0} bytes to {1} at offset {2}", new object[]
					{
						a.GetData().Length,
						b.Path.GetFullPath(),
						b.GetPosition()
					});
				}
				// Advanced after the debug log, so the log shows the starting offset of the write.
				b.SetPosition(b.GetPosition() + (long)a.GetData().Length);
				this.server.SendStatus(a.GetRequestId(), 0, "");
			}
			catch (QuotaException exception)
			{
				this.exception = exception;
				MessageQueueProcessor.log.Error("Write file failed (" + b.Path.GetFullPath() + ")", exception);
				try
				{
					// Status 15 is the SFTP quota-exceeded code.
					this.server.SendStatus(a.GetRequestId(), 15, "exceeded quota");
				}
				catch (Exception exception2)
				{
					MessageQueueProcessor.log.Error("Failed to send status message", exception2);
				}
			}
			catch (Exception exception3)
			{
				this.exception = exception3;
				MessageQueueProcessor.log.Error("Write file failed (" + b.Path.GetFullPath() + ")", exception3);
				try
				{
					this.server.SendStatus(a.GetRequestId(), 4, "write error");
				}
				catch (Exception exception4)
				{
					MessageQueueProcessor.log.Error("Failed to send status message", exception4);
				}
			}
		}

		/// <summary>
		/// Success is replied at once whether the attributes were applied now or deferred until the
		/// path's handle closes.
		/// </summary>
		internal void ProcessSetStat(QueuedRequest a)
		{
			try
			{
				MessageQueueProcessor.log.Debug("ProcessSetStat {0}", new object[]
				{
					a.Message.GetRequestId()
				});
				// Holding the path handle map lock makes the open-handle check and deferral atomic
				// with ProcessClose's removal and flush, so a deferred request cannot miss its
				// flush.
				lock (this.server.GetPathHandles())
				{
					if (this.server.GetPathHandles().ContainsKey(a.FileDetails.Path.GetFullPath()))
					{
						this.deferredMessages.Enqueue(a);
					}
					else
					{
						this.ApplySetStat(a.Message, a.FileDetails.Path);
					}
				}
				this.server.SendStatus(a.Message.GetRequestId(), 0, "");
			}
			catch (Exception exception)
			{
				MessageQueueProcessor.log.Error("Failed to send status message for request {0}", exception, new object[]
				{
					a.Message.GetRequestId()
				});
			}
		}

		/// <summary>
		/// Closes the handle and unregisters it from both maps, then applies any set-stat requests
		/// deferred for its path, all under one lock. After that it counts the file as uploaded or
		/// downloaded and replies with close error or success depending on the handle's recorded
		/// close exception.
		/// </summary>
		internal void ProcessClose(QueuedRequest a)
		{
			SFTPMessage message = a.Message;
			OpenFileHandle fileDetails = a.FileDetails;
			try
			{
				MessageQueueProcessor.log.Log(Level.DEBUG, "Closing file handle " + fileDetails.GetHandleId(), new object[0]);
				lock (this.server.GetPathHandles())
				{
					fileDetails.Close();
					this.server.GetFileHandles().Remove(fileDetails.GetHandleId());
					this.server.GetPathHandles().Remove(fileDetails.Path.GetFullPath());
					this.FlushDeferredMessages(fileDetails);
				}
				MessageQueueProcessor.log.Log(Level.DEBUG, "Removed file handle " + fileDetails.GetHandleId(), new object[0]);
				this.server.Session.Site.GetMonitor().Increment((!fileDetails.Read) ? MonitorCounter.FilesUploaded : MonitorCounter.FilesDownloaded, MonitorProtocol.SSH);
				if (fileDetails.Exception != null)
				{
					this.server.SendStatus(message.GetRequestId(), 4, "close error");
				}
				else
				{
					this.server.SendStatus(message.GetRequestId(), 0, "Handle closed");
				}
			}
			catch (Exception exception)
			{
				MessageQueueProcessor.log.Error("Failed to close and notify", exception);
			}
		}

		/// <summary>
		/// Rotates the queue exactly Count times, applying requests for this handle's path and
		/// re-enqueuing the rest in their original order. Example: [A(p1), B(p2), C(p1)] closing p1
		/// applies A and C and leaves [B].
		/// </summary>
		internal void FlushDeferredMessages(OpenFileHandle a)
		{
			MessageQueueProcessor.log.Debug(this.deferredMessages.Count + " remaining messages to process");
			for (int count = this.deferredMessages.Count; count > 0; count--)
			{
				QueuedRequest request = this.deferredMessages.Dequeue();
				if (request.FileDetails.Path.GetFullPath() == a.Path.GetFullPath())
				{
					this.ApplySetStat(request.Message, a.Path);
				}
				else
				{
					this.deferredMessages.Enqueue(request);
				}
			}
		}

		/// <summary>
		/// Both request kinds set attributes on the given virtual file with the same final false
		/// argument; any other message is only logged.
		/// </summary>
		internal void ApplySetStat(SFTPMessage a, VirtualFile b)
		{
			if (a is SftpSetStatRequests.SetStatRequest)
			{
				MessageQueueProcessor.log.Debug("Processing FXP_SETSTAT request id {0}", new object[]
				{
					a.GetRequestId()
				});
				SftpSetStatRequests.SetStatRequest setStatRequest = (SftpSetStatRequests.SetStatRequest)a;
				this.server.SetAttributes(setStatRequest.GetRequestId(), setStatRequest.GetAttributes(), b, false);
				return;
			}
			if (a is SftpFSetStatRequests.FSetStatRequest)
			{
				MessageQueueProcessor.log.Debug("Processing FXP_FSETSTAT request id {0}", new object[]
				{
					a.GetRequestId()
				});
				SftpFSetStatRequests.FSetStatRequest fSetStatRequest = (SftpFSetStatRequests.FSetStatRequest)a;
				this.server.SetAttributes(fSetStatRequest.GetRequestId(), fSetStatRequest.GetAttributes(), b, false);
				return;
			}
			MessageQueueProcessor.log.Warn("Message not processed: " + a.Name);
		}
	}
}
