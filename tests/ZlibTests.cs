using System;
using System.IO;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Zlib;
using Xunit;

namespace Tests
{
  public class ZlibTests
  {
    private static byte[] Sample(int length, int seed)
    {
      var data = new byte[length];
      var random = new Random(seed);
      for (int i = 0; i < length; i++)
        data[i] = (byte)(i % 7 == 0 ? random.Next(256) : 'a' + i % 13);
      return data;
    }

    [Fact]
    public void SshPacketsAreCompressedInOneStreamAndEachDecompressesOnArrival()
    {
      Ssh.Compression.ICompressor deflater = new ZlibCompression.ZlibCompressor();
      Ssh.Compression.ICompressor inflater = new ZlibCompression.ZlibCompressor();
      deflater.Init(CompressionType.DEFLATER, 6);
      inflater.Init(CompressionType.INFLATER, 6);
      foreach (int length in new[] { 1, 300, 70000, 5 })
      {
        byte[] packet = Sample(length, length);
        byte[] compressed = deflater.Compress(packet);
        Assert.Equal(packet, inflater.Decompress(compressed));
      }
    }

    [Fact]
    public void ModeZStreamRoundTripsAndCountsBothSides()
    {
      byte[] data = Sample(200000, 1);
      var wire = new MemoryStream();
      using (var output = new ZOutputStream(new NoCloseStream(wire), 8))
      {
        output.Write(data, 0, 100);
        output.Write(data, 100, data.Length - 100);
        output.Close();
        Assert.Equal(data.Length, output.UncompressedCount);
        Assert.Equal(wire.Length, output.CompressedCount);
        Assert.True(output.CompressedCount < data.Length);
      }
      var input = new ZInputStream(new MemoryStream(wire.ToArray()));
      var result = new MemoryStream();
      input.CopyTo(result, 1000);
      Assert.Equal(data, result.ToArray());
      Assert.Equal(wire.Length, input.CompressedCount);
    }

    private class NoCloseStream : MemoryStream
    {
      private readonly MemoryStream target;
      public NoCloseStream(MemoryStream target) { this.target = target; }
      public override void Write(byte[] buffer, int offset, int count) { target.Write(buffer, offset, count); }
    }
  }
}
