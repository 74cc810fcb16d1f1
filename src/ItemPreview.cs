/*
 * Shows in this image the sprite and colour of one item from a selector's container, picked by the
 * number that forms the parent object's name.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ItemPreview : MonoBehaviour
{
    public ItemSelectHelper.ItemType itemSelectType;

    public void Start()
    {
        GameObject container = ItemSelectors.Instance.GetItemContainer(itemSelectType);
        // The parent's name has to be a plain integer, such as "3" for the fourth child of the
        // container; int.Parse throws on any other text.
        int index = int.Parse(gameObject.transform.parent.name);

        // An index past the last child leaves the preview unchanged.
        if (index >= container.transform.childCount)
            return;

        GameObject obj = container.transform.GetChild(index).gameObject;

        Image image = obj.GetComponent<Image>();
        
        if(image != null)
        {
            GetComponent<Image>().overrideSprite = image.sprite;
            GetComponent<Image>().color = image.color;
        }
    }
}
