/*
 * Recovers a multiplayer account from a 32-character key. Clicking recover locks the inputs,
 * starts recovery and polls for its result. It then disconnects, and on a success result logs in
 * and polls until the client is idle, then opens mode selection or reports an error. The inputs
 * are unlocked by whichever coroutine finishes last.
 */
using UnityEngine;
using System.Collections;
using uniNetwork;
using UnityEngine.UI;

public class MultiplayerAccountRecovery : IScreen {
    public InputField KeyInputField;
    public Button RecoverButton;

    OperationResult.ID lastOpResult;

    public override void Show()
    {
        base.Show();
        // The recover button is enabled only for keys of exactly 32 characters.
        RecoverButton.interactable = KeyInputField.text.Length == 32;
    }

    public void OnRecoverClicked()
    {
        RecoverButton.interactable = false;
        KeyInputField.interactable = false;      

        NetworkTools.SetUserCredentialsValid(false, KeyInputField.text);
        NetworkTools.RecoverAccount(KeyInputField.text);
        StartCoroutine(WaitCreateAccount());
    }

    IEnumerator WaitCreateAccount(float timeOut = 10.0f, float waitInterval = 0.5f)
    {
        float start = Time.realtimeSinceStartup;
        while(true)
        {
            lastOpResult = NetworkTools.LastOpResult;
            if (lastOpResult != OperationResult.ID.None)
                break;

            // ignoreClient is true here, so only a result or the 10-second timeout ends the wait,
            // polled every half second.
            bool isRunning = UpdateNetworkState(start, timeOut, true);
            if (!isRunning)
                break;
            yield return new WaitForSeconds(waitInterval);
        }

        NetworkTools.Disconnect();

        if (lastOpResult == OperationResult.ID.CreateAccount_Success || lastOpResult == OperationResult.ID.CreateAccount_Recovered 
            || lastOpResult == OperationResult.ID.Login_Credentials)
        {
            // Login starts only after the disconnect above. WaitLogin unlocks the inputs when it
            // ends.
            bool tryLogin = NetworkTools.Login();
            // If Login returns false, no message is shown and the code falls through to unlock the
            // inputs.
            if(tryLogin)
            {
                StartCoroutine(WaitLogin());
                yield break;
            }
        }
        else if (lastOpResult != OperationResult.ID.None)
        {
            MessageWindowHandler.SetMessage(OperationResult.ParseOperationResult(lastOpResult), MessageWindowHandler.MessageType.Message);
        }
        else
        {
            // None here means the wait timed out without a result.
            MessageWindowHandler.SetMessage("Invalid Key", MessageWindowHandler.MessageType.Message);
        }

        RecoverButton.interactable = true;
        KeyInputField.interactable = true;
    }

    IEnumerator WaitLogin(float timeOut = 10.0f, float waitInterval = 0.5f)
    {
        float start = Time.realtimeSinceStartup;
        while (true)
        {
            bool isRunning = UpdateNetworkState(start, timeOut);
            if (!isRunning)
                break;
            yield return new WaitForSeconds(waitInterval);
        }

        // The login wait ends on timeout or when the client stops being busy; being online decides
        // success.
        if (!NetworkTools.IsOnline)
        {
            MessageWindowHandler.SetMessage("Error recovering account", MessageWindowHandler.MessageType.Message);
        }
        else
        {
            Game.SetNextScreen(ScreenID.multiplayerChooseMode);
        }
        
        RecoverButton.interactable = true;
        KeyInputField.interactable = true;
    }

    bool UpdateNetworkState(float startTime, float timeOut, bool ignoreClient = false)
    {
        // Real time is used, so the timeout ignores Time.timeScale.
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        if (elapsedTime >= timeOut)
            return false;
        // Without ignoreClient, an idle client also ends the wait.
        if (!ignoreClient && !NetworkTools.IsBusy)
            return false;
        return true;
    }

    public void OnKeyFieldChanged(string nKey)
    {
        RecoverButton.interactable = nKey.Length == 32;
    }
}
