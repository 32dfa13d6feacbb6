/*
 * Keeps a list of listeners with a status snapshot for each, and starts, stops, counts and
 * enumerates them as a group. A status is read once, when its listener is added. Nothing is
 * locked, so changing the list during an enumeration or one of the loops here makes List throw.
 */
namespace ListenerManagement {
    using EnterpriseDT.Net.FtpServer.Core;
    using EnterpriseDT.Util.Debug;
    using System;
    using System.Collections.Generic;

    internal class ListenerManager : IEnumerable<Listener> {
        private static Logger log;
        private List<Listener> listeners;
        private Dictionary<Listener, ProtocolStatus> statuses;

        public ListenerManager() {
            this.listeners = new List<Listener>();
            this.statuses = new Dictionary<Listener, ProtocolStatus>();
        }

        internal void AddListener(Listener listener) {
            this.listeners.Add(listener);
            // Adding the same listener twice puts it in the list twice, while the indexer simply
            // overwrites its status.
            this.statuses[listener] = listener.GetStatus();
        }

        internal void RemoveListener(Listener listener) {
            // Only a listener that is listening is closed before removal, and List.Remove drops
            // only its first occurrence.
            if (listener.IsListening()) {
                listener.Close();
            }
            this.listeners.Remove(listener);
            this.statuses.Remove(listener);
        }

        internal int GetListenerCount() => 
            this.listeners.Count;

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later adds and removals and can
        /// change it.
        /// </summary>
        internal Dictionary<Listener, ProtocolStatus> GetStatuses() => 
            this.statuses;

        /// <summary>
        /// Each listener is started inside its own try, so a failure is logged and the rest still
        /// start. Listeners that are already listening are skipped.
        /// </summary>
        internal void StartListeners() {
            foreach (Listener listener in this.listeners) {
                try {
                    if (!listener.IsListening()) {
                        ListenerManager.log.Info("Starting listener: {0}", new object[] { listener.Description });
                        listener.Listen();
                    } else {
                        ListenerManager.log.Info("Listener already started: {0}", new object[] { listener.Description });
                    }
                } catch (Exception exception) {
                    ListenerManager.log.Error(exception);
                }
            }
        }

        /// <summary>
        /// Closes every listener without checking IsListening and without a try, so an exception
        /// from one Close ends the loop.
        /// </summary>
        internal void StopListeners() {
            foreach (Listener listener in this.listeners) {
                listener.Close();
            }
        }

        /// <summary>
        /// Unlike RemoveListener, this empties the list and the statuses without closing any
        /// listener.
        /// </summary>
        internal void ClearListeners() {
            this.listeners.Clear();
            this.statuses.Clear();
        }

        internal void HandleConnectionEvent(ConnectionContext context) {
        }

        internal void ApplyConnectionLimit(int limit) {
        }

        /// <summary>
        /// Sums the current connection counts over all listeners, giving zero when none are
        /// registered.
        /// </summary>
        public int GetConnectionCount() {
            int count = 0;
            foreach (Listener listener in this.listeners) {
                count += listener.GetConnectionCount();
            }
            return count;
        }

        public IEnumerator<Listener> GetEnumerator() => 
            this.listeners.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => 
            this.listeners.GetEnumerator();

        static ListenerManager() {
            ListenerManager.log = EnterpriseDT.Util.Debug.Logger.GetLogger("ListenerManager");
        }
    }
}
