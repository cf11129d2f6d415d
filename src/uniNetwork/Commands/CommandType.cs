/*
 * Kinds of network command, numbered from Unknown as zero up to ServerResponse.
 */
namespace uniNetwork.Commands
{
    public enum CommandType
    {
        Unknown = 0,
        AccountData = 1,
        PlayerInfo = 2,
        MatchInfo = 3,
        RoundUpdate = 4,
        FriendList = 5,
        FriendInfo = 6,
        Highscore = 7,
        ServerResponse= 8
    }
}
