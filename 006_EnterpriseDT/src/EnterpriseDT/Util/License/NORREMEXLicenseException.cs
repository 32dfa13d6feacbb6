/*
 * License failure exception carrying a numeric reason from the constants below; the message-only
 * constructor records NO_REASON.
 */
using System;


namespace EnterpriseDT.Util.License
{
  [Serializable]
  public class NORREMEXLicenseException : ApplicationException
  {
    public const int NO_REASON = 0;

    public const int INVALID_KEY = 1;

    public const int LICENSE_EXPIRED = 2;

    public const int WRONG_PRODUCT = 3;

    public const int NO_LICENSE_KEY = 4;

    public const int PROD_LICENSE_TRIAL_ASSEMBLY = 5;

    private int reason;

    /// <summary>
    /// Read-only, fixed at construction; callers compare it with the constants, e.g.
    /// LICENSE_EXPIRED is 2.
    /// </summary>
    public int Reason
    {
      get
      {
        return reason;
      }
    }

    public NORREMEXLicenseException(string msg)
        : base(msg)
    {
      reason = NO_REASON;
    }

    public NORREMEXLicenseException(string msg, int reason)
        : base(msg)
    {
      this.reason = reason;
    }
  }
}
