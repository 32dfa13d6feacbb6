/*
 * Describes one FTP server reply: a numeric response code, plus a message ID and arguments that a
 * translator turns into text for a chosen culture. It also carries flags the caller reads after
 * sending the reply: whether to disconnect, the command state, and a security action.
 * FormatMessage brings these together by translating the message and laying it out as a
 * single-line or multi-line reply led by the code. Handlers for the Changed event are added and
 * removed under a lock on the reply.
 */
namespace FtpReplies
{
  using EnterpriseDT.Net.FtpServer.Core;
  using EnterpriseDT.Net.FtpServer.Ftp;
  using System;
  using System.Globalization;
  using System.Text;
  using System.Xml.XPath;

  internal class FtpReply
  {
    private EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode code;
    private Messages.IMessageTranslator translator;
    private EnterpriseDT.Net.FtpServer.Core.MessageID messageId;
    private object[] messageArgs;
    private bool disconnect;
    private EnterpriseDT.Net.FtpServer.Ftp.CommandState commandState;
    private EnterpriseDT.Net.FtpServer.Ftp.SecurityAction securityAction;
    /// <summary>
    /// When true, FormatMessage puts the code and a hyphen in front of each middle line of a
    /// multi-line reply; when false, those lines are sent without a prefix.
    /// </summary>
    private bool codeRepeated;
    /// <summary>
    /// FTP reply lines end in CR LF, and FormatMessage splits the translated text on this same
    /// sequence.
    /// </summary>
    private const string NewLine = "\r\n";
    private static string[] newLineSeparators;
    private System.EventHandler changed;
    private int id;
    /// <summary>
    /// Shared by every reply. Each constructor chains to the base one, which takes the current
    /// value and advances it, so IDs follow creation order.
    /// </summary>
    private static int nextId = 0;

    static FtpReply()
    {
      newLineSeparators = new string[]{NewLine};
    }

    internal FtpReply(Messages.IMessageTranslator translator, EnterpriseDT.Net.FtpServer.Ftp.CommandState state, EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode code, EnterpriseDT.Net.FtpServer.Core.MessageID messageId, params object[] messageArgs)
    {
      // Default for replies built without an explicit security action; the third constructor
      // overwrites it after chaining here.
      securityAction = EnterpriseDT.Net.FtpServer.Ftp.SecurityAction.DoNothing;
      id = nextId++;
      commandState = state;
      this.code = code;
      this.translator = translator;
      this.messageId = messageId;
      this.messageArgs = messageArgs;
      disconnect = false;
    }

    /// <summary>
    /// Sets disconnect after the base constructor, which always resets it to false.
    /// </summary>
    internal FtpReply(Messages.IMessageTranslator translator, EnterpriseDT.Net.FtpServer.Ftp.CommandState state, EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode code, bool disconnect, EnterpriseDT.Net.FtpServer.Core.MessageID messageId, params object[] messageArgs)
      : this(translator, state, code, messageId, messageArgs)
    {
      this.disconnect = disconnect;
    }

    internal FtpReply(Messages.IMessageTranslator translator, EnterpriseDT.Net.FtpServer.Ftp.CommandState state, EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode code, bool disconnect, EnterpriseDT.Net.FtpServer.Ftp.SecurityAction securityAction, EnterpriseDT.Net.FtpServer.Core.MessageID messageId, params object[] messageArgs)
      : this(translator, state, code, messageId, messageArgs)
    {
      this.disconnect = disconnect;
      this.securityAction = securityAction;
    }

    internal virtual void add_Changed(System.EventHandler handler)
    {
      lock (this)
      {
        changed += handler;
      }
    }

    internal virtual void remove_Changed(System.EventHandler handler)
    {
      lock (this)
      {
        changed -= handler;
      }
    }

    /// <summary>
    /// Calls the registered handlers with this reply as sender; with none registered it does
    /// nothing.
    /// </summary>
    internal void RaiseChanged()
    {
      if (changed != null)
      {
        changed(this, new System.EventArgs());
      }
    }

    public int ID
    {
      get
      {
        return id;
      }
    }

    internal bool IsCodeRepeated()
    {
      return codeRepeated;
    }

    internal void SetCodeRepeated(bool value)
    {
      codeRepeated = value;
    }

    internal EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode Code
    {
      get
      {
        return code;
      }
    }

    internal EnterpriseDT.Net.FtpServer.Core.MessageID MessageID
    {
      get
      {
        return messageId;
      }
    }

    internal object[] GetMessageArgs()
    {
      return messageArgs;
    }

    internal EnterpriseDT.Net.FtpServer.Ftp.CommandState GetCommandState()
    {
      return commandState;
    }

    internal bool IsDisconnect()
    {
      return disconnect;
    }

    internal EnterpriseDT.Net.FtpServer.Ftp.SecurityAction GetSecurityAction()
    {
      return securityAction;
    }

    internal string FormatMessage(System.Globalization.CultureInfo culture)
    {
      string msg = translator.Translate(culture, messageId, messageArgs);
      string num = ((int)code).ToString();
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // Text containing CR LF becomes a multi-line reply: the first line carries the code and a
      // hyphen, the last line the code and a space. For example, code 220 with lines A, B and C
      // gives 220-A, then B, then 220 C; with code repetition the middle line becomes 220-B.
      if (msg.IndexOf("\r\n") >= 0)
      {
        string[] array = msg.Split(newLineSeparators, System.StringSplitOptions.None);
        sb.Append(num).Append("-").Append(array[0]).Append("\r\n");
        for (int i = 1; i < array.Length - 1; i++)
        {
          if (IsCodeRepeated())
          {
            sb.Append(num).Append("-").Append(array[i]).Append("\r\n");
          }
          else
          {
            sb.Append(array[i]).Append("\r\n");
          }
        }
        // No CR LF follows the last line. Text that ends in CR LF splits into an empty last
        // element, so the reply ends with a line holding only the code and a space.
        sb.Append(num).Append(" ").Append(array[array.Length - 1]);
      }
      else
      {
        sb.Append(num);
        sb.Append(" ");
        sb.Append(msg);
      }
      return sb.ToString();
    }
  }
}
