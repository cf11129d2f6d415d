using UnityEngine;
using uniNetwork.NetworkPackets;

/// <summary>
/// Starts a ranked match of the chosen level (1 to 5); PacketDispatcher opens the play screen
/// with the reply's puzzle.
/// </summary>
public class NewGame : Singleton<NewGame>
{
    public void Send(int level)
    {
        NewGameReq req = new NewGameReq();
        req.level = level;
        HttpRequest.Instance.Send(PacketPath.NewGame, "GET", null, JsonUtility.ToJson(req));
    }
}
