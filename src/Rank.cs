using UnityEngine;
using uniNetwork.NetworkPackets;

/// <summary>
/// Asks for one page of the ladder; PacketDispatcher fills MultiplayerHighScoreMenu from the reply.
/// </summary>
public class Rank : Singleton<Rank>
{
    public void Send(int page)
    {
        RankReq req = new RankReq();
        req.page = page;
        HttpRequest.Instance.Send(PacketPath.Rank, "GET", null, JsonUtility.ToJson(req));
    }
}
