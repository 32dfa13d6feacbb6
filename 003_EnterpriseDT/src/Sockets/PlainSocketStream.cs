namespace Sockets{using System;using System.Net.Sockets;using System.Collections;using System.IO;using ab;using EnterpriseDT.Util.Debug;
/// <summary>
/// Provides an unsecured socket for transportation by the packet layer.
/// </summary>
class PlainSocketStream:StreamBase{private static Logger log;private Socket socket;
/// <summary>
    /// The socket buffer.
    /// </summary>
private byte[]receiveBuffer;
/// <summary>
    /// Whether the socket has been closed.
    /// </summary>
private bool closed;
/// <summary>
/// Creates a plain TCP socket.
/// </summary>
/// <param name="s">The open socket.</param>
/// <param name="h">The packet handler to use to handle received packets.</param>
internal PlainSocketStream(Socket s,Mtx0Z1N6qK9fHKMUMg4.StreamContext h):base(h){socket=s;receiveBuffer=new byte[65536];closed=false;}
/// <summary>
    /// Writes the specified bytes to the socket.
    /// </summary>
    /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
    /// <param name="offset">The byte offset in buffer at which to begin copying bytes.</param>
    /// <param name="count">The number of bytes to copy to the current stream.</param>
    /// <exception cref="IOException">An I/O error occurs. </exception>
    internal override void Write(byte[]buffer,int offset,int count){socket.Send(buffer,offset,count,SocketFlags.None);}
/// <summary>
    /// Writes a byte to the socket.
    /// </summary>
    /// <param name="value">The byte to write to the socket.</param>
    /// <exception cref="IOException">An I/O error occurs. </exception>
    /// <exception cref="ObjectDisposedException">Methods were called after the socket was closed. </exception>
    internal override void WriteByte(byte value){byte[]buffer=new byte[1];buffer[0]=value;socket.Send(buffer,0,1,SocketFlags.None);}
/// <summary>
    /// Flushes the current stream.
    /// </summary>
    internal override void Flush(){}
/// <summary>
    /// Closes the current stream and frees all resources associated with the current stream.
    /// </summary>
    internal override void Close(){closed=true;socket.Close();}
/// <summary>
/// Begins the asynchronous read callback-chain.
/// </summary>
internal void BeginReceiving(){socket.BeginReceive(receiveBuffer,0,receiveBuffer.Length,SocketFlags.None,new AsyncCallback(OnReceive),null);}
/// <summary>
    /// Gets a flag indicating if data is available.
    /// </summary>
    internal override bool DataAvailable{get{return socket.Available>0;}}
/// <summary>
    /// The callback that is invoked when the asynchronous read operation completes.
    /// </summary>
    private void OnReceive(IAsyncResult result){try{int received=socket.EndReceive(result);log.Debug("RepeatCallback received "+received+" bytes");if(received>0){jf.WN5oCyEsMi(receiveBuffer,0,received);socket.BeginReceive(receiveBuffer,0,receiveBuffer.Length,SocketFlags.None,new AsyncCallback(OnReceive),null);}else if(received<0){socket.BeginReceive(receiveBuffer,0,receiveBuffer.Length,SocketFlags.None,new AsyncCallback(OnReceive),null);}else{jf.OnClosed();}}catch(Exception e){if(!closed&&e is SocketException&&((SocketException)e).ErrorCode==995){socket.BeginReceive(receiveBuffer,0,receiveBuffer.Length,SocketFlags.None,new AsyncCallback(OnReceive),null);}else if(!closed){jf.OnError(e,e.Message);}else{jf.OnClosed();}}}
/// <summary>
/// One logger is shared by every instance. It is set before any instance is created, so OnReceive
/// can always log. Each completed receive starts the next one. A zero-byte receive reports the
/// socket as closed. Error code 995 (an aborted operation) starts another receive while the
/// stream is open instead of reporting an error; after Close it reports the socket as closed.
/// </summary>
static PlainSocketStream(){log=Logger.GetLogger("PlainSocket");}}}
