/*
 * Callbacks for multiplayer data: player and friend details, match and friend id lists, per-match
 * state with both sides' times, round tiles, highscore user ids and server response codes.
 */
using System.Collections.Generic;

namespace uniNetwork
{
    internal interface IMultiplayer
    {
        void OnPlayerInfo(int id, string name, int icon, int rank);
        void OnMatchListReceived(IList<int> matchIds);
        void OnMatchInfoReceived(int matchId, MatchType matchType, bool isLocalPlayerTurn, int opponentId, byte round, int[] times, int[] opponentTimes, int hoursLeft);
        void OnRoundUpdate(int matchId, PuzzleListEditor.XMLPuzzleData.XMLTiles[]tile);
        void OnFriendListReceived(IList<int> friendIds);
        void OnFriendInfo(int id, MultiplayerGameStatus.FriendState state, int wins, int losses);
        void OnHighscoreReceive(IList<int> userIds);
        void OnServerResponse(ServerResponseValue value);
    }
}
