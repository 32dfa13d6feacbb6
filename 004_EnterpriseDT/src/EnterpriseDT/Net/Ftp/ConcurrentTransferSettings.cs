using System.ComponentModel;
using ConnectionManagement;

namespace EnterpriseDT.Net.Ftp
{
    /// <summary>
    /// Describes how to carry out concurrent transfers to/from the remote server.
    /// </summary>
    public class ConcurrentTransferSettings
    {
        /// <summary>
        /// Every property reads and writes this pool directly and no copy is kept, so changes made
        /// elsewhere on the pool show here but raise no PropertyChanged.
        /// </summary>
        private ConnectionPool _settings;
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Internal ctor
        /// </summary>
        internal ConcurrentTransferSettings(ConnectionPool pool)
        {
            this._settings = pool;
        }

        /// <summary>
        /// Determines whether or not concurrent transfers enabled.
        /// </summary>
        [DefaultValue(false)]
        [Description("Determines whether or not concurrent transfers enabled.")]
        public bool Enabled
        {
            // The DefaultValue attributes only guide designers and serialization; the starting
            // values come from the pool.
            get { return this._settings.Enabled; }
            set
            {
                // Compared before writing, because after the write the pool already holds the
                // value and the test would always be false. Assigning the current value again
                // raises no event.
                bool changed = this._settings.Enabled != value;
                this._settings.Enabled = value;
                if (changed) this.FirePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Determines whether or not the main connection is used in addition to the
        /// pool.
        /// </summary>
        [Description("Controls whether or not the main connection is included in the pool.")]
        [DefaultValue(PoolMode.Automatic)]
        public PoolMode PoolMode
        {
            get { return this._settings.PoolMode; }
            set
            {
                bool changed = this._settings.PoolMode != value;
                this._settings.PoolMode = value;
                if (changed) this.FirePropertyChanged("PoolMode");
            }
        }

        /// <summary>
        /// Maximum number of connections to the server.
        /// </summary>
        [Description("Maximum number of connections to the server.")]
        [DefaultValue(3)]
        public int MaxConnections
        {
            get { return this._settings.MaxConnections; }
            set
            {
                bool changed = this._settings.MaxConnections != value;
                this._settings.MaxConnections = value;
                if (changed) this.FirePropertyChanged("MaxConnections");
            }
        }

        /// <summary>
        /// Automatically requeue tasks on connection-failure.
        /// </summary>
        [DefaultValue(true)]
        [Description("Automatically requeue tasks on connection-failure.")]
        public bool AutoRequeue
        {
            get { return this._settings.AutoRequeue; }
            set
            {
                bool changed = this._settings.AutoRequeue != value;
                this._settings.AutoRequeue = value;
                if (changed) this.FirePropertyChanged("AutoRequeue");
            }
        }

        /// <summary>
        /// Determines whether or not the main transfer connection is used when
        /// connections from the pool are not available.
        /// </summary>
        [Description("Should the main connection be used if all connections in the pool fail?")]
        [DefaultValue(true)]
        public bool FallBackToMainConnection
        {
            get { return this._settings.FallBackToMainConnection; }
            set
            {
                bool changed = this._settings.FallBackToMainConnection != value;
                this._settings.FallBackToMainConnection = value;
                if (changed) this.FirePropertyChanged("FallBackToMainConnection");
            }
        }

        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        [Description("Occurs when a property is changed.")]
        [Category("Property Changed")]
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are kept in a private delegate so FirePropertyChanged can invoke it
            // directly.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Returns a description.
        /// </summary>
        public override string ToString()
        {
            // The first part is always "True" here, e.g. "True - 3" with three connections.
            if (this.Enabled)
                return this.Enabled + " - " + this.MaxConnections;
            else
                return "Disabled";
        }

        private void FirePropertyChanged(string name)
        {
            // The delegate is null while no handler is subscribed.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
