/*
 * Player-info command that sends a user ID and reads back the ID with name, icon and rank, passing
 * them to the multiplayer handler.
 */
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region PlayerInfo
    class PlayerInfo : BaseIO
    {
        protected int userId;
        protected string name;
        private int icon;
        private int rank;

        public PlayerInfo()
            : base(CommandType.PlayerInfo)
        {
        }

        /// <summary>
        /// Lets subclasses such as FriendInfo reuse this wire layout under their own command type.
        /// </summary>
        protected PlayerInfo(CommandType cmdType)
            : base(cmdType)
        {
        }

        public PlayerInfo(int id)
            : base(CommandType.PlayerInfo)
        {
            userId = id;
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            MessageFilter.WriteInt(binaryWriter, userId);
        }

        protected override void Read(BinaryReader binaryReader)
        {
            userId = MessageFilter.ReadInt(binaryReader);
            // A zero ID in a response carries no further fields, so name, icon and rank keep their
            // earlier values.
            if (userId != 0)
            {
                name = this.ReadString(binaryReader);
                icon = MessageFilter.ReadInt(binaryReader);
                rank = MessageFilter.ReadInt(binaryReader);
            }
        }

        public override void Process()
        {
            if (NetworkTools.Multiplayer != null)
            {
                NetworkTools.Multiplayer.OnPlayerInfo(userId, name, icon, rank);
            }
        }
    }
    #endregion
}
