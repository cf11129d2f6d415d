/*
 * Turns a command into a message byte array: subclasses write their fields through the abstract
 * Write(BinaryWriter), and the public Write collects the bytes.
 */
using UnityEngine;
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    public abstract partial class Base
    {
        CommandType cmdType;
        bool scheduled; // scheduled to send

        public byte[] Write()
        {

            MemoryStream memoryStream = new MemoryStream(16 * 1024);
            BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
            Write(binaryWriter);

            // GetBuffer returns the whole backing buffer, so only the first Length bytes are
            // copied: 40 written bytes give a 40-byte array, not a 16384-byte one.
            byte[] message = memoryStream.GetBuffer();
            byte[] finalMessage = new byte[memoryStream.Length];
            System.Array.Copy(message, finalMessage, memoryStream.Length);

            return finalMessage;
        }

        protected abstract void Write(BinaryWriter binaryWriter);
    }
}
