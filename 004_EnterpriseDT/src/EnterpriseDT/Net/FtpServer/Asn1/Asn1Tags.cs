namespace EnterpriseDT.Net.FtpServer.Asn1
{
	/// <summary>
	/// The class bits of a tag.
	/// </summary>
	public static class Asn1Class
	{
		public const byte UNIVERSAL = 0x00;
	}

	/// <summary>
	/// The bit that marks a tag as constructed.
	/// </summary>
	public static class Asn1Structured
	{
		public const byte CONSTRUCTED = 0x20;
	}

	/// <summary>
	/// The universal tag numbers.
	/// </summary>
	public static class Asn1UniversalType
	{
		public const byte INTEGER = 0x02;
		public const byte BIT_STRING = 0x03;
		public const byte NULL = 0x05;
		public const byte OID = 0x06;
		public const byte UTF8STRING = 0x0C;
		public const byte SEQUENCE = 0x10;
		public const byte SET = 0x11;
		public const byte PRINTABLESTRING = 0x13;
	}
}
