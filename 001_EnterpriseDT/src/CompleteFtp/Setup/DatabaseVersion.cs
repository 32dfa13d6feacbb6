using System;

namespace CompleteFtp.Setup
{
    /// <summary>
    /// Version of a configuration database (major.middle.minor), as stored in its Version table
    /// and named by the configuration scripts. Versions compare part by part.
    /// </summary>
    internal class DatabaseVersion : IComparable<DatabaseVersion>
    {
        private readonly int major;
        private readonly int middle;
        private readonly int minor;

        public DatabaseVersion(int major, int middle, int minor)
        {
            this.major = major;
            this.middle = middle;
            this.minor = minor;
        }

        /// <summary>
        /// Reads a version written as major.middle.minor, such as 1.0.0
        /// </summary>
        public static DatabaseVersion Parse(string text)
        {
            var parts = text.Split('.');
            if (parts.Length != 3)
            {
                throw new FormatException("Not a version: " + text);
            }
            return new DatabaseVersion(int.Parse(parts[0]), int.Parse(parts[1]),
                int.Parse(parts[2]));
        }

        public int GetMajor()
        {
            return major;
        }

        public int GetMiddle()
        {
            return middle;
        }

        public int GetMinor()
        {
            return minor;
        }

        public int CompareTo(DatabaseVersion other)
        {
            if (major != other.major)
            {
                return major.CompareTo(other.major);
            }
            if (middle != other.middle)
            {
                return middle.CompareTo(other.middle);
            }
            return minor.CompareTo(other.minor);
        }

        public override bool Equals(object obj)
        {
            var other = obj as DatabaseVersion;
            return other != null && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return (major * 1000 + middle) * 1000 + minor;
        }

        public override string ToString()
        {
            return major + "." + middle + "." + minor;
        }

        public static bool operator ==(DatabaseVersion a, DatabaseVersion b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(DatabaseVersion a, DatabaseVersion b)
        {
            return !(a == b);
        }

        public static bool operator <=(DatabaseVersion a, DatabaseVersion b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >=(DatabaseVersion a, DatabaseVersion b)
        {
            return a.CompareTo(b) >= 0;
        }
    }
}
