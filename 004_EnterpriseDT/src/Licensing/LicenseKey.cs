using EnterpriseDT.Util.License;
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
	/// <summary>
	/// Builds an encrypted Activation Key from a product code, an organisation, an edition,
	/// an expiry date and a set of flags.
	/// </summary>
	/// <remarks>Key instruction format:
	/// - 3 bytes: 'NORREMEX'.
	/// - 2 bytes: length of Product Code string, as two decimal digits.
	/// - X bytes: Product Code string.
	/// - X bytes: hash of Organisation.
	/// - 2 bytes: Edition, as two decimal digits.
	/// - 8 bytes: YearMonthDay of expiration, expressed as string.
	/// - 1 byte: Various flags and extensions.
	/// Bits of Flags and Extension byte:
	/// - Bit 0: 1=flag, 0=default - IsNonRenewable.
	/// - From bit 1: LinkBox user level.
	/// - From bit 4: licence type.
	///	</remarks>
	internal class LicenseKey
	{
		private bool isNonRenewable;
		private LinkBoxUserLevel linkBoxUserLevel;
		private DateTime expiry;
		private string productCode; // Product Code string
		private string organisation;   // Organisation
		private bool isOrgHash;	// Is Organisation a hash
		private Edition edition;
		private LicenseType licenseType;
		private mysGukNKxNN4S4EkjC5.KeySource keySource;
		private string activationKey;

		/// <summary>
		/// Construct a KeyGen for a specific machine ID.
		/// </summary>
		internal LicenseKey(string keySeed, string productCode, string organisation,
			bool isOrgHash, Edition edition, DateTime expiry, bool isNonRenewable, LinkBoxUserLevel linkBoxUserLevel)
			: this(keySeed, productCode, organisation, isOrgHash, edition, expiry, isNonRenewable, linkBoxUserLevel, LicenseType.MachineID)
		{
		}

		internal LicenseKey(string keySeed, string productCode, string organisation,
			bool isOrgHash, Edition edition, DateTime expiry, bool isNonRenewable, LinkBoxUserLevel linkBoxUserLevel, LicenseType licenseTypeID)
		{
			this.productCode = productCode;
			this.organisation = organisation;
			this.isOrgHash = isOrgHash;
			this.edition = edition;
			this.expiry = expiry;
			this.isNonRenewable = isNonRenewable;
			this.linkBoxUserLevel = linkBoxUserLevel;
			licenseType = licenseTypeID;
			keySource = new mysGukNKxNN4S4EkjC5.KeySource(keySeed);
			activationKey = GenerateActivationKey();
		}

		internal string ActivationKey
		{
			get { return activationKey; }
		}

		private string GenerateActivationKey()
		{
			byte[] buffer = BuildInstructions();

			o2SyN0NZNCE6OqdvPj7.ByteCipher encryptor = new o2SyN0NZNCE6OqdvPj7.ByteCipher(keySource.byD13XE1oX0(), keySource.NQ413iDp3kB());
			byte[] hash = encryptor.Se3139yUhbB(buffer);

			return UVtKMJcTKuyZj4LSbTN.HexConverter.ITX1hxdR3KH(hash);
		}

		private byte[] BuildInstructions()
		{
			MD5 md5 = MD5.Create();

			// Two digits only while the length is under 100; a longer code gives three digits and
			// shifts every later field.
			string productCodeLengthString = String.Format("{0:00}", productCode.Length);
			byte[] productCodeLengthBytes = Encoding.ASCII.GetBytes(productCodeLengthString);

			byte[] productCodeBytes = Encoding.ASCII.GetBytes(productCode);

			// MD5 gives 16 bytes; a decoded Base64 hash keeps whatever length it decodes to, which
			// also moves the later fields.
			byte[] organisationHashBytes;
			if (!isOrgHash)
				organisationHashBytes = md5.ComputeHash(Encoding.ASCII.GetBytes(organisation));
			else
				// Organisation is already a hash - convert the B64 string version into a byte[]
				organisationHashBytes = Convert.FromBase64String(organisation);

			// Same two-digit rule as the length field: an edition value of 100 or more makes this
			// field longer.
			byte[] edBytes = Encoding.ASCII.GetBytes(String.Format("{0:00}", (int)edition));

			// Year, month and day, for example 7 March 2025 gives "20250307". Years below 1000
			// give fewer than eight bytes.
			string expiryString = String.Format("{0}{1:00}{2:00}", expiry.Year, expiry.Month, expiry.Day);
			byte[] expiryBytes = Encoding.ASCII.GetBytes(expiryString);

			// compute extension byte
			byte extensionsByte = 0;
			// Example: non-renewable, user level 2 and licence type 1 give 0x01 | 0x04 | 0x10 =
			// 0x15.
			extensionsByte |= isNonRenewable ? (byte)0x01 : (byte)0x00;
			// The level shares bits with the licence type from bit 4, so a level of 8 or more
			// overlaps it.
			extensionsByte |= (byte)((byte)linkBoxUserLevel << 1);
			// Only the low four bits of the type survive the shift into a byte.
			extensionsByte |= (byte)((byte)licenseType << 4);

			byte[] beginning = Encoding.ASCII.GetBytes("NORREMEX");

			// merge the byte arrays
			byte[] instructions = new byte[beginning.Length + productCodeLengthBytes.Length +
				productCodeBytes.Length + organisationHashBytes.Length + edBytes.Length +
				expiryBytes.Length + 1];
			int pos = 0;

			Array.Copy(beginning, 0, instructions, pos, beginning.Length);
			pos += beginning.Length;
			Array.Copy(productCodeLengthBytes, 0, instructions, pos, productCodeLengthBytes.Length);
			pos += productCodeLengthBytes.Length;
			Array.Copy(productCodeBytes, 0, instructions, pos, productCodeBytes.Length);
			pos += productCodeBytes.Length;
			Array.Copy(organisationHashBytes, 0, instructions, pos, organisationHashBytes.Length);
			pos += organisationHashBytes.Length;
			Array.Copy(edBytes, 0, instructions, pos, edBytes.Length);
			pos += edBytes.Length;
			Array.Copy(expiryBytes, 0, instructions, pos, expiryBytes.Length);
			pos += expiryBytes.Length;
			// The flags byte always goes last, whatever the lengths of the fields before it.
			instructions[instructions.Length - 1] = extensionsByte;

			return instructions;
		}
	}
}
