/*
 * Holds the buttons of a radio group together with their indices. When an object is clicked, it
 * selects the matching button and deselects all the others. It also reports the group id plus the
 * button's index to an optional click receiver.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadionButtonInfo
{
    public int index;
    public RadioButton btn;
    public GameObject gObj;

    public RadionButtonInfo(RadioButton _btn, int _index)
    {
        btn = _btn;
        index = _index;
        gObj = btn.gameObject;
    }
}

public class RadionButtonGroup : MonoBehaviour
{
    public string id;

    public IClickReciever clickReciever;

    /// <summary>
    /// Created by the first AddButton call. Until a button registers, OnClick returns at once.
    /// </summary>
    private List<RadionButtonInfo> buttons;

    public void OnClick(GameObject _obj)
    {
        if (buttons == null)
        {
            return;
        }

        bool buttonMatched = false;

        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].gObj == _obj)
            {
                // This flag is true when a registered button matched the clicked object.
                buttonMatched = true;
                if (clickReciever != null)
                {
                    // The id and index are joined with no separator, so id "lang" with index 2
                    // gives "lang2".
                    clickReciever.OnClick(id + buttons[i].index.ToString());
                }
                buttons[i].btn.SetSelected(true);
                Debug.Log("RadionButtonGroup " + id + " clicked" + buttons[i].index.ToString());
            }
            else
            {
                // A click on an object that isn't registered still deselects every button.
                buttons[i].btn.SetSelected(false);
            }
        }

        if (!buttonMatched)
        {
            Debug.Log("RadionButtonGroup " + id + " clicked undef");
        }
    }

    public void AddButton(RadioButton _btn, int _index)
    {
        if (buttons == null)
        {
            buttons = new List<RadionButtonInfo>();
        }
        buttons.Add(new RadionButtonInfo(_btn, _index));
    }

}
