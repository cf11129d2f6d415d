/*
 * Round-update command. It sends a match ID and a time, and reads back a match ID with a list of
 * tile changes, which Process turns into puzzle tile records for the multiplayer handler.
 */
using System.IO;
using DarkstarSharp;
using static PuzzleListEditor;


namespace uniNetwork.Commands
{
    #region RoundUpdate
    /// <summary>
    /// Player sends the OPPONENT what he has picked/placed and how much time it took.
    /// </summary>
    class RoundUpdate : BaseIO
    {
        private int matchId;
        private int time;
        private byte[] tileId;
        private byte[] xPos;
        private byte[] yPos;
        private byte[] layoutId;

        public RoundUpdate()
            : base(CommandType.RoundUpdate)
        {
        }

        public RoundUpdate(int matchId)
            : base(CommandType.RoundUpdate)
        {
            this.matchId = matchId;
        }

        public RoundUpdate(int matchId, int time)
            : base(CommandType.RoundUpdate)
        {
            this.matchId = matchId;
            this.time = time;
        }

        protected override void Write(BinaryWriter binaryWriter)
        {
            // Only the match ID and the time are sent, even though a response carries tile
            // changes.
            MessageFilter.WriteInt(binaryWriter, matchId);
            MessageFilter.WriteInt(binaryWriter, time);
        }

        protected override void Read(BinaryReader binaryReader)
        {
            matchId = MessageFilter.ReadInt(binaryReader);
            // The count is one byte, so there are at most 255 changes. Each change takes four
            // bytes, in the order tile ID, x, y, layout ID, so two changes read 8 bytes.
            byte numChanges = binaryReader.ReadByte();
            tileId = new byte[numChanges];
            xPos = new byte[numChanges];
            yPos = new byte[numChanges];
            layoutId = new byte[numChanges];
            for (byte i = 0; i < numChanges; i++)
            {
                tileId[i] = binaryReader.ReadByte();
                xPos[i] = binaryReader.ReadByte();
                yPos[i] = binaryReader.ReadByte();
                layoutId[i] = binaryReader.ReadByte();
            }
        }

        public override void Process()
        {
            if (NetworkTools.Multiplayer != null)
            {
                // Uses the arrays Read filled; all four share one length, so they are indexed
                // together.
                XMLPuzzleData.XMLTiles[] updates = new XMLPuzzleData.XMLTiles[tileId.Length];
                for (byte i = 0; i < tileId.Length; i++)
                {
                    updates[i] = new XMLPuzzleData.XMLTiles() { id = tileId[i], xpos = xPos[i], ypos = yPos[i], lId = layoutId[i] };
                }
                NetworkTools.Multiplayer.OnRoundUpdate(matchId, updates);
            }
        }
    }
    #endregion
}
