/*
 * On awake, replaces the sibling Image's sprite with the localized sprite for the id and resizes
 * it to the texture's pixel size unless keepSize is set. If either the Image or the sprite is
 * missing, it logs and destroys the whole game object.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class LocaSprite: MonoBehaviour {

    public string id;                   // The loca id
    public bool keepSize;

    void Awake() {
        Image image = GetComponent<Image>();
        if (image != null) {
            Sprite newSprite = LocaSpriteManager.GetSprite(id);
            if (newSprite != null) {
                image.sprite = newSprite;
                if (!keepSize)
                    GetComponent<RectTransform>().sizeDelta = new Vector2(newSprite.texture.width, newSprite.texture.height);
            }
            else {
                Debug.Log("LocaSprite " + this.id + " no Loca-Sprite found!");
                GameObject.Destroy(this.gameObject);
                return;
            }


        }
        else {
            Debug.Log("LocaSprite " + id + " no Image-Component found!");
            GameObject.Destroy(this.gameObject);
            return;

        }

        // The work is done once, so the component disables itself.
        this.enabled = false;
    }
}
