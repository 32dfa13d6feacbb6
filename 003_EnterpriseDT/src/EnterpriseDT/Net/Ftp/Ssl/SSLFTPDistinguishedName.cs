using System.Collections;

using OM6kodfStVpwIELqwv;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
	/// This class provides access to the distinguished name values present within an SSLFTPCertificate.
	/// </summary>
    public class SSLFTPDistinguishedName
    {
        /// <summary>
        /// These are the standard X.520 attribute type OIDs used as keys into distinguishedNames.
        /// </summary>
        private const string COMMON_NAME_OID = "2.5.4.3";
        private const string ORGANIZATION_NAME_OID = "2.5.4.10";
        private const string ORGANIZATION_UNIT_NAME_OID = "2.5.4.11";
        private const string STATE_OR_PROVINCE_NAME_OID = "2.5.4.8";
        private const string LOCALITY_NAME_OID = "2.5.4.7";
        private const string COUNTRY_NAME_OID = "2.5.4.6";
        private const string STREET_ADDRESS_OID = "2.5.4.9";
        private Hashtable distinguishedNames;

		internal SSLFTPDistinguishedName(DistinguishedNameModel distinguishedName) 
		{
            distinguishedNames = new Hashtable();
            for (int i = 0; i < distinguishedName.GetCount(); i++)
            {
                // When an OID repeats, the later item overwrites the earlier one, so only the last
                // value of a repeated attribute is kept.
                distinguishedNames[distinguishedName.GetItem(i).OID] = distinguishedName.GetItem(i).Name;
            }
        }
        
        /// <summary>
		/// Gets the common name (CN) of the distinguished name. 
        /// </summary>
        public string CommonName
        {
            get { return this[COMMON_NAME_OID]; }
        }

        /// <summary>
        /// Gets the organization name (O) of the distinguished name.
        /// </summary>
        public string OrganizationName
        {
            get { return this[ORGANIZATION_NAME_OID]; }
        }

        /// <summary>
        /// Gets the organizational unit name (OU) of the distinguished name.
        /// </summary>
        public string OrganizationalUnitName
        {
            get { return this[ORGANIZATION_UNIT_NAME_OID]; }
        }

        /// <summary>
        /// Gets the street address (STREET) of the distinguished name.
        /// </summary>
        public string StreetAddress
        {
            get { return this[STREET_ADDRESS_OID]; }
        }

        /// <summary>
        /// Gets the locality name (L) of the distinguished name.
        /// </summary>
        public string LocalityName
        {
            get { return this[LOCALITY_NAME_OID]; }
        }

        /// <summary>
        /// Gets the state or province name (S) of the distinguished name.
        /// </summary>
        public string StateOrProvinceName
        {
            get { return this[STATE_OR_PROVINCE_NAME_OID]; }
        }

        /// <summary>
        /// Gets the country name (C) of the distinguished name.
        /// </summary>
        public string CountryName
        {
            get { return this[COUNTRY_NAME_OID]; }
        }

        /// <summary>
        /// Gets the distinguished name value identified by the specified object identifier.
        /// </summary>
        public string this[string oid]
        {
            // Hashtable returns null for a missing key, so every property here returns null when
            // that attribute is absent.
            get { return (string) distinguishedNames[oid]; }
        }

		/// <summary>
		/// Converts the SSLFTPDistinguishedName into it's string representation.
		/// </summary>
		/// <returns>The common-name within this SSLFTPDistinguishedName</returns>
		public override string ToString()
		{
			// This returns null when the name has no common name.
			return this.CommonName;
		}
    }
}
