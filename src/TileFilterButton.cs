/*
 * Three-state button choosing whether a tile id is ignored, required or excluded by the tile
 * filter, shown in white, green or red.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileFilterButton : MonoBehaviour
{
    public enum TileFilterState { off, include, exclude }
    public TileFilterState state { get; private set; }
    public Image bImage;
    public Text bText;
    public int TileId;

    void Awake()
    {
        state = TileFilterState.exclude;
        // Starting at exclude and clicking once leaves the button off and white after Awake or
        // Reset.
        OnClicked();
    }

    public void Reset()
    {
        Awake();
    }

    //button onclick method
    public void OnClicked()
    {
        // Each click cycles off, include, exclude, then back to off.
        switch (state)
        {
            case TileFilterState.off:
                state = TileFilterState.include;
                bImage.color = Color.green;
                break;
            case TileFilterState.include:
                state = TileFilterState.exclude;
                bImage.color = Color.red;
                break;
            case TileFilterState.exclude:
                state = TileFilterState.off;
                bImage.color = Color.white;
                break;
        }
    }
}
