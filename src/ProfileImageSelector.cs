/*
 * Shows one sprite from ProfileSprites in an Image and lets the navigation arrows cycle through
 * the sprites, wrapping around at both ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileImageSelector : MonoBehaviour
{
    public Sprite[] ProfileSprites;
    public Image ProfileImage;

    public int ProfileImageId
    {
        get;
        private set;
    }

    // Use this for initialization
    void Awake()
    {
        SetImage(0);
    }

    public void SetImage(int pImageId)
    {
        // An out-of-range id hides the Image and leaves ProfileImageId unchanged. When the array
        // is empty, every id is out of range.
        if (pImageId < 0 || pImageId >= ProfileSprites.Length)
        {
            ProfileImage.gameObject.SetActive(false);
            return;
        }
        ProfileImage.gameObject.SetActive(true);
        this.ProfileImageId = pImageId;
        ProfileImage.sprite = ProfileSprites[ProfileImageId];
        ProfileImage.SetAllDirty();
    }

    void SelectNext(int range)
    {
        ProfileImageId = ProfileImageId + range;
        if (ProfileImageId < 0)
        {
            // Wraps around at both ends. With 5 sprites, stepping -1 from 0 gives -1, then 5 + -1
            // = 4. Stepping +1 from 4 gives 5, and 5 % 5 = 0.
            ProfileImageId = ProfileSprites.Length + ProfileImageId;
        }
        ProfileImageId %= ProfileSprites.Length;
        ProfileImage.sprite = ProfileSprites[ProfileImageId];
    }

    public void OnNavArrorClicked(bool direction)
    {
        if (direction)
        {
            SelectNext(1);
        }
        else
        {
            SelectNext(-1);
        }
    }
}
