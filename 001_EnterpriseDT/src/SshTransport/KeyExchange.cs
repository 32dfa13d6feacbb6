using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BlockCiphers;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using Ssh.Packets;

/// <summary>
/// The key exchange of the SSH transport (RFC 4253 sections 7 and 8, RFC 4419), for either
/// side: KEXINIT and the choice of algorithms, Diffie-Hellman in a fixed group or a group the
/// server picks, the exchange hash signed by the server's host key, NEWKEYS and the keys
/// derived for each direction. It runs again when either side sends KEXINIT.
/// </summary>
internal partial class KeyExchange
{
	private static Logger log = Logger.GetLogger("KeyExchange");
	private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

	private IKeyExchangeHost host;
	private ChannelParameters parameters;
	private ConnectionFilters.ConnectionFilter hostKeyFilter;
	private KeyExchangeResult.Status status = KeyExchangeResult.Status.RUNNING;

	private byte[] ownKexInit;
	private byte[] peerKexInit;
	private bool sentNewKeys;
	private bool receivedNewKeys;
	private byte[] sessionId;
	private byte[] exchangeHash;
	private BigInteger sharedSecret;

	// chosen algorithms
	private KeyExchangeMethod method;
	private PublicKeyAlgorithm hostKeyAlgorithm;
	private CipherAlgorithm cipherClientToServer, cipherServerToClient;
	private MACAlgorithm macClientToServer, macServerToClient;
	private CompressionAlgorithm compressionClientToServer, compressionServerToClient;

	// Diffie-Hellman state
	private BigInteger prime, generator, secret, clientValue;
	private int gexMin = -1, gexPreferred, gexMax = -1;

	internal KeyExchange(IKeyExchangeHost host, ChannelParameters parameters, ConnectionFilters.ConnectionFilter hostKeyFilter)
	{
		this.host = host;
		this.parameters = parameters;
		this.hostKeyFilter = hostKeyFilter;
	}

	/// <summary>
	/// The session identifier: the exchange hash of the first key exchange.
	/// </summary>
	internal byte[] SessionId
	{
		get { return sessionId; }
	}

	internal KeyExchangeResult.Status GetStatus()
	{
		return status;
	}

	/// <summary>
	/// Starts an exchange by sending this side's KEXINIT.
	/// </summary>
	internal void Start()
	{
		status = KeyExchangeResult.Status.RUNNING;
		if (ownKexInit == null)
			SendKexInit();
	}

	/// <summary>
	/// Prepares a new exchange on a connection that has keys (re-exchange).
	/// </summary>
	internal void Reset()
	{
		status = KeyExchangeResult.Status.RUNNING;
		ownKexInit = null;
		peerKexInit = null;
		sentNewKeys = false;
		receivedNewKeys = false;
		gexMin = gexMax = -1;
	}

	private void SendKexInit()
	{
		SshPacketBuilder builder = new SshPacketBuilder();
		builder.WritePacketType(PacketType.SSH_MSG_KEXINIT);
		byte[] cookie = new byte[16];
		lock (random)
			random.GetBytes(cookie);
		builder.Write(cookie);
		builder.WriteString(AlgorithmNames.ToNameList(parameters.GetKeyExchangeMethodList(), AlgorithmNames.GetName));
		builder.WriteString(AlgorithmNames.ToNameList(OfferedHostKeyAlgorithms(), AlgorithmNames.GetName));
		string ciphers = AlgorithmNames.ToNameList(Array.FindAll(parameters.GetCipherAlgorithmList(), c => c != CipherAlgorithm.Blowfish), AlgorithmNames.GetName);
		string macs = AlgorithmNames.ToNameList(parameters.GetMACAlgorithmList(), AlgorithmNames.GetName);
		string compression = AlgorithmNames.ToNameList(parameters.GetCompressionAlgorithmList(), AlgorithmNames.GetName);
		builder.WriteString(ciphers);
		builder.WriteString(ciphers);
		builder.WriteString(macs);
		builder.WriteString(macs);
		builder.WriteString(compression);
		builder.WriteString(compression);
		builder.WriteString("");
		builder.WriteString("");
		builder.WriteBool(false);
		builder.WriteInt32(0);
		ownKexInit = builder.ToByteArray();
		host.Send(ownKexInit);
		log.Debug("Sent SSH_MSG_KEXINIT");
	}

	/// <summary>
	/// A server offers only the host key algorithms it has a key for.
	/// </summary>
	private PublicKeyAlgorithm[] OfferedHostKeyAlgorithms()
	{
		if (!host.IsServer)
			return parameters.GetHostKeyAlgorithmList();
		List<PublicKeyAlgorithm> offered = new List<PublicKeyAlgorithm>();
		foreach (PublicKeyAlgorithm algorithm in parameters.GetHostKeyAlgorithmList())
		{
			try
			{
				if (host.GetHostKey(algorithm) != null)
					offered.Add(algorithm);
			}
			catch (Exception e)
			{
				log.Warn("No " + algorithm + " host key: " + e.Message);
			}
		}
		return offered.ToArray();
	}

	/// <summary>
	/// Handles one message of the exchange.
	/// </summary>
	internal void ProcessPacket(SshPacket packet)
	{
		SSH2DataReader reader = new SSH2DataReader(packet.GetData());
		PacketType type = reader.ReadPacketType();
		if (type == PacketType.SSH_MSG_KEXINIT)
		{
			peerKexInit = packet.GetData();
			if (ownKexInit == null)
				SendKexInit();
			Negotiate(reader);
			if (!host.IsServer)
				SendClientFirst();
		}
		else if (type == PacketType.SSH_MSG_NEWKEYS)
		{
			log.Debug("Received SSH_MSG_NEWKEYS");
			receivedNewKeys = true;
			if (sentNewKeys)
				InstallKeys();
		}
		else if (host.IsServer)
			ProcessServerMessage((byte)type, reader);
		else
			ProcessClientMessage((byte)type, reader);
	}

	private void Negotiate(SSH2DataReader reader)
	{
		reader.Read(16);
		string[] kex = NameList(reader), hostKeys = NameList(reader);
		string[] ciphersCS = NameList(reader), ciphersSC = NameList(reader);
		string[] macsCS = NameList(reader), macsSC = NameList(reader);
		string[] compressionCS = NameList(reader), compressionSC = NameList(reader);
		string[] own = NameLists(ownKexInit);
		method = AlgorithmNames.ParseKeyExchangeMethod(Choose(kex, own[0], "key exchange method"));
		hostKeyAlgorithm = AlgorithmNames.ParsePublicKeyAlgorithm(Choose(hostKeys, own[1], "host key algorithm"));
		cipherClientToServer = AlgorithmNames.ParseCipher(Choose(ciphersCS, own[2], "cipher"));
		cipherServerToClient = AlgorithmNames.ParseCipher(Choose(ciphersSC, own[3], "cipher"));
		macClientToServer = AlgorithmNames.ParseMAC(Choose(macsCS, own[4], "MAC"));
		macServerToClient = AlgorithmNames.ParseMAC(Choose(macsSC, own[5], "MAC"));
		compressionClientToServer = AlgorithmNames.ParseCompression(Choose(compressionCS, own[6], "compression"));
		compressionServerToClient = AlgorithmNames.ParseCompression(Choose(compressionSC, own[7], "compression"));
		log.Debug("Negotiated kex={0},hostkey={1},cipher={2}/{3},mac={4}/{5},compression={6}/{7}", method, hostKeyAlgorithm,
			cipherClientToServer, cipherServerToClient, macClientToServer, macServerToClient, compressionClientToServer, compressionServerToClient);
	}

	private static string[] NameList(SSH2DataReader reader)
	{
		string list = Encoding.ASCII.GetString(reader.ReadString());
		return list.Length == 0 ? new string[0] : list.Split(',');
	}

	private static string[] NameLists(byte[] kexInit)
	{
		SSH2DataReader reader = new SSH2DataReader(kexInit);
		reader.ReadByte();
		reader.Read(16);
		string[] lists = new string[8];
		for (int i = 0; i < 8; i++)
			lists[i] = Encoding.ASCII.GetString(reader.ReadString());
		return lists;
	}

	/// <summary>
	/// The first of the client's names that the server also has.
	/// </summary>
	private string Choose(string[] peer, string ownList, string kind)
	{
		string[] own = ownList.Length == 0 ? new string[0] : ownList.Split(',');
		string[] client = host.IsServer ? peer : own;
		string[] server = host.IsServer ? own : peer;
		foreach (string name in client)
		{
			if (Array.IndexOf(server, name) >= 0)
				return name;
		}
		throw new SSHException("No matching " + kind + " (client: " + string.Join(",", client) + "; server: " + string.Join(",", server) + ")");
	}

	private static BigInteger RandomBelow(BigInteger limit, int bytes)
	{
		byte[] data = new byte[bytes];
		lock (random)
			random.GetBytes(data);
		return new BigInteger(data) % (limit - 2) + 2;
	}

	private static void CheckRange(BigInteger value, BigInteger p)
	{
		if (value <= 1 || value >= p - 1)
			throw new SSHException("Diffie-Hellman value out of range");
	}

	private void UseFixedGroup()
	{
		prime = method == KeyExchangeMethod.DiffieHellmanGroup1Sha1 ? DiffieHellmanGroups.Group1 : DiffieHellmanGroups.Group14;
		generator = 2;
	}

	// ---- server side ----

	private void ProcessServerMessage(byte type, SSH2DataReader reader)
	{
		if (method == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1)
		{
			if (type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_REQUEST || type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_REQUEST_OLD)
			{
				if (type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_REQUEST)
				{
					gexMin = reader.ReadInt32();
					gexPreferred = reader.ReadInt32();
					gexMax = reader.ReadInt32();
				}
				else
					gexPreferred = reader.ReadInt32();
				ModulusGroups.ModulusEntry group = DiffieHellmanModuli.ModuliCatalog.PickModulus(
					gexMin < 0 ? 1024 : gexMin, gexMax < 0 ? 8192 : gexMax, gexPreferred);
				prime = group.Modulus();
				generator = group.Generator();
				SshPacketBuilder builder = new SshPacketBuilder();
				builder.WritePacketType(PacketType.SSH_MSG_KEX_DH_GEX_GROUP);
				builder.WriteMPInt(prime);
				builder.WriteMPInt(generator);
				host.Send(builder.ToByteArray());
				log.Debug("Sent SSH_MSG_KEX_DH_GEX_GROUP ({0} bits)", group.Size);
				return;
			}
			if (type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_INIT)
			{
				Reply(reader.ReadMPInt(), PacketType.SSH_MSG_KEX_DH_GEX_REPLY);
				return;
			}
		}
		else if (type == (byte)PacketType.SSH_MSG_KEXDH_INIT)
		{
			UseFixedGroup();
			Reply(reader.ReadMPInt(), PacketType.SSH_MSG_KEXDH_REPLY);
			return;
		}
		throw new SSHException("Unexpected key exchange message " + type);
	}

	/// <summary>
	/// Computes the shared secret from the client's e, signs the exchange hash and sends the
	/// reply and NEWKEYS.
	/// </summary>
	private void Reply(BigInteger e, PacketType replyType)
	{
		CheckRange(e, prime);
		clientValue = e;
		secret = RandomBelow(prime, 64);
		BigInteger f = generator.modPow(secret, prime);
		sharedSecret = e.modPow(secret, prime);
		KeyPair hostKey = host.GetHostKey(hostKeyAlgorithm);
		byte[] hostKeyBlob = hostKey.GetPublicKeyBlob();
		exchangeHash = ComputeExchangeHash(hostKeyBlob, e, f);
		if (sessionId == null)
			sessionId = exchangeHash;
		SshPacketBuilder builder = new SshPacketBuilder();
		builder.WritePacketType(replyType);
		builder.WriteBlob(hostKeyBlob);
		builder.WriteMPInt(f);
		builder.WriteBlob(hostKey.SignBlob(exchangeHash));
		host.Send(builder.ToByteArray());
		log.Debug("Sent " + replyType);
		SendNewKeys();
	}

	// ---- client side ----

	private void SendClientFirst()
	{
		SshPacketBuilder builder = new SshPacketBuilder();
		if (method == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1)
		{
			gexMin = 1024;
			gexPreferred = 2048;
			gexMax = 8192;
			builder.WritePacketType(PacketType.SSH_MSG_KEX_DH_GEX_REQUEST);
			builder.WriteInt32(gexMin);
			builder.WriteInt32(gexPreferred);
			builder.WriteInt32(gexMax);
		}
		else
		{
			UseFixedGroup();
			builder.WritePacketType(PacketType.SSH_MSG_KEXDH_INIT);
			builder.WriteMPInt(ClientValue());
		}
		host.Send(builder.ToByteArray());
	}

	private BigInteger ClientValue()
	{
		secret = RandomBelow(prime, 64);
		clientValue = generator.modPow(secret, prime);
		return clientValue;
	}

	private void ProcessClientMessage(byte type, SSH2DataReader reader)
	{
		if (method == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1 && type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_GROUP)
		{
			prime = reader.ReadMPInt();
			generator = reader.ReadMPInt();
			int bits = prime.bitCount();
			if (bits < gexMin || bits > gexMax)
				throw new SSHException("Server's group of " + bits + " bits is outside " + gexMin + "-" + gexMax);
			SshPacketBuilder builder = new SshPacketBuilder();
			builder.WritePacketType(PacketType.SSH_MSG_KEX_DH_GEX_INIT);
			builder.WriteMPInt(ClientValue());
			host.Send(builder.ToByteArray());
			return;
		}
		if ((method == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1 && type == (byte)PacketType.SSH_MSG_KEX_DH_GEX_REPLY)
			|| (method != KeyExchangeMethod.DiffieHellmanGroupExchangeSha1 && type == (byte)PacketType.SSH_MSG_KEXDH_REPLY))
		{
			byte[] hostKeyBlob = reader.ReadString();
			BigInteger f = reader.ReadMPInt();
			byte[] signature = reader.ReadString();
			CheckRange(f, prime);
			sharedSecret = f.modPow(secret, prime);
			exchangeHash = ComputeExchangeHash(hostKeyBlob, clientValue, f);
			PublicKey hostKey = new PublicKeyFactory().ParseSshPublicKey(hostKeyBlob, null);
			if (hostKey == null || hostKey.Algorithm != hostKeyAlgorithm)
				throw new SSHException("Host key of unexpected algorithm");
			VerifyHostSignature(hostKey, signature);
			if (hostKeyFilter != null && !hostKeyFilter(new ConnectionInfos.ConnectionInfo2(hostKey, host.Versions.ServerVersion)))
				throw new SSHException("Host key was not accepted");
			if (sessionId == null)
				sessionId = exchangeHash;
			SendNewKeys();
			return;
		}
		throw new SSHException("Unexpected key exchange message " + type);
	}

	private void VerifyHostSignature(PublicKey hostKey, byte[] signatureBlob)
	{
		SSH2DataReader reader = new SSH2DataReader(signatureBlob);
		reader.ReadString();
		byte[] signature = reader.ReadString();
		byte[] hash;
		using (SHA1 sha = SHA1.Create())
			hash = sha.ComputeHash(exchangeHash);
		if (hostKey is RsaKeys.RsaKey)
			((RsaKeys.RsaKey)hostKey).Verify(signature, hash);
		else
			((PublicKeys.DsaKey)hostKey).Verify(signature, hash);
	}

	// ---- both sides ----

	private byte[] ComputeExchangeHash(byte[] hostKeyBlob, BigInteger e, BigInteger f)
	{
		SshDataWriter writer = new SshDataWriter();
		writer.WriteString(Encoding.ASCII.GetBytes(host.Versions.ClientVersion));
		writer.WriteString(Encoding.ASCII.GetBytes(host.Versions.ServerVersion));
		writer.WriteString(host.IsServer ? peerKexInit : ownKexInit);
		writer.WriteString(host.IsServer ? ownKexInit : peerKexInit);
		writer.WriteString(hostKeyBlob);
		if (method == KeyExchangeMethod.DiffieHellmanGroupExchangeSha1)
		{
			if (gexMin >= 0)
				writer.WriteInt32(gexMin);
			writer.WriteInt32(gexPreferred);
			if (gexMax >= 0)
				writer.WriteInt32(gexMax);
			writer.WriteMPInt(prime);
			writer.WriteMPInt(generator);
		}
		writer.WriteMPInt(e);
		writer.WriteMPInt(f);
		writer.WriteMPInt(sharedSecret);
		using (SHA1 sha = SHA1.Create())
			return sha.ComputeHash(writer.ToByteArray());
	}

	private void SendNewKeys()
	{
		SshPacketBuilder builder = new SshPacketBuilder();
		builder.WritePacketType(PacketType.SSH_MSG_NEWKEYS);
		host.Send(builder.ToByteArray());
		sentNewKeys = true;
		log.Debug("Sent SSH_MSG_NEWKEYS");
		if (receivedNewKeys)
			InstallKeys();
	}

	/// <summary>
	/// Derives a key (RFC 4253 section 7.2): HASH(K || H || letter || session_id), extended by
	/// HASH(K || H || key so far) until it is long enough.
	/// </summary>
	internal byte[] DeriveKey(char letter, int length)
	{
		SshDataWriter secretWriter = new SshDataWriter();
		secretWriter.WriteMPInt(sharedSecret);
		byte[] k = secretWriter.ToByteArray();
		List<byte> key = new List<byte>();
		using (SHA1 sha = SHA1.Create())
		{
			SshDataWriter first = new SshDataWriter();
			first.Write(k);
			first.Write(exchangeHash);
			first.WriteByte((byte)letter);
			first.Write(sessionId);
			key.AddRange(sha.ComputeHash(first.ToByteArray()));
			while (key.Count < length)
			{
				SshDataWriter next = new SshDataWriter();
				next.Write(k);
				next.Write(exchangeHash);
				next.Write(key.ToArray());
				key.AddRange(sha.ComputeHash(next.ToByteArray()));
			}
		}
		return key.GetRange(0, length).ToArray();
	}

	private void InstallKeys()
	{
		BlockTransformBase cipherCS = CreateCipher(cipherClientToServer, 'A', 'C');
		BlockTransformBase cipherSC = CreateCipher(cipherServerToClient, 'B', 'D');
		Crypto.HashAlgorithmBase macCS = CreateMac(macClientToServer, 'E');
		Crypto.HashAlgorithmBase macSC = CreateMac(macServerToClient, 'F');
		bool server = host.IsServer;
		host.SetKeys(sessionId,
			server ? cipherSC : cipherCS, server ? cipherCS : cipherSC,
			server ? macSC : macCS, server ? macCS : macSC,
			CreateCompressor(server ? compressionServerToClient : compressionClientToServer, CompressionType.DEFLATER),
			CreateCompressor(server ? compressionClientToServer : compressionServerToClient, CompressionType.INFLATER));
		status = KeyExchangeResult.Status.FINISHED;
		ownKexInit = null;
		peerKexInit = null;
		sentNewKeys = receivedNewKeys = false;
		gexMin = gexMax = -1;
		log.Debug("Key exchange finished");
	}

	private BlockTransformBase CreateCipher(CipherAlgorithm algorithm, char ivLetter, char keyLetter)
	{
		switch (algorithm)
		{
			case CipherAlgorithm.TripleDES:
				return new Cryptography.TripleBlockCipher(DeriveKey(keyLetter, 24), DeriveKey(ivLetter, 8));
			case CipherAlgorithm.AES128:
				return new SymmetricCiphers.SymmetricCipher(DeriveKey(keyLetter, 16), DeriveKey(ivLetter, 16));
			case CipherAlgorithm.AES192:
				return new SymmetricCiphers.SymmetricCipher(DeriveKey(keyLetter, 24), DeriveKey(ivLetter, 16));
			case CipherAlgorithm.AES256:
				return new SymmetricCiphers.SymmetricCipher(DeriveKey(keyLetter, 32), DeriveKey(ivLetter, 16));
			default:
				throw new SSHException("Unsupported cipher " + algorithm);
		}
	}

	private Crypto.HashAlgorithmBase CreateMac(MACAlgorithm algorithm, char letter)
	{
		if (algorithm == MACAlgorithm.HMACMD5)
			return new HmacAuthentication.HmacMd5Hasher(DeriveKey(letter, 16));
		return new HmacAuthentication.HmacSha1Hasher(DeriveKey(letter, 20));
	}

	private static Ssh.Compression.ICompressor CreateCompressor(CompressionAlgorithm algorithm, CompressionType type)
	{
		if (algorithm != CompressionAlgorithm.Zlib)
			return null;
		Ssh.Compression.ICompressor compressor = new ZlibCompression.ZlibCompressor();
		compressor.Init(type, 6);
		return compressor;
	}
}
