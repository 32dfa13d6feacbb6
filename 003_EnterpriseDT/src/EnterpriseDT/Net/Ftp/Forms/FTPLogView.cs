using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp.Forms
{

	/// <summary>
	/// A view onto the debug log.
	/// </summary>
	[DefaultProperty("Connection")]
	public class FTPLogView : FTPMessageView
	{
		/// <summary>
		/// Appender which feeds this view.
		/// </summary>
		private ViewAppender logAppender;

		/// <summary>
		/// Maximum length of lines (-1 means no maximum).
		/// </summary>
		private int maxLineLength = -1;

		/// <summary>
		/// Internal log level.
		/// </summary>
		[DefaultValue(LogLevel.Debug)]
		[Description("Logging level - all messages at or below this level will be displayed.")]
		[Category("Behavior")]
		public LogLevel LogLevel
		{
			get
			{
				return logAppender.CurrentLevel.GetLevel();
			}
			set
			{
				logAppender.CurrentLevel = Level.GetLevel(value);
			}
		}

		/// <summary>
		/// Maximum length of message lines.
		/// </summary>
		[DefaultValue(-1)]
		[Description("Maximum length of lines (-1 means no maximum).")]
		[Category("Behavior")]
		public int MaxLineLength
		{
			get
			{
				return maxLineLength;
			}
			set
			{
				maxLineLength = value;
			}
		}

		/// <summary>
		/// Creates new instance of log view
		/// </summary>
		public FTPLogView() : base() 
		{
			InitializeComponent();
			logAppender = new ViewAppender(this);
			Logger.AddAppender(logAppender);
		}
		
		protected override void Dispose( bool disposing )
		{
			try
			{
				// The timer is stopped before the appender is removed from Logger, so no tick runs
				// after disposal; any exception from this teardown is swallowed.
				logAppender.Close();
				Logger.RemoveAppender(logAppender);
				base.Dispose(disposing);
			}
			catch{}
		}

		/// <summary>
		/// Designer required component variable
		/// </summary>
		private System.ComponentModel.Container components;

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "FTPLogView";
			this.ResumeLayout(false);
		}

		#region Class ViewAppender
		/// <summary>
		/// Message appender which appends to log view
		/// </summary>
		private class ViewAppender:Appender, CustomLogLevelAppender
		{
			private FTPLogView parent;
            
			public ViewAppender(FTPLogView logView)
			{
				parent = logView;
                // A WinForms timer ticks on the thread that created it, so queued log lines are
                // flushed on the UI thread that built this view.
                timer.Interval = 100;
                timer.Tick+=new EventHandler(timer_Tick);
                timer.Start();
			}
            
			private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			private System.Collections.Queue queue = new System.Collections.Queue();
            
			/// <summary>
			/// Close the appender - kills the timer
			/// </summary>
			public void Close()
			{
				timer.Stop();
				timer.Dispose();
			}

			/// <summary>
			/// Log a string.
			/// </summary>
			/// <param name="s">The string to log.</param>
			public void Log(String s)
			{
                // Log may be called from any thread, so enqueueing is guarded by the same lock the
                // timer tick uses to drain the queue.
                lock(queue)
                {                
                    queue.Enqueue(TrimLines(s));
                }
			}
			#region Functionality from Appender

			/// <summary>
			/// Logs an exception and associated stack-trace.
			/// </summary>
			/// <param name="ex">The exception to be logged.</param>
			void Appender.Log(System.Exception ex)
			{
				while (ex!=null)
				{
					// The message and stack trace go in as one queued entry; the view later splits
					// it into one list line per non-empty line.
					Log(ex.GetType().FullName+": "+ex.Message+"\n"+ex.StackTrace);
					ex = ex.InnerException;
					if (ex != null)
					{
						Log("CAUSED BY:");
					}
				}
			}
			#endregion
            
            
			private void timer_Tick(object sender, EventArgs e)
			{
                lock(queue)
                {
                    // Batching everything queued since the last tick into one PrintMessage call
                    // keeps list updates to at most one per 100 ms.
                    if (queue.Count > 0)
                    {
                        StringBuilder allMessages = new StringBuilder();

                        while(queue.Count > 0)
                        {
                            // Each queued entry gets its own trailing newline so entries never run
                            // together on one line.
                            allMessages.Append(queue.Dequeue()+"\n");
                        }

                        parent.PrintMessage(allMessages.ToString());
                    }
                }
			}

			/// <summary>
			/// Truncate each line to maxLineLength.
			/// </summary>
			/// <param name="s">The string to split into lines.</param>
			private string TrimLines(string s)
			{
				// Zero or any negative length disables trimming, not only the documented -1.
				if (parent.MaxLineLength <= 0)
				{
					return s;
				}

				StringBuilder result = new StringBuilder();
				int till = 0;     // number of characters kept on the current line

				foreach (char ch in s.ToCharArray())
				{
					// Newlines are always kept even past the limit, so trimming shortens lines but
					// never joins them. With a limit of 3, "abcdef\nxy" becomes "abc\nxy".
					if (till < parent.MaxLineLength || ch == '\n')
					{
						result.Append(ch);
						till++;
					}
					// The count resets after the newline is appended, so every line gets the full
					// allowance.
					if (ch == '\n')
					{
						till = 0;
					}
				}
				return result.ToString();
			}

			public Level CurrentLevel
			{
				get
				{
					return currentLevel;
				}
				set
				{
					currentLevel = value;
				}
			}
			private Level currentLevel = Level.DEBUG;
		}
		#endregion
        
    }
}
