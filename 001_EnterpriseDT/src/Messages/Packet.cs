using System.Web;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Database;
using EnterpriseDT.Util.Debug;

namespace Messages;

/// <summary>
/// A packet made up of a type and its data.
/// </summary>
internal class Packet
{
    /// <summary>
    /// The PacketType
    /// </summary>
    public PacketType Type;

    /// <summary>
    /// The byte array
    /// </summary>
    public byte[] Data;

    /// <summary>
    /// Creates a packet of the given type holding the given bytes.
    /// </summary>
    /// <param name="type">The packet type.</param>
    /// <param name="bytes">The packet data.</param>
    public Packet(PacketType type, byte[] bytes)
    {
        Type = type;
        Data = bytes;
    }

    /// <summary>
    /// Returns a byte array representing the packet.
    /// </summary>
    /// <returns>
    /// The bytes.
    /// </returns>
    public byte[] ToBytes()
    {
        int num = Data.Length;
        // Four header bytes come before the data: one for the type, three for the length.
        byte[] array = new byte[num + 4];
        array[0] = (byte)Type;
        // The length is written big-endian in three bytes, so only lengths below 16,777,216 fit.
        // For example 70,000 gives 1, 17, 112.
        array[1] = (byte)(num / 65536);
        array[2] = (byte)(num % 65536 / 256);
        array[3] = (byte)(num % 256);
        System.Buffer.BlockCopy(Data, 0, array, 4, num);
        return array;
    }
}
