using UnityEngine;

namespace uniNetwork.NetworkPackets.RequestPackets
{
    /// <summary>
    /// Asks whether a name is still free and shows the answer on the menu that asked.
    /// </summary>
    public class UserNameCheck : Singleton<UserNameCheck>
    {
        public void UserNameCheckReq(MultiplayerMenu menu, string name)
        {
            PacketKeyAuthReq req = new PacketKeyAuthReq();
            req.name = name;
            req.uuid = GameLogin.DeviceId;
            HttpRequest.Instance.Send(PacketPath.UserNameCheck, "GET", delegate(string responseData) { ShowResult(menu, name, responseData); }, JsonUtility.ToJson(req));
        }

        /// <summary>
        /// result true means no account has the name yet. Answers for a name that has been typed
        /// over since are dropped.
        /// </summary>
        void ShowResult(MultiplayerMenu menu, string name, string responseData)
        {
            int field = (int)MultiplayerMenu.EFields.USERNAME;
            if (name != menu.fields[field].Text)
                return;

            PacketKeyAuthRes res = JsonUtility.FromJson<PacketKeyAuthRes>(responseData);
            menu.UserNameCheckResultText.text = LocaManager.GetString(res.result ? menu.UserNameCheckResultLocaId : menu.NetMsgCreateNameTaken);
            menu.fields[field].IsValid = menu.fields[field].IsValid && res.result;
            menu.fields[field].SetImage(menu.ValidCheckSprite, menu.InvalidCheckSprite);
            menu.CreateAccountButton.interactable = menu.fields[field].IsValid;
        }
    }
}
