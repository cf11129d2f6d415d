/*
 * Highscore command that sends a user ID with counts of entries after and before it, and reads
 * back a count-prefixed list of user IDs for the multiplayer handler.
 */
using System.Collections.Generic;
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region Highscore
    class Highscore : BaseIO
    {
        private int userId;
        private int numEntriesAfter;
        private int numEntriesBefore;

        private int[] userIds = new int[0];

        public Highscore()
            : base(CommandType.Highscore)
        {
        }

        public Highscore(int uId, int numEntries)
            : base(CommandType.Highscore)
        {
            userId = uId;
            numEntriesAfter = numEntries;
            // Fixes the before-count at -1, so Highscore(42, 10) writes 42, 10 and -1 after the
            // type byte.
            numEntriesBefore = -1;
        }

        public Highscore(int uId, int nEntriesAfter, int nEntriesBefore)
            : base(CommandType.Highscore)
        {
            userId = uId;
            numEntriesAfter = nEntriesAfter;
            numEntriesBefore = nEntriesBefore;
        }

        /// <summary>
        /// Always writes three ints, in this order: user ID, entries after, entries before.
        /// </summary>
        protected override void Write(BinaryWriter binaryWriter)
        {
            MessageFilter.WriteInt(binaryWriter, userId);
            MessageFilter.WriteInt(binaryWriter, numEntriesAfter);
            MessageFilter.WriteInt(binaryWriter, numEntriesBefore);
        }

        protected override void Read(BinaryReader binaryReader)
        {
            // A negative count throws InvalidDataException, and a count of zero leaves an empty
            // array.
            int numIds = MessageFilter.ReadInt(binaryReader);
            if (numIds < 0)
            {
                throw new InvalidDataException("Invalid highscore entry count: " + numIds);
            }
            List<int> ids = new List<int>();
            for (int i = 0; i < numIds; i++)
            {
                ids.Add(MessageFilter.ReadInt(binaryReader));
            }
            userIds = ids.ToArray();
        }

        public override void Process()
        {
            if (NetworkTools.Multiplayer != null)
            {
                NetworkTools.Multiplayer.OnHighscoreReceive(userIds);
            }
        }
    }
    #endregion
}
