/*
 * Friend-list command that reads a count-prefixed list of friend IDs for the multiplayer handler,
 * and sends a single friend ID with an accept flag.
 */
using System.Collections.Generic;
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region FriendList

    /// <summary>
    /// A list of friend IDs.
    /// </summary>
    class FriendList : BaseIO
    {
        private bool accept;
        /// <summary>
        /// Starts empty, so Process passes an empty array rather than null if nothing was read.
        /// </summary>
        private int[] friendIds = new int[0];

        public FriendList()
            : base(CommandType.FriendList)
        {
        }

        public FriendList(int friendId, bool accept)
            : base(CommandType.FriendList)
        {
            friendIds = new int[] { friendId };
            this.accept = accept;
        }

        protected override void Read(BinaryReader binaryReader)
        {
            // A negative count throws InvalidDataException before anything is read; a count of 3
            // reads three more ints.
            int numFriends = MessageFilter.ReadInt(binaryReader);
            if (numFriends < 0)
            {
                throw new InvalidDataException("Invalid friend count: " + numFriends);
            }
            List<int> ids = new List<int>();
            for (int i = 0; i < numFriends; i++)
            {
                ids.Add(MessageFilter.ReadInt(binaryReader));
            }
            friendIds = ids.ToArray();
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            // Writes only when friendIds holds exactly one ID, as the two-argument constructor
            // sets; otherwise nothing follows the type byte. accept goes out as one byte, 1 or 0.
            if (friendIds.Length == 1)
            {
                MessageFilter.WriteInt(binaryWriter, friendIds[0]);
                binaryWriter.Write((byte)(accept ? 1 : 0));
            }
        }

        public override void Process()
        {
            if (NetworkTools.Multiplayer != null)
            {
                NetworkTools.Multiplayer.OnFriendListReceived(friendIds);
            }
        }
    }

    #endregion
}
