/*
 * An options screen that adds nothing to the base screen's behaviour.
 */
using UnityEngine;

public class OptionsMenu : IScreen {

    public OptionsMenu()
    {
    }
}
