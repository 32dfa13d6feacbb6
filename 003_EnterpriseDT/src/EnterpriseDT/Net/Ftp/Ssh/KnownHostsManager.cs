using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util.Debug;
using SshAlgorithmNames;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// Contains Managed Known Host Infomation
	/// </summary>
	public class KnownHostsManager 
	{
		private PublicKeyFactory publicKeyReader = new PublicKeyFactory();
		private static char[] hostSeperator = new char[] {','};
		private static Logger log = Logger.GetLogger("KnownHostsManager");
		private string knownHostsFile;
		/// <summary>
		/// Maps each host name to a table from algorithm name to PublicKey. A host keeps at most
		/// one key per algorithm.
		/// </summary>
		private Hashtable hashHosts = new Hashtable();

		public KnownHostsManager()
		{
		}

		/// <summary>
		/// Load the known hosts file from the provided location
		/// </summary>
		[Editor(typeof(KnownHostsFileEditor), typeof(UITypeEditor))]
		[NotifyParentProperty(true)]
		[DefaultValue((string)null)]
		[Description("File containing the list of known hosts and their public keys.")]
		public string KnownHostsFile
		{
			get
			{
				return knownHostsFile;
			}
			set
			{
				// A path is loaded on top of the keys already in memory, without clearing them
				// first. The stored path changes only after a successful load, so a failed load
				// keeps the previous path. Null clears both the path and every loaded key.
				if (value != null)
					LoadKnownHosts(value);
				else
				{
					knownHostsFile = null;
					ClearKnownHosts();
				}
			}
		}

		/// <summary>
		/// Clears the currently loaded hosts from memory.
		/// </summary>
		public void ClearKnownHosts()
		{
			hashHosts.Clear();
		}

		/// <summary>
		/// Writes the currently loaded known hosts file.
		/// </summary>
		/// <param name="filename">The filename to write to.</param>
		public void WriteKnownHosts(string filename)
		{
			log.Debug("Writing to known hosts file '" + filename + "'");
			StreamWriter writer = null;
			try
			{
				// This creates or overwrites the file, so only the hosts held in memory survive. A
				// key read from a comma-separated host list is written back as one line per host.
				writer = new StreamWriter(filename);
				// For each host
				foreach (string host in hashHosts.Keys)
				{
					Hashtable hostTable = (Hashtable)hashHosts[host];
					if (hostTable != null)
					{
						// For each type
						foreach (string type in hostTable.Keys)
						{
							if (type != null)
							{
								PublicKey key = (PublicKey)hostTable[type];
								if (key != null)
								{
									// Write out the host, the key type and the encoded key
									// Create a buffer containing the key type + the key
									EnterpriseDT.Net.Ssh.Tallelio.SSHC.SshDataWriter u = new EnterpriseDT.Net.Ssh.Tallelio.SSHC.SshDataWriter();
									// The blob is the type name followed by the OpenSSH key form,
									// Base64-encoded as the third field of the line. This is the
									// field processLine decodes back.
									u.WriteString(type);
									key.WriteKeyBody(u);
									string sOut = System.Text.Encoding.ASCII.GetString(Base64Codec.Encode(u.ToByteArray()));

									writer.Write(host); // Host
									writer.Write(" ");
									writer.Write(type); // ssh-rsa, etc.
									writer.Write(" ");
									writer.WriteLine(sOut);
								}
							}
						}
					}
				}
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
			log.Debug("Successfully written to known hosts file '" + filename + "'");
		}

		/// <summary>
		/// Loads the known hosts from the specified resource.
		/// </summary>
		/// <param name="knownHostsFile">The known hosts file from which to load keys.</param>
		public void LoadKnownHosts(string knownHostsFile)
		{
			log.Info("Reading known hosts file '" + knownHostsFile + "'");
			// A missing file throws here, before any key or the path is changed.
			System.IO.Stream s = new System.IO.FileStream(knownHostsFile, System.IO.FileMode.Open);
			LoadKnownHosts(s);
			s.Close();
			this.knownHostsFile = knownHostsFile;
			log.Info("Successfully read known hosts file '" + knownHostsFile + "'");
		}

		/// <summary>
		/// Loads the known hosts from the specified stream to which the client's known hosts resource is attached.
		/// </summary>
		/// <param name="knownHostStream">The stream from which to load keys.</param>
		public void LoadKnownHosts(System.IO.Stream knownHostStream)
		{
			StreamReader reader = null;
			try
			{
				reader = new StreamReader(knownHostStream);
				string str = null;
				while ((str = reader.ReadLine()) != null)
				{
					// The line is trimmed first, so indented comments and whitespace-only lines
					// are skipped too.
					str = str.Trim();
					// Lines starting with # are comments
					if (str.Length > 0 && !str.StartsWith("#"))
					{
						// A malformed line throws SFTPException. Keys from earlier lines stay
						// loaded, and later lines are not read.
						this.processLine(str);
					}
				}
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Returns the public key for the given host and the specified encryption type
		/// </summary>
		internal EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey getHostKey(string host, string type)
		{
			if (host == null)
				return null;
			// Host and type lookups are exact and case-sensitive string matches.
			Hashtable hostTable = (Hashtable)hashHosts[host];
			if (hostTable != null)
			{
				return (EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey)hostTable[type];
			}
			return null;
		}

		/// <summary>
		/// Return the public keys of the given type held for all hosts
		/// </summary>
		internal EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey[] getHostKeys(string type)
		{
			ArrayList keyList = new ArrayList();
			// Hashtable order is unspecified, so the order of the returned array is not stable. A
			// key shared by several hosts appears once per host.
			IEnumerator iterator = hashHosts.Values.GetEnumerator();
			while (iterator.MoveNext())
			{
				Hashtable hostTable = (Hashtable)iterator.Current;
				
				EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey key =
					(EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey)hostTable[type];
				if (key != null)
				{
					keyList.Add(key);
				}
			}
			return (EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey[])keyList.ToArray(typeof(EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey));
		}

		/// <summary>
		/// Process a line of known hosts
		/// </summary>
		/// <param name="line">The line holding the hosts, the key type and the encoded key.</param>
		private void processLine(string line)
		{
			string[] args = App.Text.WhitespaceSplitter.SplitWords(line);
			// A line needs exactly host list, type and encoded key. A fourth field, such as a
			// trailing comment, makes the whole load fail.
			if (args.Length != 3) 
			{
				throw new SFTPException("Failed to parse known_hosts line '" + line + "'");
			}
			string hosts = args[0];
			string type = args[1];
			byte[] key = Base64Codec.Decode(System.Text.Encoding.ASCII.GetBytes(args[2]));
			// The key is stored under the name derived from its Algorithm in AddHostKey, not under
			// the type text read from the file.
			EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey publicKey = publicKeyReader.ParseSshPublicKey(key, type);
			Add(hosts, publicKey);
		}

		/// <summary>
		/// Adds a host/key type/public key pair to the host manager. Note that this
		/// method accepts a simple string containing the host. You can also provide
		/// a comma separated list of multiple hosts with which to associate the public key.
		/// </summary>
		/// <param name="hosts">The host(s) being added.</param>
		/// <param name="key">The public key being associated with the host.</param>
		public void Add(string hosts, EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey key)
		{
			// For example, "a, b,,c" adds "a", "b" and "c". A null hosts argument throws.
			string[] hostList = hosts.Split(hostSeperator);
			// Add each host
			foreach (string hostArg in hostList)
			{
				string host = hostArg.Trim();
				// Ignore blank hosts, e.g. ",host2,host3"
				if (host.Length > 0)
				{
					AddHostKey(host, key);
				}
			}
		}

		
		/// <summary>
		/// Returns if the key for a particular host version pairing is already loaded
		/// into the manager.
		/// </summary>
		/// <param name="host">The host to test for.</param>
		/// <param name="key">The key to test for.</param>
		/// <returns>If the key is already loaded or not.</returns>
		public bool IsKeyLoaded(string host, EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey key)
		{
			if (host == null)
				return false;

			Hashtable hostTable = (Hashtable)hashHosts[host];
			if (hostTable == null)
				return false;

			// A null key throws here once the host has an entry.
			string type = KeyAlgorithmNames.PublicKeyAlgorithmToName(key.Algorithm);
			EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey existingKey = (EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey)hostTable[type];
			if (existingKey == null)
				return false;

			if (existingKey.Equals(key))
				return true;
			return false;
		}

		/// <summary>
		/// Adds the host key type pair.
		/// </summary>
		/// <param name="host">The host to which to add to the known hosts collection.</param>
		/// <param name="key">The associated public key with which to add.</param>
		public void AddHostKey(string host, EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey key) 
		{
			// A null host throws from the Hashtable.
			Hashtable hostTable = (Hashtable)hashHosts[host];
			if (hostTable == null) 
			{
				hostTable = new Hashtable();
				hashHosts[host] = hostTable;
			}
			string type = KeyAlgorithmNames.PublicKeyAlgorithmToName(key.Algorithm);
			// A key of the same algorithm replaces the host's previous key without any warning.
			hostTable[type] = key;
			log.Debug("Added " 
				+ type 
				+ " public key to host manager for host '" 
				+ host + "'");
		}

		/// <summary>
		/// The number of hosts in the cache
		/// </summary>
		[Browsable(false)]
		public int NumHosts
		{
			// Counts hosts, not keys. A host holding two key types counts once.
			get { return hashHosts.Count;}
		}

		/// <summary>
		/// The user set known hosts file
		/// </summary>
		/// <returns>The known hosts file.</returns>
		public override String ToString()
		{
			// Null when no file has been loaded or the path was cleared.
			return knownHostsFile;
		}

		/// <summary>
		/// Add a key for a given host, reading the public key from the given file.
		/// </summary>
		public void AddKnownHost(string host, string publicKeyFile)
		{
			// Unlike Add, host is not split on commas.
			EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey pubKey = publicKeyReader.ReadPublicKeyFile(publicKeyFile);
			AddHostKey(host, pubKey);
		}
	}
}
