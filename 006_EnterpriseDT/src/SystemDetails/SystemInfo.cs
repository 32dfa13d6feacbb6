/*
 * Produces one of three machine identifiers: numbers taken from a Windows account SID, the
 * hardware UUID reported by WMI, or the AWS account ID joined to the instance's Name tag from
 * instance metadata. GetMachineIdentifier catches any exception, logs it with the requested type
 * and returns null, so callers see null for every failure. ConvertMachineKey is a separate text
 * step that turns the signed numbers of a SID-based identifier into unsigned ones.
 */
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using EnterpriseDT.Util.License;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Security.Principal;

namespace SystemDetails
{
    internal class SystemInfo
    {
        private static Logger log = Logger.GetLogger("SystemDetails");

        public static string GetMachineIdentifier(MachineIDType idtype)
        {
            try
            {
                switch (idtype)
                {
                    case MachineIDType.SID:
                        WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                        string machine_name = Environment.MachineName;
                        string username = currentUser.Name;

                        // The upper-case comparison makes the machine-name prefix test
                        // case-insensitive; a match means the current user is a local account.
                        if (username.ToUpper().StartsWith(machine_name.ToUpper() + "\\"))
                        {
                            var sid = currentUser.User;
                            byte[] sidBytes = new byte[sid.BinaryLength];
                            sid.GetBinaryForm(sidBytes, 0);

                            return GetAccountIdentifierString(sidBytes);
                        }
                        else
                        {
                            // Not a local account: use the SID of the first local user account
                            DirectoryEntry localSystem = new DirectoryEntry();
                            localSystem.Path = String.Format("WinNT://{0}", Environment.MachineName);
                            // local accounts
                            foreach (DirectoryEntry childEntry in localSystem.Children)
                            {
                                // Only the first User entry is used, so the result follows the
                                // order in which the directory lists accounts.
                                if (childEntry.SchemaClassName == "User")
                                {
                                    return GetAccountIdentifierString((byte[])childEntry.Properties["objectSid"][0]);
                                }
                            }
                        }
                        // Reached when no local user entry exists; the method then returns null.
                        break;
                    case MachineIDType.UUID:
                        ManagementObjectSearcher s = new ManagementObjectSearcher("/root/CIMV2", "SELECT UUID FROM Win32_ComputerSystemProduct");
                        // First throws if WMI returns no rows, which the catch turns into null.
                        return s.Get().Cast<ManagementObject>().First()["UUID"].ToString();
                    case MachineIDType.AWSInstanceName:
                        return GetAWSInstanceName();
                }
            }
            catch (Exception e)
            {
                log.Error("Error while getting machine ID {0}", e, idtype);
            }
            return null;
        }

        /// <summary>
        /// A binary SID has revision, count and a 6-byte authority, then little-endian 32-bit
        /// sub-authorities from offset 8, so offsets 12, 16 and 20 are the second to fourth. They
        /// print as signed int, so a value above 2147483647 shows as negative text, which
        /// ConvertMachineKey turns back into unsigned. A SID shorter than 24 bytes makes
        /// BitConverter throw.
        /// </summary>
        private static string GetAccountIdentifierString(byte[] sid)
        {
            int subAuthority1 = BitConverter.ToInt32(sid, 12);
            int subAuthority2 = BitConverter.ToInt32(sid, 16);
            int subAuthority3 = BitConverter.ToInt32(sid, 20);

            return subAuthority1.ToString() + "-" + subAuthority2.ToString() + "-" + subAuthority3.ToString();
        }

        public static string ConvertMachineKey(string machineId)
        {
            // A double dash is a separator followed by a negative number, so it becomes '*' first.
            // Example: "12--5-7" becomes "12*5-7"; the sections 12, -5 and 7 are cast to uint,
            // giving "12-4294967291-7". The first character is copied as is, so a leading minus
            // sign is kept, and an empty string throws.
            machineId = machineId.Replace("--", "*");
            System.Text.StringBuilder retVal = new System.Text.StringBuilder();
            System.Text.StringBuilder section = new System.Text.StringBuilder();

            //Number of sections formed(0-3)
            int nNumSubId = 1;

            //Add the first character
            section.Append(machineId[0]);

            //Process subsequent characters of original string
            for (int N = 1; N < machineId.Length; N++)
            {
                // A '*' ends the current section and starts the next one with a minus sign.
                if (machineId[N] == '-' || machineId[N] == '*')
                {
                    //New section is ready to be processed
                    uint uSubId = (uint)Convert.ToInt32(section.ToString());
                    retVal.Append(uSubId);
                    // A dash follows only the first two sections; the final section is appended
                    // after the loop with none.
                    if (nNumSubId < 3)
                    {
                        retVal.Append("-");
                    }
                    nNumSubId++;

                    //Reset the buffer
                    section = new System.Text.StringBuilder();
                    if (machineId[N] == '*')
                    {
                        section.Append('-');
                    }
                }
                else
                {
                    section.Append(machineId[N]);
                }
            }

            //Process last section
            uint uLastId = (uint)Convert.ToInt32(section.ToString());
            retVal.Append(uLastId);

            return retVal.ToString();
        }

        private static string GetAWSInstanceName()
        {
            // First get the AWS account ID. We don't want to claim ownership of IDs from other AWS accounts.
            var identityInfo = (IDictionary<string, object>)JsonSerializer.DeserializeObject(
                GetHttpResource("http://169.254.169.254/latest/meta-data/identity-credentials/ec2/info"));
            // A missing AccountId key throws, and GetMachineIdentifier turns that into null.
            var accountId = (string)identityInfo["AccountId"];

            // Next get the instance name from instance tags
            var name = GetHttpResource("http://169.254.169.254/latest/meta-data/tags/instance/Name");

            // Account ID 111 with Name tag web gives "111-web", so equal tags in different
            // accounts give different identifiers.
            return accountId + "-" + name;
        }

        /// <summary>
        /// GetResponse itself throws WebException for most error statuses; the status check covers
        /// other non-OK codes, and read failures are logged and thrown again as IOException that
        /// names the URI.
        /// </summary>
        private static string GetHttpResource(string uri)
        {
            var request = WebRequest.Create(uri);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new IOException("Could not fetch AWS instance name. Ensure 'Allow tags in instance metadata' is enabled.");
                }
                try
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception e)
                {
                    string errorResult = "Failed to read " + uri + ": " + e.Message;
                    log.Error(errorResult, e);
                    throw new IOException(errorResult);
                }
            }
        }
    }
}
