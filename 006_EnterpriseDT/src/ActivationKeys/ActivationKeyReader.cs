/*
 * Reads a hex-text activation key, applies an RSA transform with a public key and unpacks owner,
 * machine hash, edition, expiry and a packed flag byte from fixed positions in the result. The
 * constructor does all the work in order: strip whitespace, parse the public key, decrypt, run the
 * machine checks only if decryption succeeded, then log. An exception anywhere in that sequence is
 * caught and kept as a generic message in errorString. Callers therefore query IsDecrypted,
 * IsMachineValid and LastError instead of expecting a throw, and the getters return whatever state
 * was reached.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using EnterpriseDT.Util;
using EnterpriseDT.Util.License;
using EnterpriseDT.Util.Debug;
using System.Globalization;
using PublicKeys;
using RsaOperations;
using SystemDetails;

namespace ActivationKeys {
  internal class ActivationKeyReader {
    private Logger logger;



    // Initialised to true for legacy license keys, which didn't have this field
    private bool trialLicense = true;
    private LinkBoxUserLevel maxLinkBoxUsers;
    private DateTime licenseExpiry;
    private String licenseOwner;
    private String rawActivationKey;
    private Edition edition;
    private LicenseType licenseType;
    internal String machineID;
    /// <summary>
    /// The 16-byte MD5 of the machine identifier carried inside the key, compared byte by byte in
    /// CheckMachineID.
    /// </summary>
    private byte[] md5Key;
    private bool matchingMachineID = false;
    private bool decryptionSuccess = false;
    private PublicKey rsaPublicKey;
    /// <summary>
    /// Overall result of CheckMachineID (hash match, expiry and trial window); stays false when
    /// decryption failed.
    /// </summary>
    private bool machineValid;
    private String errorString;

    /// <summary>
    /// A supplied machineID skips the local lookup; machineIDType is read only when machineID is
    /// null on a MachineID-type key, and a null machineIDType there makes .Value throw into the
    /// catch below.
    /// </summary>
    internal ActivationKeyReader(String publicKey, String activationKey, String machineID = null,
        MachineIDType? machineIDType = MachineIDType.SID) {
      logger = Logger.GetLogger("ActivationKeyReader");
      if (publicKey == null || activationKey == null) {
        throw new ArgumentNullException();
      }
      // Spaces and line breaks are removed so a key pasted across several lines still decodes as
      // one hex string.
      this.rawActivationKey = activationKey.Replace("\r", "").Replace("\n", "").Replace(" ", "");
      this.machineID = machineID;
      this.rsaPublicKey = new PublicKey(publicKey);
      // Malformed hex, a too-short decrypted buffer, non-digit numeric fields or a bad date all
      // throw and end here with the generic message.
      try {
        this.decryptionSuccess = DecryptActivationKey();
        if (this.decryptionSuccess) {
          // The machine checks rely on licenseType, md5Key and licenseExpiry, which exist only
          // after a successful decrypt.
          this.machineValid = CheckMachineID(machineIDType);
        }
        LogLicenseDetails();
      } catch (Exception) {
        errorString = "Failed to read activation key";
      }
    }

    /// <summary>
    /// Decrypts and verifies the activation key, but performs no checks on it.
    /// </summary>
    /// <returns>whether the activation key was decrypted successfully</returns>
    private bool DecryptActivationKey() {
      byte[] key = EnterpriseDT.Util.HexDump.Encoding.HexDumpEncoding.DecodeToBytes(rawActivationKey);

      RsaCipher cipher = new RsaCipher(rsaPublicKey.Exponent(), rsaPublicKey.Modulus());
      byte[] decKey = cipher.Transform(key);

      // Fields sit back to back; position advances by each field's width, so the order of the
      // reads below must match the key layout exactly.
      int position = 0;

      //decrypted NORREMEX tag = 3 bytes
      byte[] tagArray = System.Text.Encoding.ASCII.GetBytes("NORREMEX");
      byte[] tag = new byte[tagArray.Length];
      // The tag width is the ASCII length of the expected string, 8 bytes; a mismatch means the
      // key was not produced for this public key.
      Buffer.BlockCopy(decKey, position, tag, 0, tagArray.Length);
      position += tagArray.Length;
      if (!ByteArrays.ByteArrayComparer.AreEqual(tag, tagArray)) {
        errorString = "Failed to decrypt activation key";
        return false;
      }

      //owner name length = 2 bytes
      byte[] ownerNameLen = new byte[2];
      Buffer.BlockCopy(decKey, position, ownerNameLen, 0, ownerNameLen.Length);
      position += ownerNameLen.Length;

      // The length is ASCII digits, e.g. bytes "12" mean the next 12 bytes are the owner name;
      // non-digit text makes int.Parse throw.
      int ownerNameLength = int.Parse(System.Text.Encoding.ASCII.GetString(ownerNameLen));
      //owner name
      byte[] ownerNameArray = new byte[ownerNameLength];
      Buffer.BlockCopy(decKey, position, ownerNameArray, 0, ownerNameLength);
      licenseOwner = System.Text.Encoding.ASCII.GetString(ownerNameArray);
      position += ownerNameLength;

      //MD5 hash an array of 16 bytes
      md5Key = new byte[16];
      Buffer.BlockCopy(decKey, position, md5Key, 0, md5Key.Length);
      position += md5Key.Length;

      //edition
      byte[] editionArray = new byte[2];
      Buffer.BlockCopy(decKey, position, editionArray, 0, editionArray.Length);
      // Two ASCII digits cast to the enum, e.g. "02" gives Professional; out-of-range numbers are
      // cast without being rejected.
      edition = (Edition)int.Parse(System.Text.Encoding.ASCII.GetString(editionArray));
      position += editionArray.Length;



      //date expiry           Y & M &D 8 bytes
      byte[] dateExpiryByte = new byte[8];
      Buffer.BlockCopy(decKey, position, dateExpiryByte, 0, dateExpiryByte.Length);
      // Eight ASCII digits in year, month, day order; the result is midnight of that date, and any
      // other text throws.
      licenseExpiry = DateTime.ParseExact(System.Text.Encoding.ASCII.GetString(dateExpiryByte), "yyyyMMdd", CultureInfo.InvariantCulture);
      position += dateExpiryByte.Length;



      // One byte packs three fields: bit 0 is the trial flag, bits 1 to 3 the user level, bits 4
      // to 7 the license type.
      byte licenseInfo = decKey[position];

      trialLicense = ((licenseInfo & 0x1) == 0) ? false : true;

      // Casting to byte drops the high nibble before the right shift: for 0x2B, (byte)(0x2B << 4)
      // is 0xB0, and 0xB0 >> 5 is 5, Users500.
      maxLinkBoxUsers = (LinkBoxUserLevel)(((byte)(licenseInfo << 4)) >> 5);

      // For 0x2B the high nibble is 2, Corporate; a high nibble of 0 gives MachineID.
      licenseType = (LicenseType)(licenseInfo >> 4);
      return true;
    }

    /// <summary>
    /// Corporate keys return valid at once, skipping expiry and the trial window. Otherwise the
    /// steps run in order: resolve the identifier, compare its MD5 with the key's hash, check
    /// expiry, then the trial window; the first failure sets errorString and returns false.
    /// </summary>
    private bool CheckMachineID(MachineIDType? machineIDType) {
      if (licenseType == LicenseType.Corporate) {
        matchingMachineID = true;
        logger.Debug("Corporate AK");
        return true;
      }
      MD5 md5 = MD5.Create();

      if (machineID == null) {
        machineID = GetMachineID(machineIDType.Value);
      }
      logger.Debug("MachineID=" + machineID);

      // Null arrives here when SystemInfo could not read an identifier or when the license type is
      // not MachineID.
      if (machineID == null) {
        errorString = "Failed to obtain machine identifier";
        logger.Warn(errorString);
        return false;
      }

      // The identifier is hashed as ASCII, so any non-ASCII character becomes '?' first; the key
      // must have been made from text encoded the same way.
      byte[] activationKeyMachineIDHash = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(machineID));
      if (this.md5Key == null || this.md5Key.Length != activationKeyMachineIDHash.Length) {
        errorString = "Mismatch in machine identifier";
        logger.Warn("Mismatch in machine ids. MachineID={0}, MachineID hash='{1}', ActivationKey hash='{2}'", null,
            machineID,
            EnterpriseDT.Util.HexDump.Encoding.HexDumpEncoding.EncodeToString(activationKeyMachineIDHash),
            this.md5Key != null ? EnterpriseDT.Util.HexDump.Encoding.HexDumpEncoding.EncodeToString(this.md5Key) : "null");
        return false;
      }

      for (int i = 0; i < this.md5Key.Length; i++) {
        if (this.md5Key[i] != activationKeyMachineIDHash[i]) {
          errorString = "Mismatch in machine identifier";
          logger.Warn("Mismatch in machine ids. MachineID={0}, MachineID hash='{1}', ActivationKey hash='{2}'", null,
            machineID,
            EnterpriseDT.Util.HexDump.Encoding.HexDumpEncoding.EncodeToString(activationKeyMachineIDHash),
            this.md5Key != null ? EnterpriseDT.Util.HexDump.Encoding.HexDumpEncoding.EncodeToString(this.md5Key) : "null");
          return false;
        }
      }
      // Set before the date checks, so IsMachineMatched can be true while IsMachineValid is false.
      matchingMachineID = true;
      logger.Debug("Matching machine id");

      // Expiry is midnight at the start of the stored date compared with local time, so the key
      // stops working as that day begins.
      if (licenseExpiry.CompareTo(DateTime.Now) <= 0) {
        errorString = "License has expired";
        logger.Warn(errorString);
        return false;
      }

      if (trialLicense) {
        // TimeSpan.Days truncates, so an expiry 60 days and some hours away passes while 61 whole
        // days fails.
        if ((licenseExpiry - DateTime.Now).Days > 60) {
          // Although we can't detect trying to extend the license expiry, 
          // we want to block trying wind the date forward to start a new trial,
          // or to extend the expiry.
          errorString = "Invalid trial license expiry date";
          logger.Warn(errorString);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Only MachineID keys look up a local identifier; any other type yields null.
    /// </summary>
    private string GetMachineID(MachineIDType machineIDType) {
      if (licenseType == LicenseType.MachineID) {
        return SystemInfo.GetMachineIdentifier(machineIDType);
      }
      return null;
    }

      /// <summary>
      /// Writes at debug level only; the user count shown is the value computed by MaxLinkBoxUsers.
      /// </summary>
      internal void LogLicenseDetails() {
        if (decryptionSuccess) {
          if (logger.DebugEnabled) {
            string em = licenseExpiry.ToString("d", new CultureInfo("pt-BR")); //Brazilian style to get right string pattern "dd/MM/yyyy"
            logger.Debug("License found: type={0}, edition={1}, trial={2}, MaxLinkBoxUsers={3}, owner={4}, expiry={5}, machine-ID={6}, matchingID={7}",
                    licenseType, edition, trialLicense, MaxLinkBoxUsers(), licenseOwner,
                    em, machineID, matchingMachineID);
          }
        }
        else {
          logger.Debug("Decryption failed");
        }
      }

      internal string MachineIdValue() {
        return machineID;
      }

      internal bool IsMachineMatched() {
        return matchingMachineID;
      }

      internal bool IsDecrypted() {
        return decryptionSuccess;
      }



      internal bool IsMachineValid() {
        return machineValid;
      }

      internal string LastError() {
        return errorString;
      }

      internal string OwnerName() {
        return licenseOwner;
      }

      internal DateTime ExpiryDate() {
        return licenseExpiry;
      }

      internal string ActivationKeyText() {
        return rawActivationKey;
      }

      internal bool IsTrial() {
        return trialLicense;
      }

      /// <summary>
      /// Computed from edition and the trial flag: Free and Standard give 0 even on trial,
      /// Professional or any higher-edition trial gives 50, e.g. an Enterprise trial is 50, and
      /// other editions give 10000.
      /// </summary>
      internal int MaxLinkBoxUsers() {
        if (edition <= Edition.Standard) {
          return 0;
        }
        else if (edition == Edition.Professional ||
            trialLicense) {
          return 50;
        }
        return 10000; // Unlimited for Enterprise
      }

      internal LicenseType LicenseKind() {
        return licenseType;
      }





      public Edition EditionLevel() {
        return edition;
      }
  }
}
