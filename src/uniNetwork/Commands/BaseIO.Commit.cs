/*
 * Writes the command type byte through the base class, then has Write append the payload through
 * one static BinaryWriter bound to the shared stream.
 */
using System.IO;

namespace uniNetwork.Commands
{
    public abstract partial class BaseIO : Base
    {
        private static BinaryWriter _binaryWriter;

        protected override void WriteMemoryStream(MemoryStream memoryStream)
        {
            base.WriteMemoryStream(memoryStream);

            if (_binaryWriter == null)
            {
                _binaryWriter = new BinaryWriter(memoryStream);
            }

            Write(_binaryWriter);
        }
    }
}
