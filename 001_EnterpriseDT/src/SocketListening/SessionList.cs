/*
 * Holds a site's ConnectionGroup listeners and drives them as a group. StartListeners calls Listen
 * on each in insertion order, logs and records any failure in errorLog, and throws only when none
 * started; GetErrorLog returns every message recorded so far, since nothing here clears it.
 * CloseListeners closes each entry but keeps it in the list, while ClearListeners drops entries
 * without closing them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace SocketListening
{
    internal class SessionList : IEnumerable<mJWLklJp05l5I5PXbJq.ConnectionGroup>, IEnumerable
    {
        static readonly EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger(@"SocketListener");
        List<mJWLklJp05l5I5PXbJq.ConnectionGroup> listeners = new List<mJWLklJp05l5I5PXbJq.ConnectionGroup>();
        StringBuilder errorLog = new StringBuilder();

        internal void AddListener(mJWLklJp05l5I5PXbJq.ConnectionGroup listener)
        {
            this.listeners.Add(listener);
        }

        internal void StartListeners()
        {
            int num = 0;
            foreach (mJWLklJp05l5I5PXbJq.ConnectionGroup listener in this.listeners)
            {
                try
                {
                    listener.Listen();
                    num++;
                    continue;
                }
                catch (Exception ex)
                {
                    // Every exception from Listen is reported with this busy-port text, filled
                    // from the listener's oDSpNpQ80 and apjqJsiJd values; the loop then moves on
                    // to the next listener.
                    string text = string.Format("Port {0} is busy so the CompleteFTP could not open it for {1}.\nPlease close the Windows service or application that is using it\nand restart the CompleteFTP service.\n", listener.oDSpNpQ80(), listener.apjqJsiJd());
                    SessionList.log.Error(text, ex);
                    this.errorLog.Append(text).AppendLine();
                    continue;
                }
            }
            // num counts successful Listen calls: with three listeners of which two fail, no
            // exception is thrown; with no listeners added at all, num stays 0 and the site fails.
            if (num == 0)
            {
                string text2 = "Site failed to start any listeners";
                SessionList.log.Error(text2);
                this.errorLog.Append(text2).AppendLine();
                throw new EnterpriseDT.Net.FtpServer.Core.ServerException(text2);
            }
        }

        internal string GetErrorLog()
        {
            return this.errorLog.ToString();
        }

        internal void CloseListeners()
        {
            foreach (mJWLklJp05l5I5PXbJq.ConnectionGroup listener in this.listeners)
            {
                listener.Close();
            }
        }

        internal void ClearListeners()
        {
            this.listeners.Clear();
        }

        internal void OnSessionEvent(lgCXGtJQrgj1YC0eJmT.SiteEvent siteEvent)
        {
        }

        internal void SetMaxConnections(int maxConnections)
        {
        }

        public bool AllListenersOpen()
        {
            if (this.listeners.Count == 0)
            {
                return false;
            }

            // Each entry is cast to ListenerState and must pass O3htDGECJ; the first one that
            // fails ends the check with false.
            foreach (QIZ6M4JcrxiUetw4FyL.ListenerState listener in this.listeners)
            {
                if (!listener.O3htDGECJ())
                {
                    return false;
                }
            }
            return true;
        }

        public int CountConnections()
        {
            int num = 0;
            foreach (mJWLklJp05l5I5PXbJq.ConnectionGroup listener in this.listeners)
            {
                num += listener.msBt3v0qP();
            }
            return num;
        }

        public IEnumerator<mJWLklJp05l5I5PXbJq.ConnectionGroup> GetEnumerator()
        {
            // Hands out the list's own enumerator, so adding or clearing listeners during a
            // foreach makes the enumeration throw InvalidOperationException.
            return this.listeners.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.listeners.GetEnumerator();
        }
    }
}
