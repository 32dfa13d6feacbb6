/*
 * A write-only, non-seekable Stream that sends bytes to a remote file over an SFTP connection and
 * tracks the file offset itself. Write splits each buffer into chunks sized by the channel window
 * and the server write limit. Each chunk is either sent synchronously or posted, with its request
 * id kept. Ids are dropped as replies arrive, and Close checks the replies still outstanding
 * before closing the remote file.
 */
using System;
using SftpFiles;
using System.IO;
using System.Collections;
using EnterpriseDT.Util.Debug;

namespace App.Sftp
{
  internal class WriteStream : Stream
  {
    private static Logger log = Logger.GetLogger("SFTPFileStreamWriter");
    /// <summary>
    /// Offset of the next write, also reported as Length; in append mode it starts at the remote
    /// file's size.
    /// </summary>
    private long position = 0;
    private RemoteFileEntry remoteFile;
    /// <summary>
    /// Holds only posted writes whose reply had not arrived when last pruned.
    /// </summary>
    private ArrayList pendingRequestIds = new ArrayList();		//to hold request ids for parallel writes
    private bool parallelMode = true;

    public WriteStream(bool parallelMode, RemoteFileEntry file, bool append)
    {
      this.parallelMode = parallelMode;
      log.Debug("Parallel mode = " + parallelMode);
      if(file.GetContents() == null)
      {
        throw new IOException("The file does not have a valid handle!");
      }

      if(file.GetSftpConnection() == null)
      {
        throw new IOException("The file is not attached to an SFTP subsystem!");
      }

      this.remoteFile = file;
      if(append) this.position = file.GetAttributes().Size;
    }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { return this.position; } }
    public override long Position { get { return this.position; } set { throw new NotSupportedException("Cannot set Position"); } }

    public override void Flush()
    {
      // Do nothing, the client expects this method to be implemented
    }
    public override void SetLength(long a) { throw new NotSupportedException("SetLength not supported"); }
    public override int Read(byte[] a, int b, int c) { return 0; }
    public override long Seek(long a, SeekOrigin b) { throw new NotSupportedException("Seek not supported"); }
    public override void Write(byte[] a, int b, int c)
    {
      int totalWritten = 0;
      int bufferSizeNeededToWriteHere = 0;

      int n;
      int serverWriteLimit = remoteFile.GetSftpConnection().GetMaxWriteLength();

      while(totalWritten < c)
      {
        // Chunk size is the smaller of the channel write length and the server limit, less 60
        // bytes; e.g. window 32768 and limit 32000 give 31940.
        bufferSizeNeededToWriteHere = (remoteFile.GetSftpConnection().GetChannelWriteLength() < serverWriteLimit) ?
          remoteFile.GetSftpConnection().GetChannelWriteLength() : serverWriteLimit;

        bufferSizeNeededToWriteHere = bufferSizeNeededToWriteHere - 60;

        // With no room left, it blocks for window space and retries without advancing position.
        if(bufferSizeNeededToWriteHere <= 0)
        {
          remoteFile.GetSftpConnection().WaitForChannelWindow(60);
          continue;
        }

        //Write current chunk first
        n = (bufferSizeNeededToWriteHere < (c - totalWritten)) ? bufferSizeNeededToWriteHere : (c - totalWritten);

        if (parallelMode)
        {
          int reqId = remoteFile.GetSftpConnection().PostWrite(remoteFile.GetContents(), position, a, b + totalWritten, n);
          // Pruning before adding keeps the list from growing with writes already answered.
          RemoveCompletedRequests();
          pendingRequestIds.Add(reqId);
        }
        else
        {
          remoteFile.GetSftpConnection().WriteFile(remoteFile.GetContents(), position, a, b + totalWritten, n);					//write bytes
        }
        position += n;
        totalWritten += n;
      }
    }

    /// <summary>
    /// Rebuilds the list from ids whose reply has not yet been received; answered ids are removed
    /// here without their reply being checked.
    /// </summary>
    private void RemoveCompletedRequests()
    {
      ArrayList temp = new ArrayList();
      for (int i = 0; i < pendingRequestIds.Count; i++)
      {
        int reqId = (int) (pendingRequestIds[i]);
        if (remoteFile.GetSftpConnection().IsReplyReceived(reqId) == false)
        {
          temp.Add(reqId);
        }
      }
      pendingRequestIds = temp;
      return;
    }

		/// <summary>
		/// This method is called in Close in parallel mode to check the responses of the outstanding writes
		/// </summary>
    private void CheckPendingResponses()
    {
      for (int i = 0; i < pendingRequestIds.Count; i++)
      {
        int reqId = (int) (pendingRequestIds[i]);
        try
        {
          // A failing reply is rethrown as IOException, which ends the loop at the first failure.
          remoteFile.GetSftpConnection().CheckWriteReply(reqId);
        }
        catch (EnterpriseDT.Net.Ftp.Ssh.SFTPException ex)
        {
          throw new IOException(ex.Message);
        }
      }
    }

    public override void WriteByte(byte a)
    {
      byte[] temp = new byte[1];
      temp[0] = a;

      // Always synchronous, whatever the mode, so one byte goes out as one request.
      remoteFile.GetSftpConnection().WriteFile(remoteFile.GetContents(), position, temp, 0, 1);
      position += 1;
    }

    public override void Close()
    {
      if (parallelMode)
      {
        RemoveCompletedRequests();
        CheckPendingResponses(); // Call it only if the mode is parallel
      }
      // Not reached if a pending reply check throws.
      remoteFile.Close();
    }
  }
}
