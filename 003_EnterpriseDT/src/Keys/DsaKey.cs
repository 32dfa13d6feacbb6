namespace Keys{using System;using System.Security.Cryptography;using System.Runtime.InteropServices;using System.Collections.Specialized;using RYc5Ec6taEYCSty8Y00;using EnterpriseDT.Util;
/// <summary>
/// Holds the parameters of a DSA key.
/// </summary>
class DsaKey{
/// <summary>
/// The DSA domain parameters are p, q and g. x is the private value and y is the public value.
/// </summary>
private BigInteger prime;
private BigInteger subPrime;
private BigInteger generator;
private BigInteger privateValue;
private BigInteger publicValue;
/// <summary>Initializes a new instance of the DsaKey class.</summary>
		public DsaKey(BigInteger p,
BigInteger q,
BigInteger g,
BigInteger x,
BigInteger y)
		{prime=p;
// The constructor takes x before y, but Read finds y before x in the DER data. Read swaps them
// back when it calls this.
subPrime=q;generator=g;privateValue=x;
// All values are kept as given; no checks are made on them here.
publicValue=y;
}
/// <summary>Get "p" parameter which is a prime.</summary>
	[System.Runtime.CompilerServices.SpecialName]
	public BigInteger Prime(){return prime;}
/// <summary>Get "g" parameter which is a generator.</summary>
	[System.Runtime.CompilerServices.SpecialName]
	public BigInteger Generator(){return generator;}
/// <summary>Get "y" parameter which is public value.</summary>
	[System.Runtime.CompilerServices.SpecialName]
	public BigInteger PublicValue(){return publicValue;}
/// <summary>Get "q" parameter which is a sub prime.</summary>
	[System.Runtime.CompilerServices.SpecialName]
	public BigInteger SubPrime(){return subPrime;}
/// <summary>Get "x" parameter which is private value.</summary>
	[System.Runtime.CompilerServices.SpecialName]
	public BigInteger PrivateValue(){return privateValue;}
/// <summary>
/// Reads a key from DER encoded data.
/// </summary>
public static DsaKey Read(DerReader reader){reader.GD7bDns0U(48);reader.OvAM8AQkP();reader.GD7bDns0U(2);reader.JtsPgHst7();reader.GD7bDns0U(2);byte[]p=reader.JtsPgHst7();reader.GD7bDns0U(2);byte[]q=reader.JtsPgHst7();reader.GD7bDns0U(2);byte[]g=reader.JtsPgHst7();reader.GD7bDns0U(2);byte[]y=reader.JtsPgHst7();reader.GD7bDns0U(2);byte[]x=reader.JtsPgHst7();return new DsaKey(new BigInteger(p),new BigInteger(q),new BigInteger(g),new BigInteger(x),new BigInteger(y));}}
}
