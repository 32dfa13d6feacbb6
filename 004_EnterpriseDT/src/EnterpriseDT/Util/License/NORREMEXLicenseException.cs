/*
 * Defines a serializable exception that carries an integer reason code alongside its message, with
 * named constants for the codes that callers read back through Reason.
 */
namespace EnterpriseDT.Util.License
{
    using System;

    [Serializable]
    public class NORREMEXLicenseException : ApplicationException
    {
        public const int INVALID_KEY = 1;
        public const int LICENSE_EXPIRED = 2;
        public const int NO_LICENSE_KEY = 3;
        public const int NO_REASON = 0;
        public const int WRONG_PRODUCT = 3;

        private int reason;

        public NORREMEXLicenseException(string msg)
            : base(msg)
        {
            // A message-only exception gets NO_REASON (0).
            this.reason = 0;
        }

        public NORREMEXLicenseException(string msg, int reason)
            : base(msg)
        {
            // Stored unchecked, so any integer is accepted, not only the constants above.
            this.reason = reason;
        }

        public int Reason =>
            reason;
    }
}
