/*
 * Carries one int, read as a ServerResponseValue and written back the same way; Process hands the
 * value it read to NetworkTools.Multiplayer when one is set.
 */
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region ServerResponse
    /// <summary>
    /// The server's answer to a request it did not carry out: one int, a ServerResponseValue.
    /// </summary>
    class ServerResponse : BaseIO
    {
        private ServerResponseValue value;

        public ServerResponse()
            : base(CommandType.ServerResponse)
        {
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            // Goes after the command type byte that Base writes first.
            MessageFilter.WriteInt(binaryWriter, (int)value);
        }

        protected override void Read(BinaryReader binaryReader)
        {
            value = (ServerResponseValue)MessageFilter.ReadInt(binaryReader);
        }

        public override void Process()
        {
            // With no multiplayer handler, the value is dropped without error.
            if (NetworkTools.Multiplayer != null)
            {
                NetworkTools.Multiplayer.OnServerResponse(value);
            }
        }
    }
    #endregion
}
