/*
 * Decrypts a hex activation key using values from a public key and unpacks it into a licensee
 * name, an MD5 of a machine id, an edition, an expiry date and feature flags. It then checks the
 * hash against this or a given machine id and the expiry against the clock. Both constructors
 * strip line breaks and spaces, parse, then validate, turning any exception into an error message.
 * Callers read the outcome only through the getters.
 */
using System;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using EnterpriseDT.Util.License;
namespace Licensing.Validation {
    /// <summary>
    /// Reads an activation key and checks it against this machine and its expiry date.
    /// </summary>
    internal class LicenseKey {
        /// <summary>
        /// Sized by FeatureFlags.HSw3nabMG, but ParseKey fills only the first eight entries; it
        /// stays null if parsing stops before the feature byte.
        /// </summary>
        private bool[] features;
        private DateTime expiryDate;
        private string licenseeName;
        private string activationKey;
        private EnterpriseDT.Util.License.Edition edition;
        private string machineId;
        private byte[] machineIdHash;
        /// <summary>
        /// Set inside the byte comparison in Validate, so it can be true while isValid is false, as
        /// with a matching key that has expired.
        /// </summary>
        private bool machineMatched = false;
        private bool keyParsed = false;
        private PublicKeys.PublicKeyCipher publicKey;
        private bool isValid = false;
        private string errorMessage = null;
        internal LicenseKey (string/*!*/ publicKeyStr,
            string/*!*/ activationKey) {
            if (publicKeyStr == null || activationKey == null) {
                throw new System.ArgumentNullException ();
            }
            this.activationKey = activationKey.Replace ("\r", "").Replace ("\n", "").Replace
                (" ", "");
            machineId = null;
            publicKey = new PublicKeys.
                PublicKeyCipher (publicKeyStr);
            try {
                // Any failure in ParseKey or Validate, such as a non-digit length, a bad date or
                // decrypted data shorter than the layout, lands in the catch and leaves isValid
                // false.
                ParseKey ();
                keyParsed = true;
                isValid = Validate ();
            }
            catch (System.Exception ) {
                errorMessage = "Failed to read activation key";
            }
        }
        /// <summary>
        /// Validates against the supplied machine id instead of the local one. It has no null
        /// check, so a null activationKey throws from Replace before the try, and Validate runs
        /// only when ParseKey returns true.
        /// </summary>
        internal LicenseKey (string/*!*/ publicKeyStr,
            string/*!*/ activationKey, string machineId) {
            this.activationKey = activationKey.Replace ("\r", "").Replace ("\n", "").Replace
                (" ", "");
            this.machineId = machineId;
            publicKey = new PublicKeys.
                PublicKeyCipher (publicKeyStr);
            try {
                if (ParseKey ()) {
                    keyParsed = true;
                    isValid = Validate ();
                }
            }
            catch (System.Exception ) {
                errorMessage = "Failed to read activation key";
            }
        }
        /// <summary>
        /// The decrypted layout is: "NORREMEX" (3 bytes), name length as 2 ASCII digits, the name, a
        /// 16-byte MD5 of the machine id, edition as 2 ASCII digits, expiry as 8 ASCII chars
        /// yyyyMMdd, then one feature byte. With length "07", the feature byte sits at offset
        /// 3+2+7+16+2+8 = 38.
        /// </summary>
        private bool ParseKey () {
            // The hex text becomes bytes, which go to an RsaDecryptor built from two values read
            // from publicKey.
            byte[] encryptedKey = HexEncoder.qZqTwOt54 (activationKey);
            byte[] decData;
            RsaDecryptor decryptor = new
                RsaDecryptor
                (publicKey.qqV7w1kRU (), publicKey.qZqTwOt54 ());
            decData = decryptor.RsBq2paY7 (encryptedKey);
            byte[] txt = ASCIIEncoding.ASCII.GetBytes ("NORREMEX");
            byte[] txt2 = new byte[txt.Length];
            int offset = 0;
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) txt2, 0, txt.Length);
            offset += txt.Length;
            // A header mismatch stops parsing with false before any field is read.
            if ( ! HeaderVerifier.qqV7w1kRU (txt2, txt)) {
                errorMessage = "Failed to decrypt activation key";
                return false;
            }
            byte[] user_len_bytes = new byte[2];
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) user_len_bytes, 0, user_len_bytes.Length);
            offset += user_len_bytes.Length;
            // Two ASCII digits give the name length, 0 to 99; "07" means the next 7 bytes are the
            // name.
            int user_len = int.Parse (new ASCIIEncoding ().GetString
                (user_len_bytes));
            byte[] user = new byte[user_len];
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) user, 0, user_len);
            licenseeName = ASCIIEncoding.ASCII.GetString (user);
            offset += user_len;
            machineIdHash = new byte[16];
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) machineIdHash, 0, 16);
            offset += 16;
            byte[] ed = new byte[2];
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) ed, 0, 2);
            // The two digits are cast to Edition without a range check, so an undefined number
            // passes through as is.
            edition = (EnterpriseDT.Util.License.Edition) int.Parse
                (ASCIIEncoding.ASCII.GetString (ed));
            offset += 2;
            byte[] xa = new byte[8];
            System.Array.Copy ((System.Array) decData, offset,
                (System.Array) xa, 0, 8);
            // ParseExact throws on anything that is not an exact yyyyMMdd date, and the result is
            // midnight of that day.
            expiryDate = DateTime.ParseExact
                (ASCIIEncoding.ASCII.GetString (xa), "yyyyMMdd",
                CultureInfo.InvariantCulture, DateTimeStyles.None);
            offset += 8;
            // Only the name varies in size, so with a 7-character name this byte sits at
            // 8+2+7+16+2+8 = 43.
            byte featureByte = decData [offset];
            features = new bool[FeatureFlags.HSw3nabMG.Length];
            // Feature i is true when the feature byte shares any bit with mask i.
            for (int i = 0; i < 8; i++) {
                if ( ( (byte) featureByte &
                    (byte) FeatureFlags.HSw3nabMG [i])
                    != 0) {
                    features [i] = true;
                }
                else {
                    features [i] = false;
                }
            }
            return true;
        }
        private bool Validate () {
            MD5 md5 = MD5.Create ();
            // Without a caller-supplied id, the local one from RuntimeInfoProvider is used and
            // kept in the field.
            if (machineId == null) {
                machineId = RuntimeInfoProvider.qqV7w1kRU ();
            }
            // The stored hash must equal the 16-byte MD5 of the id's ASCII bytes.
            byte[] hash = md5.ComputeHash (ASCIIEncoding.ASCII.GetBytes
                (machineId));
            if (machineIdHash == null || machineIdHash.Length != hash.Length) {
                errorMessage = "Mismatch in machine id";
                return false;
            }
            for (int i = 0; i < machineIdHash.Length; i++) {
                if (machineIdHash [i] != hash [i]) {
                    errorMessage = "Mismatch in machine id";
                    return false;
                }
                else {
                    machineMatched = true;
                }
            }
            // The expiry is midnight, compared with local time, so a key dated 20300101 stops
            // validating at 00:00 that day. A machine mismatch is reported ahead of expiry.
            if (expiryDate.CompareTo (DateTime.Now) <= 0) {
                errorMessage = "License has expired";
                return false;
            }
            return true;
        }
        internal bool GetMachineMatched () {
            return machineMatched;
        }
        internal bool GetKeyParsed () {
            return keyParsed;
        }
        internal bool GetIsValid () {
            return isValid;
        }
        internal string GetErrorMessage () {
            return errorMessage;
        }
        internal string GetLicenseeName () {
            return licenseeName;
        }
        internal DateTime GetExpiryDate () {
            return expiryDate;
        }
        internal string GetActivationKey () {
            return activationKey;
        }
        /// <summary>
        /// Throws if features is still null, that is, when parsing stopped before the feature byte.
        /// </summary>
        internal bool IsFirstFlagSet () {
            return features [0];
        }
        public EnterpriseDT.Util.License.Edition GetEdition () {
            return edition;
        }
        /// <summary>
        /// Returns the field itself, so a caller's changes show up in later calls.
        /// </summary>
        internal bool[] GetFeatureFlags () {
            return features;
        }
    }
}
