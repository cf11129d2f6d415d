using UnityEngine;

namespace uniNetwork.NetworkPackets.RequestPackets
{
    /// <summary>
    /// Ends the current match (MatchController). The server keeps the time; force gives up, which
    /// counts as a defeat.
    /// </summary>
    public class MatchComplete : Singleton<MatchComplete>
    {
        public void Send(bool force = false)
        {
            MatchCompleteReq req = new MatchCompleteReq();
            req.forcedDefeat = force;
            req.matchID = Singleton<MatchController>.Instance.MatchID;
            HttpRequest.Instance.Send(PacketPath.MatchComplete, "GET", null, JsonUtility.ToJson(req));
        }
    }
}
