using UnityEngine;

namespace uniNetwork.NetworkPackets.RequestPackets
{
    /// <summary>
    /// Makes this device's account. PacketDispatcher takes the reply on like a login; a name that
    /// is taken comes back with userID 0 and is told on the menu.
    /// </summary>
    public class GameJoin : Singleton<GameJoin>
    {
        public void GameJoinReq(MultiplayerMenu menu, string name, int profileImageId)
        {
            PacketKeyAuthReq req = new PacketKeyAuthReq();
            req.name = name;
            req.uuid = GameLogin.DeviceId;
            req.imageID = profileImageId;
            HttpRequest.Instance.Send(PacketPath.GameJoin, "GET", delegate(string responseData) { OnJoinResult(menu, responseData); }, JsonUtility.ToJson(req));
        }

        void OnJoinResult(MultiplayerMenu menu, string responseData)
        {
            PacketKeyAuthRes res = JsonUtility.FromJson<PacketKeyAuthRes>(responseData);
            if (res.userID == 0)
                MessageWindowHandler.SetMessage(LocaManager.GetString(menu.NetMsgCreateNameTaken), MessageWindowHandler.MessageType.Message);
        }
    }
}
