/*
 * Friend-info command built on PlayerInfo. It sends a user ID, or a zero ID followed by a name to
 * look a player up by name, and reads back the player fields plus a friend state and win and loss
 * counts. Process reports the player data through the base class and then the friend data.
 */
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region FriendInfo

    /// <summary>
    /// Information about a friend.
    /// </summary>
    class FriendInfo : PlayerInfo
    {
        private MultiplayerGameStatus.FriendState state;
        private int wins;
        private int losses;

        public FriendInfo()
            : base(CommandType.FriendInfo)
        {
            state = MultiplayerGameStatus.FriendState.Invalid;
        }

        public FriendInfo(int friendId)
            : base(CommandType.FriendInfo)
        {
            userId = friendId;
        }

        public FriendInfo(string name)
            : base(CommandType.FriendInfo)
        {
            userId = 0;
            this.name = name;
        }

        protected override void Read(BinaryReader binaryReader)
        {
            base.Read(binaryReader);
            // Wins and losses follow only when the state is not Removed; for a removed friend they
            // keep their previous values, which are 0 on a fresh instance.
            state = (MultiplayerGameStatus.FriendState)MessageFilter.ReadInt(binaryReader);
            if (state != MultiplayerGameStatus.FriendState.Removed)
            {
                wins = MessageFilter.ReadInt(binaryReader);
                losses = MessageFilter.ReadInt(binaryReader);
            }
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            base.Write(binaryWriter);
            // A zero ID, as set by the string constructor, means the name follows so the lookup is
            // by name.
            if (userId == 0)
            {
                this.WriteString(binaryWriter, name);
            }
        }

        public override void Process()
        {
            base.Process();
            if (NetworkTools.Multiplayer != null)
            {
                NetworkTools.Multiplayer.OnFriendInfo(userId, state, wins, losses);
            }
        }
    }

    #endregion
}
