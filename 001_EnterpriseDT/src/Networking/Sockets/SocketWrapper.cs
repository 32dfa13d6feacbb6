/*
 * Wraps a System.Net.Sockets.Socket and forwards every property and operation to it unchanged.
 * Each forwarding member reaches the socket through InternalSocket(), so a subclass that overrides
 * it or calls SetInternalSocket redirects all of them at once. Accept2 and EndAccept2 take the
 * accepted socket from the overridable AcceptSocket and EndAcceptSocket and wrap it with the
 * protected constructor. The numeric suffixes separate overloads of the same Socket call, and the
 * usual socket order applies: Bind2 and Listen come before Accept2, and each Begin call is
 * finished by its End call on the same wrapper.
 */
namespace Networking.Sockets
{
    internal class SocketWrapper
    {
        /// <summary>
        /// Only piece of state; forwarding members read it through InternalSocket(), never
        /// directly.
        /// </summary>
        private System.Net.Sockets.Socket socket;
        /// <summary>
        /// Creates a new, unbound and unconnected socket from the three type values.
        /// </summary>
        public SocketWrapper(System.Net.Sockets.AddressFamily addressFamily, System.Net.Sockets.SocketType socketType, System.Net.Sockets.ProtocolType protocolType)
        {
            socket = new System.Net.Sockets.Socket(addressFamily, socketType, protocolType);
        }
        /// <summary>
        /// Wraps an already created socket, as Accept2 and EndAccept2 do; null throws
        /// ArgumentNullException, so a wrapper built this way always starts with a socket.
        /// </summary>
        protected SocketWrapper(System.Net.Sockets.Socket internalSocket)
        {
            if (internalSocket == null)
            {
                throw new System.ArgumentNullException();
            }
            socket = internalSocket;
        }
        /// <summary>
        /// Single access point for every forwarded member; overriding it changes which socket they
        /// all use.
        /// </summary>
        protected System.Net.Sockets.Socket InternalSocket()
        {
            return socket;
        }
        /// <summary>
        /// Swaps the socket all later calls go to; the previous socket is not closed here.
        /// </summary>
        protected void SetInternalSocket(System.Net.Sockets.Socket value)
        {
            socket = value;
        }
        /// <summary>
        /// With Blocking false, Receive and Send calls that cannot finish at once throw a
        /// SocketException instead of waiting.
        /// </summary>
        public virtual bool Blocking
        {
            get
            {
                return InternalSocket().Blocking;
            }
            set
            {
                InternalSocket().Blocking = value;
            }
        }
        public virtual System.Net.Sockets.AddressFamily AddressFamily
        {
            get
            {
                return InternalSocket().AddressFamily;
            }
        }
        /// <summary>
        /// Number of bytes already received and readable without blocking.
        /// </summary>
        public virtual int Available
        {
            get
            {
                return InternalSocket().Available;
            }
        }
        public virtual bool Connected
        {
            get
            {
                return InternalSocket().Connected;
            }
        }
        public virtual System.IntPtr Handle
        {
            get
            {
                return InternalSocket().Handle;
            }
        }
        public virtual System.Net.EndPoint LocalEndPoint
        {
            get
            {
                return InternalSocket().LocalEndPoint;
            }
        }
        public virtual System.Net.Sockets.ProtocolType ProtocolType
        {
            get
            {
                return InternalSocket().ProtocolType;
            }
        }
        public virtual System.Net.EndPoint RemoteEndPoint
        {
            get
            {
                return InternalSocket().RemoteEndPoint;
            }
        }
        public virtual System.Net.Sockets.SocketType SocketType
        {
            get
            {
                return InternalSocket().SocketType;
            }
        }
        /// <summary>
        /// Blocks until a pending connection arrives on a listening socket. The result is always a
        /// base SocketWrapper, even when called on a subclass, unless this method is overridden.
        /// </summary>
        public virtual SocketWrapper Accept2()
        {
            return new SocketWrapper(AcceptSocket());
        }
        /// <summary>
        /// Hook for subclasses to supply the accepted socket that Accept2 wraps.
        /// </summary>
        protected virtual System.Net.Sockets.Socket AcceptSocket()
        {
            return InternalSocket().Accept();
        }
        /// <summary>
        /// The returned IAsyncResult must be handed back to EndAccept2 on this same wrapper to
        /// obtain the new connection.
        /// </summary>
        public virtual System.IAsyncResult BeginAccept2(System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginAccept(callback,state);
        }
        public virtual System.IAsyncResult BeginConnect2(System.Net.EndPoint remoteEP,System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginConnect(remoteEP,callback,state);
        }
        public virtual System.IAsyncResult BeginReceive2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginReceive(buffer,offset,size,socketFlags,callback,state);
        }
        /// <summary>
        /// remoteEP is passed by reference to the socket; the sender's address is obtained from
        /// EndReceiveFrom2.
        /// </summary>
        public virtual System.IAsyncResult BeginReceiveFrom2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,ref System.Net.EndPoint remoteEP,System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginReceiveFrom(buffer,offset,size,socketFlags,ref remoteEP,callback,state);
        }
        public virtual System.IAsyncResult BeginSend2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginSend(buffer,offset,size,socketFlags,callback,state);
        }
        public virtual System.IAsyncResult BeginSendTo2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,System.Net.EndPoint remoteEP,System.AsyncCallback callback,object state)
        {
            return InternalSocket().BeginSendTo(buffer,offset,size,socketFlags,remoteEP,callback,state);
        }
        public virtual void Bind2(System.Net.EndPoint localEP)
        {
            InternalSocket().Bind(localEP);
        }
        public virtual void Close()
        {
            InternalSocket().Close();
        }
        public virtual void Connect2(System.Net.EndPoint remoteEP)
        {
            InternalSocket().Connect(remoteEP);
        }
        /// <summary>
        /// Completes BeginAccept2 and, like Accept2, wraps the result in a base SocketWrapper.
        /// </summary>
        public virtual SocketWrapper EndAccept2(System.IAsyncResult asyncResult)
        {
            return new SocketWrapper(EndAcceptSocket(asyncResult));
        }
        protected virtual System.Net.Sockets.Socket EndAcceptSocket(System.IAsyncResult asyncResult)
        {
            return InternalSocket().EndAccept(asyncResult);
        }
        public virtual void EndConnect2(System.IAsyncResult asyncResult)
        {
            InternalSocket().EndConnect(asyncResult);
        }
        /// <summary>
        /// Returns the byte count read; on a stream socket zero means the peer has closed its side.
        /// </summary>
        public virtual int EndReceive2(System.IAsyncResult asyncResult)
        {
            return InternalSocket().EndReceive(asyncResult);
        }
        public virtual int EndReceiveFrom2(System.IAsyncResult asyncResult,ref System.Net.EndPoint endPoint)
        {
            return InternalSocket().EndReceiveFrom(asyncResult,ref endPoint);
        }
        public virtual int EndSend2(System.IAsyncResult asyncResult)
        {
            return InternalSocket().EndSend(asyncResult);
        }
        public virtual int EndSendTo2(System.IAsyncResult asyncResult)
        {
            return InternalSocket().EndSendTo(asyncResult);
        }
        /// <summary>
        /// Hashes the wrapped socket, so two wrappers around one socket share a hash code; Equals
        /// is not overridden, so equality stays by reference.
        /// </summary>
        public override int GetHashCode()
        {
            return InternalSocket().GetHashCode();
        }
        /// <summary>
        /// Returns the option value as an object, for example an int or a LingerOption depending on
        /// optionName.
        /// </summary>
        public virtual object GetSocketOption4(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName)
        {
            return InternalSocket().GetSocketOption(optionLevel,optionName);
        }
        /// <summary>
        /// Fills the caller's optionValue array instead of returning a value.
        /// </summary>
        public virtual void GetSocketOption3(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName,byte[] optionValue)
        {
            InternalSocket().GetSocketOption(optionLevel,optionName,optionValue);
        }
        /// <summary>
        /// Returns a new array of optionLength bytes holding the option value.
        /// </summary>
        public virtual byte[] GetSocketOption2(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName,int optionLength)
        {
            return InternalSocket().GetSocketOption(optionLevel,optionName,optionLength);
        }
        /// <summary>
        /// Returns the number of bytes written into optionOutValue.
        /// </summary>
        public virtual int IOControl2(int ioControlCode,byte[] optionInValue,byte[] optionOutValue)
        {
            return InternalSocket().IOControl(ioControlCode,optionInValue,optionOutValue);
        }
        public virtual void Listen(int backlog)
        {
            InternalSocket().Listen(backlog);
        }
        /// <summary>
        /// Waits up to microSeconds for the given state; Poll2(0, SelectMode.SelectRead) checks
        /// readability without waiting, and a negative value waits indefinitely.
        /// </summary>
        public virtual bool Poll2(int microSeconds,System.Net.Sockets.SelectMode mode)
        {
            return InternalSocket().Poll(microSeconds,mode);
        }
        /// <summary>
        /// Receive overloads: 5 reads into the whole buffer, 4 adds flags, 3 reads up to size bytes
        /// at the buffer's start, 2 uses both offset and size; each returns how many bytes arrived,
        /// which can be fewer than requested.
        /// </summary>
        public virtual int Receive5(byte[] buffer)
        {
            return InternalSocket().Receive(buffer);
        }
        public virtual int Receive4(byte[] buffer,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Receive(buffer,socketFlags);
        }
        public virtual int Receive3(byte[] buffer,int size,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Receive(buffer,size,socketFlags);
        }
        public virtual int Receive2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Receive(buffer,offset,size,socketFlags);
        }
        /// <summary>
        /// remoteEP is updated to the address of the datagram's sender.
        /// </summary>
        public virtual int ReceiveFrom2(byte[] buffer,ref System.Net.EndPoint remoteEP)
        {
            return InternalSocket().ReceiveFrom(buffer,ref remoteEP);
        }
        public virtual int ReceiveFrom5(byte[] buffer,System.Net.Sockets.SocketFlags socketFlags,ref System.Net.EndPoint remoteEP)
        {
            return InternalSocket().ReceiveFrom(buffer,socketFlags,ref remoteEP);
        }
        public virtual int ReceiveFrom4(byte[] buffer,int size,System.Net.Sockets.SocketFlags socketFlags,ref System.Net.EndPoint remoteEP)
        {
            return InternalSocket().ReceiveFrom(buffer,size,socketFlags,ref remoteEP);
        }
        public virtual int ReceiveFrom3(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,ref System.Net.EndPoint remoteEP)
        {
            return InternalSocket().ReceiveFrom(buffer,offset,size,socketFlags,ref remoteEP);
        }
        /// <summary>
        /// Send overloads mirror the Receive ones; the return value is the number of bytes actually
        /// sent.
        /// </summary>
        public virtual int Send5(byte[] buffer)
        {
            return InternalSocket().Send(buffer);
        }
        public virtual int Send4(byte[] buffer,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Send(buffer,socketFlags);
        }
        public virtual int Send3(byte[] buffer,int size,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Send(buffer,size,socketFlags);
        }
        public virtual int Send2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags)
        {
            return InternalSocket().Send(buffer,offset,size,socketFlags);
        }
        /// <summary>
        /// SendTo overloads mirror the Send ones but name the destination, as needed for
        /// connectionless sockets.
        /// </summary>
        public virtual int SendTo5(byte[] buffer,System.Net.EndPoint remoteEP)
        {
            return InternalSocket().SendTo(buffer,remoteEP);
        }
        public virtual int SendTo4(byte[] buffer,System.Net.Sockets.SocketFlags socketFlags,System.Net.EndPoint remoteEP)
        {
            return InternalSocket().SendTo(buffer,socketFlags,remoteEP);
        }
        public virtual int SendTo3(byte[] buffer,int size,System.Net.Sockets.SocketFlags socketFlags,System.Net.EndPoint remoteEP)
        {
            return InternalSocket().SendTo(buffer,size,socketFlags,remoteEP);
        }
        public virtual int SendTo2(byte[] buffer,int offset,int size,System.Net.Sockets.SocketFlags socketFlags,System.Net.EndPoint remoteEP)
        {
            return InternalSocket().SendTo(buffer,offset,size,socketFlags,remoteEP);
        }
        /// <summary>
        /// Three setter overloads take the option value as a byte array, an int or an object such
        /// as a LingerOption.
        /// </summary>
        public virtual void SetSocketOption4(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName,byte[] optionValue)
        {
            InternalSocket().SetSocketOption(optionLevel,optionName,optionValue);
        }
        public virtual void SetSocketOption3(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName,int optionValue)
        {
            InternalSocket().SetSocketOption(optionLevel,optionName,optionValue);
        }
        public virtual void SetSocketOption2(System.Net.Sockets.SocketOptionLevel optionLevel,System.Net.Sockets.SocketOptionName optionName,object optionValue)
        {
            InternalSocket().SetSocketOption(optionLevel,optionName,optionValue);
        }
        /// <summary>
        /// Stops sending, receiving or both; Close must still be called to release the socket.
        /// </summary>
        public virtual void Shutdown2(System.Net.Sockets.SocketShutdown how)
        {
            InternalSocket().Shutdown(how);
        }
    }
}
