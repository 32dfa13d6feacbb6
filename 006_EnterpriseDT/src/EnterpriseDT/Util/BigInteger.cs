using System;
using System.Globalization;
using Big = System.Numerics.BigInteger;

namespace EnterpriseDT.Util
{
  /// <summary>
  /// Arbitrary-precision integer used by the key and licence code. Byte arrays are read and
  /// written big-endian as unsigned magnitudes; the arithmetic is handed to
  /// System.Numerics.BigInteger.
  /// </summary>
  public class BigInteger
  {
    private readonly Big value;

    private BigInteger(Big value)
    {
      this.value = value;
    }

    public BigInteger() : this(Big.Zero)
    {
    }

    public BigInteger(long value) : this(new Big(value))
    {
    }

    public BigInteger(byte[] data) : this(data, data.Length)
    {
    }

    /// <summary>
    /// Reads the first <paramref name="length"/> bytes of <paramref name="data"/>.
    /// </summary>
    public BigInteger(byte[] data, int length) : this(FromBigEndian(data, length))
    {
    }

    public BigInteger(string value, int radix) : this(Parse(value, radix))
    {
    }

    private static Big FromBigEndian(byte[] data, int length)
    {
      byte[] little = new byte[length + 1];
      for (int i = 0; i < length; i++)
        little[i] = data[length - 1 - i];
      return new Big(little);
    }

    private static Big Parse(string text, int radix)
    {
      text = text.Trim();
      bool negative = text.StartsWith("-");
      if (negative)
        text = text.Substring(1);
      Big result = Big.Zero;
      foreach (char c in text)
      {
        int digit = Convert.ToInt32(c.ToString(), 16);
        if (digit >= radix)
          throw new FormatException("Invalid digit '" + c + "' for radix " + radix);
        result = result * radix + digit;
      }
      return negative ? -result : result;
    }

    /// <summary>
    /// The magnitude as big-endian bytes without leading zero bytes (one zero byte for zero).
    /// </summary>
    public byte[] getBytes()
    {
      byte[] little = Big.Abs(value).ToByteArray();
      int length = little.Length;
      while (length > 1 && little[length - 1] == 0)
        length--;
      byte[] result = new byte[length];
      for (int i = 0; i < length; i++)
        result[i] = little[length - 1 - i];
      return result;
    }

    public BigInteger modPow(BigInteger exponent, BigInteger modulus)
    {
      Big r = Big.ModPow(value, exponent.value, modulus.value);
      return new BigInteger(r.Sign < 0 ? r + modulus.value : r);
    }

    public BigInteger modInverse(BigInteger modulus)
    {
      Big a = ((value % modulus.value) + modulus.value) % modulus.value, m = modulus.value;
      Big x0 = Big.Zero, x1 = Big.One;
      Big r0 = m, r1 = a;
      while (!r1.IsZero)
      {
        Big q = Big.Divide(r0, r1);
        Big t = r0 - q * r1; r0 = r1; r1 = t;
        t = x0 - q * x1; x0 = x1; x1 = t;
      }
      if (!r0.IsOne)
        throw new ArithmeticException("No inverse!");
      return new BigInteger(x0.Sign < 0 ? x0 + m : x0);
    }

    public int bitCount()
    {
      Big v = Big.Abs(value);
      int bits = 0;
      while (!v.IsZero)
      {
        v >>= 1;
        bits++;
      }
      return bits;
    }

    public long LongValue()
    {
      return (long)(value & ulong.MaxValue);
    }

    public int IntValue()
    {
      return (int)(value & uint.MaxValue);
    }

    /// <summary>
    /// Generates a random probable prime of <paramref name="bits"/> bits, tested by
    /// Miller-Rabin with <paramref name="confidence"/> rounds.
    /// </summary>
    public static BigInteger genPseudoPrime(int bits, int confidence, Random rand)
    {
      while (true)
      {
        byte[] bytes = new byte[(bits + 7) / 8];
        rand.NextBytes(bytes);
        int extra = bytes.Length * 8 - bits;
        bytes[0] &= (byte)(0xFF >> extra);
        bytes[0] |= (byte)(0x80 >> extra);
        bytes[bytes.Length - 1] |= 1;
        Big candidate = FromBigEndian(bytes, bytes.Length);
        if (IsProbablePrime(candidate, confidence, rand))
          return new BigInteger(candidate);
      }
    }

    /// <summary>
    /// Whether the value is probably prime (Miller-Rabin with <paramref name="confidence"/>
    /// rounds).
    /// </summary>
    public bool isProbablePrime(int confidence, Random rand)
    {
      return IsProbablePrime(value, confidence, rand);
    }

    private static bool IsProbablePrime(Big n, int rounds, Random rand)
    {
      if (n < 4)
        return n == 2 || n == 3;
      if (n.IsEven)
        return false;
      Big d = n - 1;
      int s = 0;
      while (d.IsEven)
      {
        d >>= 1;
        s++;
      }
      byte[] buffer = new byte[n.ToByteArray().Length];
      for (int i = 0; i < rounds; i++)
      {
        rand.NextBytes(buffer);
        buffer[buffer.Length - 1] = 0;
        Big a = new Big(buffer) % (n - 3) + 2;
        Big x = Big.ModPow(a, d, n);
        if (x.IsOne || x == n - 1)
          continue;
        bool composite = true;
        for (int r = 1; r < s && composite; r++)
        {
          x = Big.ModPow(x, 2, n);
          composite = x != n - 1;
        }
        if (composite)
          return false;
      }
      return true;
    }

    public string ToString(int radix)
    {
      if (radix == 10)
        return value.ToString(CultureInfo.InvariantCulture);
      if (radix != 16)
        throw new ArgumentException("Radix must be 10 or 16");
      string hex = Big.Abs(value).ToString("X", CultureInfo.InvariantCulture).TrimStart('0');
      return (value.Sign < 0 ? "-" : "") + (hex.Length == 0 ? "0" : hex);
    }

    public override string ToString()
    {
      return ToString(10);
    }

    public override bool Equals(object o)
    {
      BigInteger other = o as BigInteger;
      return !ReferenceEquals(other, null) && other.value == value;
    }

    public override int GetHashCode()
    {
      return value.GetHashCode();
    }

    public static implicit operator BigInteger(long value) { return new BigInteger(value); }
    public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.value + b.value); }
    public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
    public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.value * b.value); }
    public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(Big.Divide(a.value, b.value)); }
    public static BigInteger operator %(BigInteger a, BigInteger b) { return new BigInteger(Big.Remainder(a.value, b.value)); }
    public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.value); }
    public static bool operator ==(BigInteger a, BigInteger b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
    public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }
    public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
    public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
    public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
    public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }
  }
}
