namespace EnterpriseDT.Net.Ftp.Ssh
{
  /// <summary> 
  /// This is the base class for all SFTP packets and provides encapsulation of their 
  /// common traits and behavior. 
  /// </summary>     
  public abstract class SFTPMessage
  {
    /// <summary>Logger shared by all SFTP messages</summary>
    protected static EnterpriseDT.Util.Debug.Logger log = 
      EnterpriseDT.Util.Debug.Logger.GetLogger( "SFTPMessage" );
    
    /// <summary>
    /// The message's type code
    /// </summary>
    private byte type;
    
    /// <summary>
    /// The message's request id. Used to keep asynchronouse responses 
    /// in sequence.
    /// </summary>
    private int requestId = 0;
  
    /// <summary>
    /// The messages's length. Note the length covers the type code
    /// and the request-id and excludes the message's length prefix.
    /// </summary>
    private int length;
    
    /// <summary>
    /// This property must be overriden by all sub-classes of this class. 
    /// It gives humanreadable the name of the message type.
    /// </summary>
    internal abstract string Name {get;}


    /// <summary>
    /// Gets the type code of the message.
    /// </summary>
    internal byte GetMessageType() {
      return type;
    }

    /// <summary>
    /// Gets the length of the message.
    /// </summary>
    internal virtual int Length {
      get { return length; }
    }

    /// <summary>Gets the request Id.</summary>
    internal int GetRequestId() {
      return requestId;
    }

    /// <summary>Sets the request Id.</summary>
    internal void SetRequestId( int value ) {
      // Until this is called, the request id is 0.
      requestId = value;
    }

    /// <summary>
    /// Returns a byte representation of the message. The inherited classes that implement this
    /// method must meaning fully implement this method.
    /// </summary>
    internal virtual byte[] ToByteArray () {
      // Every concrete message that is written out must override this. The base version always
      // throws, and its message says ToByteArray().
      throw new System.NotImplementedException( "ToByteArray()" );
    }

    /// <summary>
    /// Constructs a message with the given type code.
    /// </summary>    
    internal SFTPMessage( byte type ){
      // Length stays 0 here unless a subclass overrides Length.
      this.type = type;
    }
    
    /// <summary>
    /// Constructs a message with the given type code and length.
    /// </summary>
    /// <param name="type">message type</param>
    /// <param name="length">assigned length to the message</param>
    internal SFTPMessage( byte type, int length ){
      this.type = type;
      this.length = length;
    }
    
    /// <summary>
    /// Logs the object.
    /// </summary>
    /// <param name="prefix">A prefix to attach to front of the log</param>
    internal virtual void Log( string prefix ){
      // Only one branch logs. ALL is tested first and logs ToString(), which a subclass may
      // override to add detail; DEBUG logs only the base fields. If neither level is enabled, no
      // string is built at all.
      if( log.IsEnabledFor( EnterpriseDT.Util.Debug.Level.ALL ) ){
        log.Log( EnterpriseDT.Util.Debug.Level.ALL, prefix + ": " + ToString(), null );
      }
      else if( log.IsEnabledFor( EnterpriseDT.Util.Debug.Level.DEBUG ) ){
        log.Log( EnterpriseDT.Util.Debug.Level.DEBUG, prefix + ": " + BuildDescription(), new object[0] );
      }
    }
    
    /// <summary>
    /// Returns the string-form of this object. 
    /// </summary>
    /// <returns>string-form of this object </returns>
    public override string ToString(){
      return BuildDescription();
    }

    /// <summary>
    /// Converts the core elements of the class into a string form.
    /// </summary>
    /// <returns>string-form of SFTPMessage</returns>
    internal string BuildDescription(){
      System.Text.StringBuilder result = new System.Text.StringBuilder( "Name=" );
      // Type is appended as its numeric byte value. For example, type 3 with request id 7 gives
      // "Name=<Name>,Type=3,RequestID=7".
      result.Append( Name ).Append( "," ).Append( "Type=" ).Append( this.type ).Append( "," )
       .Append( "RequestID=" ).Append( this.GetRequestId() );
      return result.ToString();
    }
    
  }
}
