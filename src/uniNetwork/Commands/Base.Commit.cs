/*
 * Base type for binary network commands. Commit serialises a command into bytes that start with
 * its command type and hands them to a send delegate, while Parse fills in an incoming command and
 * logs it. Subclasses add payload by overriding WriteMemoryStream and Read, and Process acts on
 * the parsed data. All commands share one static memory stream, which is reset before each Commit.
 */
using System;
using System.IO;
using DarkstarSharp;
using UnityEngine;

namespace uniNetwork.Commands
{
    public abstract partial class Base
    {
        /// <summary>
        /// Shared by every command and reused; it starts with a 16 KB capacity and grows as needed.
        /// </summary>
        private static MemoryStream _memoryStream;

        private readonly CommandType commandType;
        public delegate void SendMessage(byte[] data, bool immediate);

        /// <summary>
        /// Private so that every subclass has to pass a command type.
        /// </summary>
        private Base() { }

        protected Base(CommandType commandType)
        {
            this.commandType = commandType;
        }

        protected abstract void Read(BinaryReader binaryReader);

        public abstract void Process();

        public void Parse(BinaryReader binaryReader)
        {
            Read(binaryReader);
            Debug.Log("Recv " + ToString());
        }

        public override string ToString()
        {
            return string.Format("{0} :", commandType.ToString());
        }

        public void Commit(SendMessage sendMessage, bool immediate)
        {
            byte[] data = null;
            try
            {
                if (_memoryStream == null)
                {
                    _memoryStream = new MemoryStream(1024 * 16);
                }
                else
                {
                    // Resetting both position and length drops the previous command's bytes;
                    // without SetLength(0), a shorter command would carry the tail of a longer one
                    // into ToArray.
                    _memoryStream.Seek(0, SeekOrigin.Begin);
                    _memoryStream.SetLength(0);
                }

                WriteMemoryStream(_memoryStream);
                data = _memoryStream.ToArray();

                if (data != null && data.Length > 0)
                {
                    sendMessage.Invoke(data, immediate);
                    Debug.Log("Send " + ToString());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller gets no sign that nothing
                // was sent.
                Debug.LogError(ex);
            }
        }

        protected virtual void WriteMemoryStream(MemoryStream memoryStream)
        {
            memoryStream.WriteByte((byte)commandType);
        }

        protected void WriteString(BinaryWriter binaryWriter, string str)
        {
            if (str != null)
            {
                MessageFilter.WriteSgsString(binaryWriter, str);

            }
            else
            {
                // A null string is written as a single short zero in place of a string.
                MessageFilter.WriteShort(binaryWriter, 0);
            }
        }

        protected string ReadString(BinaryReader binaryReader)
        {
            return MessageFilter.ReadSgsString(binaryReader);
        }
    }
}
