using UnityEngine;
using uniNetwork.NetworkPackets;

/// <summary>
/// Asks for the player's matches; PacketDispatcher makes the rows from the reply.
/// </summary>
public class MatchList : Singleton<MatchList>
{
    public void Send()
    {
        HttpRequest.Instance.Send(PacketPath.MatchList, "GET", null, JsonUtility.ToJson(new MatchListReq()));
    }
}
