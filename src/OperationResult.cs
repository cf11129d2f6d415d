/*
 * Turns an operation result into display text by looking up "Network_Response_Login/" plus the ID
 * name, so Login_Credentials looks up "Network_Response_Login/Login_Credentials". When the lookup
 * fails, the key itself is returned as the text.
 */
using UnityEngine;

public static class OperationResult
{
    private static string LOCA_GROUP = "Network_Response_Login";

    public enum ID
    {
        None,
        Success,
        Failed,
        CreateAccount_Success,
        CreateAccount_NameTaken,
        CreateAccount_Recovered,
        Login_KeyRecovery,
        Login_Credentials
    }

    public static string ParseOperationResult(OperationResult.ID OpResId)
    {
        string locaKey = string.Format("{0}/{1}", LOCA_GROUP, OpResId.ToString());

        bool success = false;
        string parsedResult = LocaManager.GetString(locaKey, ref success);

        if (!success)
            parsedResult = locaKey;

        return parsedResult;
    }
}
