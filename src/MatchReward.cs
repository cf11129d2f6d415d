using UnityEngine;
using uniNetwork.NetworkPackets;

/// <summary>
/// Claims the reward of a finished match; PacketDispatcher plays it on the row that asked.
/// </summary>
public class MatchReward : Singleton<MatchReward>
{
    public void Send(int matchId)
    {
        MatchRewardReq req = new MatchRewardReq();
        req.matchID = matchId;
        HttpRequest.Instance.Send(PacketPath.MatchReward, "GET", null, JsonUtility.ToJson(req));
    }
}
