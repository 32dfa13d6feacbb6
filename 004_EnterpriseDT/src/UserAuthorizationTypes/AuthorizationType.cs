/*
 * Works like a closed enumeration of two authorization types, "SERVER" and "WINDOWS", each with a
 * display name. The constructor is private, so the two static instances are the only ones, and
 * they can be compared by reference. FromId maps a stored ID string back to its instance.
 */
using System;

namespace UserAuthorizationTypes
{
    internal class AuthorizationType
    {
        private static AuthorizationType server;

        private static AuthorizationType windows;

        private string id;

        private string name;


        /// <summary>
        /// Runs before the first use of any static member, so WINDOWS, SERVER and DEFAULT never
        /// return null.
        /// </summary>
        static AuthorizationType()
        {
            AuthorizationType.server = new AuthorizationType("SERVER", "Non-Windows");
            AuthorizationType.windows = new AuthorizationType("WINDOWS", "Windows");
        }

        private AuthorizationType(string id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public static AuthorizationType WINDOWS
        {
            get
            {
                return AuthorizationType.windows;
            }
        }

        public static AuthorizationType SERVER
        {
            get
            {
                return AuthorizationType.server;
            }
        }

        /// <summary>
        /// Gives the same instance as SERVER, so DEFAULT == SERVER is true.
        /// </summary>
        public static AuthorizationType DEFAULT
        {
            get
            {
                return AuthorizationType.SERVER;
            }
        }

        public string ID
        {
            get
            {
                return id;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality, so "windows" or a null id matches neither
        /// instance and ends in the ArgumentException.
        /// </summary>
        public static AuthorizationType FromId(string id)
        {
            if (id == WINDOWS.ID)
            {
                return WINDOWS;
            }
            if (id == SERVER.ID)
            {
                return SERVER;
            }
            throw new ArgumentException("Unknown authorization-type ID: " + id);
        }
    }

}
