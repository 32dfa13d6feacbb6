/*
 * Builds a PKCS#10 certificate signing request for an RSA key and returns it as PEM text in ASCII
 * bytes. GenerateCsr assembles an ASN.1 tree. The request info holds a version, a subject name
 * built by AddAttribute and AddAttribute2 from the distinguished name fields, the RSA public key,
 * and an empty attributes element. The request info is saved and signed with SHA-1, then the
 * signature algorithm and the signature are appended beside it in the outer sequence. The AddChild
 * overloads create each OID-and-value pair, and the static Oid instance encodes every OID string.
 */
namespace EnterpriseDT.Net.FtpServer.Utility
{
	/*
	 Certification request structure: PKCS#10

	*/
	
	using System;
	using System.IO;
	using System.Text;
	
	using EnterpriseDT.Net.Ftp;
	using EnterpriseDT.Net.FtpServer.Asn1;
	using EnterpriseDT.Util.Debug;


	using EnterpriseDT.Mentalis.Security.Certificates;
	using EnterpriseDT.Mentalis.Security.Tools;
	using EnterpriseDT.Mentalis;

	/// <summary>
	/// Requests certificates from a certification authority that supports PKCS#10 requests.
	/// </summary>
	public class CertificateRequestGenerator
	{
		private static Logger log = Logger.GetLogger("CertificateRequestGenerator");
				

		private static readonly int BYTE_BITS = 64;

        private static readonly string SUPPLIER_COMMON_NAME = "2.5.4.3"; //CN
		private static readonly string ORGANIZATION_ATTRIBUTE = "2.5.4.11"; //OU
		private static readonly string LOCALITY_ATTRIBUTE = "2.5.4.7"; //Locality
		private static readonly string GEOPOLITICAL_ATTRIBUTE = "2.5.4.6"; //Country
		private static readonly string STATE_OR_PROVINCE_ATTRIBUTE = "2.5.4.8";
		private static readonly string STREET_ATTRIBUTE = "2.5.4.9";
		private static readonly string ORGANIZATION_ATTRIBUTE2 = "2.5.4.10"; //O	
		private static readonly string EMAIL_ADDRESS_ATTRIBUTE = "1.2.840.113549.1.9.1";	 //E
		private static readonly string SHA1_WITH_RSA = "1.2.840.113549.1.1.5"; //Signature SHA1 with RSA

		private static readonly string RSA = "1.2.840.113549.1.1.1";//RSA

		private static readonly string PKCS_1_SHA256_WITH_RSA_ENCRYPTION = "1.2.840.113549.1.1.11";


		/// <summary>
		/// Serves as the encoder for every OID written by AddChild, not just the e-mail attribute,
		/// and is shared by all calls.
		/// </summary>
		static readonly Oid emailOid = new Oid();
		private IAsn1Node root;
		
		private static void AddAttribute(
			IAsn1Node partNode,
			string id, string attrData)
		{
				
			// Null or empty fields are skipped, so a missing part of the name adds no RDN at all
			// rather than one with an empty value.
			if (!String.IsNullOrEmpty(attrData))
			{
				Asn1Node child = new Asn1Node();
				// Each attribute gets its own SET, so each becomes a separate RDN; here the value
				// is a PrintableString, which only the country code uses.
				child.Tag = Asn1Class.UNIVERSAL + Asn1Structured.CONSTRUCTED
					+ Asn1UniversalType.SET;


				partNode.AddChild(AddChild(child, id, attrData));
			}
				
		}
		
		private static void AddAttribute2(
			IAsn1Node partNode,
			string id, string attrData)
		{
					
			// Same as AddAttribute, but the value is encoded as a UTF8String, so state, locality,
			// organization, unit and common name may hold non-ASCII text.
			if (!String.IsNullOrEmpty(attrData))
			{
				Asn1Node child = new Asn1Node();
				child.Tag = Asn1Class.UNIVERSAL + Asn1Structured.CONSTRUCTED  + Asn1UniversalType.SET;

				partNode.AddChild(AddChild2(child, id, attrData));
			}
		}



		private static Asn1Node AddChild2(
			Asn1Node node, string id, string data)
		{
			return AddChild(node, id, data, Asn1UniversalType.UTF8STRING);
		}


		private static Asn1Node AddChild(
			Asn1Node node, string id, string data)
		{
			return AddChild(node, id, data, Asn1UniversalType.PRINTABLESTRING);
		}

		/// <summary>
		/// Appends SEQUENCE { OID, value } to node and returns node itself, not the new sequence,
		/// so a call can be nested inside a parent's AddChild. Null data gives an ASN.1 NULL value,
		/// which is how the RSA and SHA-1 with RSA algorithm identifiers get their NULL parameters;
		/// str matters only for non-null data.
		/// </summary>
		private static Asn1Node AddChild(
			Asn1Node node, string id, string data, byte str)
		{	
			Asn1Node subnode = new Asn1Node();
			subnode.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL
				+ Asn1Structured.CONSTRUCTED;
			node.AddChild(subnode);
			
			Asn1Node oidNode = new Asn1Node();
			oidNode.Tag = Asn1UniversalType.OID;

			

			oidNode.Data = emailOid.Encode(id);
			subnode.AddChild(oidNode);
			
			Asn1Node val = new Asn1Node();

			if (data == null)
			{
				val.Tag = Asn1UniversalType.NULL;
			}
			else
			{
				val.Tag = str;
				if(str == Asn1UniversalType.PRINTABLESTRING)
				{
					// Encoding.ASCII replaces characters outside ASCII with '?', so this path
					// suits plain codes such as the country.
					val.Data = System.Text.Encoding.ASCII.GetBytes(data);

				}
				else if(str== Asn1UniversalType.UTF8STRING)
				{
					val.Data = System.Text.Encoding.UTF8.GetBytes(data);

				}
				
			}
			subnode.AddChild(val);			

			return node;

		}

		/// <summary>
		/// Generates a certificate signing request.
		/// </summary>
		/// <param name="rsa">The RSA key pair for which the request is generated.</param>
		/// <param name="certData">The distinguished name for the subject.</param>
		/// <returns>A certificate request that has to be signed by the CA.</returns>
		public static byte[] GenerateCsr(System.Security.Cryptography.RSACryptoServiceProvider rsa,
			X509DistinguishedName certData)
		{
			Asn1Node root = new Asn1Node();
			root.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL
					+ Asn1Structured.CONSTRUCTED;

			//Create the request info subnode.
			Asn1Node reqInfo = new Asn1Node();
			reqInfo.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL + Asn1Structured.CONSTRUCTED;
			root.AddChild(reqInfo);

			//Add the version node.
			Asn1Node childNode = new Asn1Node();
			childNode.Tag = Asn1UniversalType.INTEGER;
			// PKCS#10 version v1 is encoded as INTEGER 0.
			childNode.Data = new byte[]{ 0 };
			reqInfo.AddChild(childNode);

			//Add the name node.
			Asn1Node nameNode = new Asn1Node();
			nameNode.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL
				+ Asn1Structured.CONSTRUCTED;
			reqInfo.AddChild(nameNode);
			// The order of these calls is the order of the RDNs in the subject: C, ST, L, O, OU,
			// CN.
			AddAttribute(nameNode, GEOPOLITICAL_ATTRIBUTE, certData.Country);
			AddAttribute2(nameNode, STATE_OR_PROVINCE_ATTRIBUTE, certData.State);
			AddAttribute2(nameNode,  LOCALITY_ATTRIBUTE, certData.Locality);
			AddAttribute2(nameNode,  ORGANIZATION_ATTRIBUTE2, certData.Organization);//Organization	
			AddAttribute2(nameNode, ORGANIZATION_ATTRIBUTE, certData.OrganizationalUnit);

			AddAttribute2(nameNode, SUPPLIER_COMMON_NAME, certData.CommonName);


			//Add the subject public key info node.
			Asn1Node attrNode = new Asn1Node();
			attrNode.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL
					+ Asn1Structured.CONSTRUCTED;
			// AddChild returns attrNode with the RSA algorithm identifier (OID plus NULL) already
			// inside, so the key BIT_STRING added below comes after it, as SubjectPublicKeyInfo
			// expects.
			reqInfo.AddChild(AddChild(attrNode, RSA, null));

			

			//Add the subject's public key.
			Asn1Node pkNode = new Asn1Node();
			pkNode.Tag = Asn1UniversalType.BIT_STRING;
			attrNode.AddChild(pkNode);

			//Prepare public key for DER encoding.
			Asn1Node pkContainer = new Asn1Node();
			// The key is written as SEQUENCE { modulus, exponent }, and the saved bytes of that
			// sequence become the bit string's contents.
			pkContainer.Tag = Asn1UniversalType.SEQUENCE + Asn1Class.UNIVERSAL
					+ Asn1Structured.CONSTRUCTED;
			// Passing false exports only the public modulus and exponent; the private key stays in
			// rsa and is used only by SignData below.
			System.Security.Cryptography.RSAParameters rsaParams = rsa.ExportParameters(false);
			//Modulus.
			childNode = new Asn1Node();
			childNode.Tag = Asn1UniversalType.INTEGER;
			childNode.Data = Asn1Util.MakeIntegerValue(rsaParams.Modulus);
			pkContainer.AddChild(childNode);
			//Exponent.
			childNode = new Asn1Node();
			childNode.Tag = Asn1UniversalType.INTEGER;
			childNode.Data = Asn1Util.MakeIntegerValue(rsaParams.Exponent);
			pkContainer.AddChild(childNode);

			//Store the public key in the BIT_STRING.
			MemoryStream pkStore = new MemoryStream(1024);
            try
            {

                pkContainer.SaveData(pkStore);
                pkNode.Data = pkStore.ToArray();
            }
            finally
            {
                if (pkStore != null)
                    ((IDisposable)pkStore).Dispose();
            }


			//Add the empty attributes node.
			Asn1Node endNode = new Asn1Node();
			// 160 is 0xA0, the context-specific constructed tag [0] that PKCS#10 uses for the
			// attributes field, left empty here.
			endNode.Tag = 160;
			reqInfo.AddChild(endNode);



			//Make sure the parent node remembers to save
			//its children nodes: the ones that are already
			//filled are waiting to be saved when the parent node
			//is saved...
			MemoryStream encoder = new MemoryStream(1024);
            try
            {
                // Only the request info is saved here, because it alone is what gets signed.
                reqInfo.SaveData(encoder);

            // GetBuffer returns the stream's whole backing array, which can be longer than the
            // written data, so the signature covers only the first Length bytes. SHA-1 is the hash
            // so that it matches the SHA1_WITH_RSA identifier appended next.
            byte[] signature = rsa.SignData(encoder.GetBuffer(), 0, (int)encoder.Length, new   System.Security.Cryptography.SHA1CryptoServiceProvider());

            
           ///PKCS #1:RSA Cryptography Standard
            AddChild(root, SHA1_WITH_RSA, null);

                // The algorithm identifier was appended to root just above, after reqInfo, so root
                // ends up holding request info, algorithm and signature in that order.
                Asn1Node signNode = new Asn1Node();
                signNode.Tag = Asn1UniversalType.BIT_STRING;
                signNode.Data = signature;
                root.AddChild(signNode);


                MemoryStream requestStream = new MemoryStream(1024);
                string csr;
                byte[] encodedData;
                try
                {
                    // The whole request, including the signature, is saved here and then wrapped
                    // as PEM under the CERTIFICATE REQUEST label.
                    root.SaveData(requestStream);
                    //Create the PEM request.
                    csr = Asn1Util.BytesToPem(requestStream.ToArray(), "CERTIFICATE REQUEST");

                    // The caller receives the PEM text as ASCII bytes, not the binary encoding.
                    encodedData = Encoding.ASCII.GetBytes(csr);
                }
                finally
                {
                    if (requestStream != null)
                        ((IDisposable)requestStream).Dispose();
                }

            return encodedData;

		
            }
            finally
            {
                if (encoder != null)
                    ((IDisposable)encoder).Dispose();
            }
		}

	}
}
