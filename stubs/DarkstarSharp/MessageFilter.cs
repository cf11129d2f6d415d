// Stand-in for the Darkstar socket client library's MessageFilter (DarkstarSharp), for running the game's scripts without Unity.
// Ints and shorts are big-endian; a string is a 2-byte big-endian byte count, then its UTF-8 bytes.
using System.IO;
using System.Text;

namespace DarkstarSharp
{
    public static class MessageFilter
    {
        public static int ReadInt(BinaryReader reader)
        {
            return (reader.ReadByte() << 24) | (reader.ReadByte() << 16) | (reader.ReadByte() << 8) | reader.ReadByte();
        }

        public static void WriteInt(BinaryWriter writer, int value)
        {
            writer.Write((byte)(value >> 24));
            writer.Write((byte)(value >> 16));
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }

        public static void WriteShort(BinaryWriter writer, short value)
        {
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }

        public static string ReadSgsString(BinaryReader reader)
        {
            int length = (reader.ReadByte() << 8) | reader.ReadByte();
            byte[] data = reader.ReadBytes(length);
            if (data.Length < length)
                throw new EndOfStreamException("String of " + length + " bytes cut short");
            return Encoding.UTF8.GetString(data);
        }

        public static void WriteSgsString(BinaryWriter writer, string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value);
            WriteShort(writer, (short)data.Length);
            writer.Write(data);
        }
    }
}
