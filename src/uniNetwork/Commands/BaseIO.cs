/*
 * Shared wire helpers for commands. Strings are sent as an int byte count followed by the UTF-8
 * bytes, and uint arrays as an int count followed by one int per element.
 */
using UnityEngine;
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    public partial class BaseIO : Base
    {
        public BaseIO(CommandType cmdType)
            : base(cmdType)
        {
        }

        protected string ReadString(BinaryReader binaryReader)
        {
            int length = MessageFilter.ReadInt(binaryReader);
            // A negative count marks a null string, matching the -1 that WriteString writes.
            if (length < 0)
            {
                return null;
            }

            long remaining = binaryReader.BaseStream.Length - binaryReader.BaseStream.Position;
            // A count larger than the bytes left is cut down: a length of 10 with 4 bytes
            // remaining decodes those 4 bytes.
            if (length > remaining)
            {
                length = (int)remaining;
            }

            byte[] data = binaryReader.ReadBytes(length);
            return System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
        }

        protected void WriteString(BinaryWriter binaryWriter, string value)
        {
            if (value == null)
            {
                MessageFilter.WriteInt(binaryWriter, -1);
                return;
            }

            byte[] data = System.Text.Encoding.UTF8.GetBytes(value);
            MessageFilter.WriteInt(binaryWriter, data.Length);
            binaryWriter.Write(data);
        }

        protected uint[] ReadUInts(BinaryReader binaryReader)
        {
            int length = MessageFilter.ReadInt(binaryReader);

            long remaining = binaryReader.BaseStream.Length - binaryReader.BaseStream.Position;
            // A count below zero or above the remaining byte count throws instead of allocating.
            if (length < 0 || length > remaining)
            {
                throw new InvalidDataException("Invalid array length " + length);
            }

            uint[] data = new uint[length];

            for (int i = 0; i < length; i++)
            {
                // The casts keep each value's 32-bit pattern in the default unchecked context.
                data[i] = (uint)MessageFilter.ReadInt(binaryReader);
            }

            return data;
        }

        protected void WriteUInts(BinaryWriter binaryWriter, uint[] data)
        {
            if (data != null)
            {
                MessageFilter.WriteInt(binaryWriter, data.Length);

                for (int i = 0; i < data.Length; i++)
                {
                    MessageFilter.WriteInt(binaryWriter, (int)data[i]);
                }
            }
            else
            {
                // A null array is written as count 0, so it reads back as an empty array, not
                // null.
                MessageFilter.WriteInt(binaryWriter, 0);
            }
        }

    }
}
