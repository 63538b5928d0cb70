/*
 * Shows a cost string with a soft or hard currency icon, or no icon, and shifts its own transform
 * left by half the text's first-line width to center the group.
 */
using TMPro;
using UnityEngine;

public class ShopCostDisplay : MonoBehaviour
{
    public TextMeshPro CostText;
    public GameObject SoftCurrencyIcon;
    public GameObject HardCurrencyIcon;

    public void ShowCost(string cost, bool isPremium, bool showCurrencyIcon = true)
    {
        CostText.text = cost;
        SoftCurrencyIcon.SetActive(showCurrencyIcon && !isPremium);
        HardCurrencyIcon.SetActive(showCurrencyIcon && isPremium);

        // Refresh lays out the text mesh. It runs only for active objects here, and Awake runs it
        // when the object is first activated.
        if (gameObject.activeInHierarchy)
        {
            Refresh();
        }
    }

    void Awake ()
    {
        Refresh();
    }

    void Refresh()
    {
        CostText.ForceMeshUpdate();
        
        // Calculate the width of the first line of text
        // and center the icon and text together

        float lineWidth = CostText.textInfo.lineInfo[0].lineExtents.max.x - CostText.textInfo.lineInfo[0].lineExtents.min.x;
        float xPos = -lineWidth * .5f;
        if(!SoftCurrencyIcon.activeSelf && !HardCurrencyIcon.activeSelf)
        {
            xPos -= CostText.textContainer.margins.x;
        }

        transform.localPosition = new Vector3(xPos, transform.localPosition.y, transform.localPosition.z);
    }
}
