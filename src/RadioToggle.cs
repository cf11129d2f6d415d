/*
 * A two-state toggle that shows localized on/off text. Each click flips its state and sends the id
 * plus "1" or "0" to an optional click receiver.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioToggle : MonoBehaviour
{
    public string id;
    public IClickReciever clickReciever;

    public Text textField;

    public string ToggleOnLocaId;
    public string ToggleOffLocaId;

    public bool selected = true;

    private void Start()
    {
        // Applies the inspector value of selected so the text matches it from the start. Calling
        // SetSelected directly never notifies the receiver.
        SetSelected(selected);
    }

    public void OnClick()
    {
        SetSelected(!selected);

        if (selected && clickReciever != null)
        {
            clickReciever.OnClick(id + "1");
        }
        else if (!selected && clickReciever != null)
        {
            clickReciever.OnClick(id + "0");
        }
    }

    public void SetSelected(bool _selected)
    {
        selected = _selected;
        if (selected)
        {
            textField.text = LocaManager.GetString(ToggleOnLocaId);
        }
        else
        {
            textField.text = LocaManager.GetString(ToggleOffLocaId);
        }
    }
}
