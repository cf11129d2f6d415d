/*
 * Match command whose ID sign selects the request: zero asks for a new match of a given type, a
 * negative ID cancels one, and a positive ID refers to an existing match. A response with a
 * positive ID carries the turn flag, opponent, round, per-slot times for both players and hours
 * left, which Process forwards to the multiplayer handler.
 */
using System.IO;
using DarkstarSharp;

namespace uniNetwork.Commands
{
    #region MatchInfo

    /// <summary>
    /// A request (IO) or response (O) concerning a match.
    /// </summary>
    class MatchInfo : BaseIO
    {
        private int id; // 0 means new match request and a server generated ID in response, less than 0 means an existing match cancellation; an existing match ID otherwise (on status updates)
        private MatchType type;
        private byte isLocalPlayerTurn;
        private int opponentId;
        private int hoursLeft;
        private byte round;
        private int[] times;
        private int[] otherTimes;

        public MatchInfo()
            : base(CommandType.MatchInfo)
        {
        }

        public MatchInfo(MatchType type)
            : base(CommandType.MatchInfo)
        {
            this.type = type;
        }

        public MatchInfo(MatchType type, int opponentId)
            : base(CommandType.MatchInfo)
        {
            this.type = type;
            this.opponentId = opponentId;
        }

        public MatchInfo(int id)
            : base(CommandType.MatchInfo)
        {
            this.id = id;
        }

        public MatchInfo(int id, bool cancel)
            : base(CommandType.MatchInfo)
        {
            // The sign carries the cancel, so MatchInfo(7, true) stores -7 and writes only that
            // int.
            this.id = -id;
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            MessageFilter.WriteInt(binaryWriter, id);
            // Only a new-match request adds the type after the ID, and only a Friend match adds
            // the opponent ID after that.
            if (id == 0)
            {
                MessageFilter.WriteInt(binaryWriter, (int)type);
                if (type == MatchType.Friend)
                {
                    MessageFilter.WriteInt(binaryWriter, opponentId);
                }
            }
        }

        protected override void Read(BinaryReader binaryReader)
        {
            id = MessageFilter.ReadInt(binaryReader);
            // A zero or negative ID carries nothing more, so the other fields keep their values,
            // and times stays null on a fresh instance.
            if (id > 0)
            {
                isLocalPlayerTurn = binaryReader.ReadByte();
                opponentId = MessageFilter.ReadInt(binaryReader);
                round = binaryReader.ReadByte();
                // A single size byte caps both arrays at 255. With a size of 3, six ints follow,
                // alternating own time and other time for each slot.
                byte puzzleSize = binaryReader.ReadByte();
                times = new int[puzzleSize];
                otherTimes = new int[puzzleSize];
                for (int i = 0; i < puzzleSize; i++)
                {
                    times[i] = MessageFilter.ReadInt(binaryReader);
                    otherTimes[i] = MessageFilter.ReadInt(binaryReader);
                }
                hoursLeft = MessageFilter.ReadInt(binaryReader);
            }
        }

        public override void Process()
        {
            if (NetworkTools.Multiplayer != null)
            {
                // type is never read from the wire, so a received command passes the value set by
                // its constructor.
                bool isTurn = isLocalPlayerTurn == 1;
                NetworkTools.Multiplayer.OnMatchInfoReceived(id, type, isTurn, opponentId, round, times, otherTimes, hoursLeft);
            }
        }
    }
    #endregion
}
