/*
 * Lists how a card's health grows from a given level up to its maximum level, as at most four
 * rows: the starting value, then each later change as a signed difference. Rows for levels the
 * card has not reached are greyed, locked and tagged with that level. The view's height is resized
 * to fit the rows shown.
 */
using CardBabies.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class HealthProgressionView : MonoBehaviour {   
    public HealthProgressionView()
    {
    }

    public void showHealthProgressionForCard(int cardID, int level)
    {
        Card card = Managers.Card.GetCardByID(cardID);

        List<int> healthValues = new List<int>();
        for (int lvl = level; lvl <= card.maxLevel; lvl++)
        {
            healthValues.Add(Managers.Card.GetCardStats(cardID, lvl).Health);
        }

        List<int> keyHealthValues = new List<int>();
        List<int> keys = new List<int>();
        // Only levels where health changes become rows. Example: level 3 with health 100, 100,
        // 120, 150 for levels 3 to 6 gives values 100, 120, 150, with keys for levels 5 and 6
        // after the first. The first entry always gets key 1, so it shows unlocked for any level
        // of 1 or more.
        for (int i = 0; i < healthValues.Count; i++)
        {
            if (i == 0)
            {
                keyHealthValues.Add(healthValues[i]);
                keys.Add(i + 1);
            }
            else
            {
                if (keyHealthValues[keyHealthValues.Count - 1] != healthValues[i])
                {
                    keyHealthValues.Add(healthValues[i]);
                    keys.Add(i + level);
                }
            }
        }

        // Changes past the fourth are dropped; when level is above maxLevel nothing is collected
        // and the panel is hidden.
        int cnt = Mathf.Min(keyHealthValues.Count, 4);

        Transform panel = transform.FindChild("Panel");
        panel.gameObject.SetActive(cnt > 0);

        panel.FindChild("Health1").gameObject.SetActive(false);
        panel.FindChild("Health2").gameObject.SetActive(false);
        panel.FindChild("Health3").gameObject.SetActive(false);
        panel.FindChild("Health4").gameObject.SetActive(false);

        for (int i = 1; i <= cnt; i++)
        {
            Transform sprite = panel.FindChild("Health" + i);
            sprite.gameObject.SetActive(true);
            
            string text = "";
            if(i == 1)
            {
                text = "" + keyHealthValues[i-1];
            }
            else {
                int diff = keyHealthValues[i-1] - keyHealthValues[i-2];
                text = (diff > 0 ? "+" : "") + diff;
            }
            if (level >= keys[i-1])
            {
                sprite.FindChild("Text").GetComponent<Text>().text = "" + text;
                sprite.FindChild("Text").GetComponent<Text>().color = new Color(0, 0, 0, 1);
                sprite.FindChild("Lock").gameObject.SetActive(false);
            }
            else
            {
                sprite.FindChild("Text").GetComponent<Text>().text = "" + text + " (lvl. " + keys[i-1] + ")";
                sprite.FindChild("Text").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1);
                sprite.FindChild("Lock").gameObject.SetActive(true);
            }
        }

        // Height is 20 plus 40 per row, so three rows give 140.
        transform.GetComponent<RectTransform>().sizeDelta = new Vector3(transform.GetComponent<RectTransform>().sizeDelta.x, (20+40*cnt));
    }
}
