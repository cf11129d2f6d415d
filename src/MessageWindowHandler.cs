/*
 * Drives a single modal message window through static methods that reach the instance registered
 * in Awake. Callers pick a message type, which sets the colored header, and an interaction type,
 * which chooses the single button, the yes/no pair or the input field. The chosen callback is
 * stored and called with true or false when a button is clicked. The window hides itself in Awake
 * and stays open until CloseMessage, since the click handlers only call back. Typed input is
 * exposed through LastInputString after an OK click.
 */
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageWindowHandler : MonoBehaviour {

    /// <summary>
    /// Set by Awake; every static entry point dereferences it, so Awake must have run first.
    /// </summary>
    private static MessageWindowHandler mRef;

    public Text MessageText;
    public Text HeaderText;
    public InputField MessageInput;
    public Text MessageInputPlaceholder;
    public GameObject YesButton;
    public GameObject NoButton;
    public GameObject SingleButton;

    public string OkButtonLocaId;
    public string CancelButtonLocaId;
    public string ErrorLocaId;
    public string WarningLocaId;

    public Text SingleButtonText;
    public Text YesButtonText;
    public Text NoButtonText;

    /// <summary>
    /// Holds the input field's text after an OK click and is cleared when a message opens or on
    /// cancel.
    /// </summary>
    public static string LastInputString { get; private set; }

    private ReturnCallback okCallback;

    public enum MessageType {
        Success,
        Error,
        Hint,
        Message,
        Warning
    }

    public enum InteractionType {
        SingleButton,
        TrueFalseButton,
        UserInputField
    }

    public delegate void ReturnCallback(bool val);


    void Awake() {
        mRef = this;
        // The window starts hidden; showMessage activates it.
        this.gameObject.SetActive(false);
    }


    private void showMessage( string message, string inputFieldDefault, string okButton, string cancelButton, MessageType mType, InteractionType iType, ReturnCallback okCBack) {
        // Cleared so that a value from an earlier dialog is not seen by this one.
        LastInputString = string.Empty;
        this.okCallback = okCBack;

        this.gameObject.SetActive( true );
        switch (mType) {
            case MessageType.Success:
                // Success, Hint and Message get an empty colored header; only Error and Warning
                // show localized titles.
                HeaderText.text = String.Format("<color=green>{0}</color>", String.Empty);
                break;
            case MessageType.Error:
                HeaderText.text = String.Format("<color=red>{0}</color>", LocaManager.GetString(ErrorLocaId));
                break;
            case MessageType.Hint:
                HeaderText.text = String.Format("<color=white>{0}</color>", String.Empty);
                break;
            case MessageType.Message:
                HeaderText.text = String.Format("<color=white>{0}</color>", String.Empty);
                break;
            case MessageType.Warning:
                HeaderText.text = String.Format("<color=orange>{0}</color>", LocaManager.GetString(WarningLocaId));
                break;
        }

        MessageText.text = message;

        switch (iType) {
            case InteractionType.SingleButton:
                SingleButton.SetActive(true);
                YesButton.SetActive(false);
                NoButton.SetActive(false);
                MessageInput.gameObject.SetActive(false); 
                break;
            case InteractionType.TrueFalseButton:
                SingleButton.SetActive(false);
                YesButton.SetActive(true);
                NoButton.SetActive(true);
                MessageInput.gameObject.SetActive(false); 
                break;
            case InteractionType.UserInputField:
                SingleButton.SetActive(false);
                YesButton.SetActive(true);
                NoButton.SetActive(true);
                MessageInput.gameObject.SetActive(true); 
                // The default text is shown only as a placeholder and the field itself starts
                // empty, so an OK without typing yields an empty LastInputString.
                MessageInputPlaceholder.text = inputFieldDefault;
                MessageInput.text = String.Empty;
                break;
        }

        // The OK label goes on both the single button and the yes button, as only one of them is
        // visible.
        SingleButtonText.text = okButton;
        YesButtonText.text = okButton;
        NoButtonText.text = cancelButton;
    }


    public void OnOkClicked() {
        Game.PlaySound(SoundType.button);

        // With no callback the click only plays the sound, and the window stays open.
        if (this.okCallback == null)
            return;

        LastInputString = this.MessageInput.text;
        this.okCallback(true);
    }

    public void OnCancelClicked() {
        Game.PlaySound(SoundType.button);
        if (this.okCallback == null)
            return;

        LastInputString = String.Empty;
        this.okCallback(false);
    }



    public static void CloseMessage() {
        mRef.gameObject.SetActive(false);
    }

    public static void SetMessage( string message, MessageType mType) {
        SetMessage(message, mType, null);
    }

    public static void SetMessage( string message, MessageType mType, ReturnCallback retCallback) {
        SetMessage(message, mType, InteractionType.SingleButton, retCallback);
    }

    /// <summary>
    /// The default button labels come from the localized OK and cancel ids set on the instance.
    /// </summary>
    public static void SetMessage( string message, MessageType mType, InteractionType iType, ReturnCallback retCallback) {
        SetMessage(message, LocaManager.GetString(mRef.OkButtonLocaId), LocaManager.GetString(mRef.CancelButtonLocaId), mType, iType, retCallback);
    }

    private static void SetMessage(string message, string okButton, string cancelButton, MessageType mType, InteractionType iType, ReturnCallback retCallback) {
        mRef.showMessage(message, String.Empty, okButton, cancelButton, mType, iType, retCallback);
    }

    public static void SetInputRequest(string message, string defaultInput, string confirmButton, string cancelButton, ReturnCallback retCallback ) {
        LastInputString = String.Empty;
        mRef.showMessage(message, defaultInput, confirmButton, cancelButton, MessageType.Message, InteractionType.UserInputField, retCallback);
    }


}
