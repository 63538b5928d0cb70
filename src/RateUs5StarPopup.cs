/*
 * Runs a rating prompt. The player taps one of five stars and the stars fill in turn. Four or five
 * stars lead to the store review page, while fewer lead to a feedback page. Init resets the stars
 * and text and counts each showing in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class RateUs5StarPopup : Popup
{
    public GameObject StarContent;
    public GameObject ForumContent;
    public GameObject RateContent;

    public TextMeshPro HermesText;

    public List<tk2dSprite> Stars;

    void Awake()
    {
    }

    new public RateUs5StarPopup Init()
    {
        base.Init();

        StarContent.SetActive(true);
        ForumContent.SetActive(false);
        RateContent.SetActive(false);

        for (int i = 0; i < Stars.Count; i++)
        {
            Stars[i].SetSprite("icon_rateStarEmpty");
        }

        HermesText.text = "I'm keeping my dreadlocks crossed!";

        // GetInt returns 0 when the key is absent, so the first showing stores 1.
        int reviewShown = PlayerPrefs.GetInt("num_review_shown");
        PlayerPrefs.SetInt("num_review_shown", ++reviewShown);

        return this;
    }

    /// <summary>
    /// A coroutine, so the caller must run it with StartCoroutine. Any star tap also stores
    /// skip_review as 1.
    /// </summary>
    public System.Collections.IEnumerator TouchStar(tk2dUIItem touchedStar)
    {
        PlayerPrefs.SetInt("skip_review", 1);

        int starIndex = -1;

        // Star names map to indexes 0 to 4. Any other name leaves -1, which fills no stars and
        // leads to the forum.
        switch (touchedStar.name)
        {
            case "Star1":
                starIndex = 0;
                break;

            case "Star2":
                starIndex = 1;
                break;

            case "Star3":
                starIndex = 2;
                break;

            case "Star4":
                starIndex = 3;
                break;

            case "Star5":
                starIndex = 4;
                break;
        }

        for (int i = 0; i < Stars.Count; i++)
        {
            // Stars up to the tapped one fill one at a time with 0.1 s between them, and the rest
            // are cleared at once. Tapping Star4 fills four stars over 0.4 s.
            if (i <= starIndex)
            {
                Stars[i].SetSprite("icon_rateStarFull");

                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                Stars[i].SetSprite("icon_rateStarEmpty");
            }
        }

        yield return new WaitForSeconds(0.2f);

        // Indexes 3 and 4, the fourth and fifth stars, lead to rating.
        if (starIndex > 2)
        {
            switchToRate();
        }
        else
        {
            switchToForum();
        }
    }

    void switchToForum()
    {
        StarContent.SetActive(false);
        ForumContent.SetActive(true);

        HermesText.text = "Sweet mold spore of Singapore!\nWe blew it!";
    }

    void switchToRate()
    {
        StarContent.SetActive(false);
        RateContent.SetActive(true);

        HermesText.text = "Sweet turkey of Albuquerque!\nWe did it!";
    }

    public void GoToRate()
    {
        Hide();
        EtceteraAndroid.openReviewPageInPlayStore(false);
    }

    public void GoToForum()
    {
        Hide();
        // A configured feedback link takes precedence. Without one, ReviewFeedbackToForum chooses
        // the forums window over support.
        if (Managers.Player.ConfigData.ReviewFeedbackLink != string.Empty)
        {
            EtceteraAndroid.showWebView(Managers.Player.ConfigData.ReviewFeedbackLink);
        }
        else if (Managers.Player.ConfigData.ReviewFeedbackToForum)
        {
            KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("forums");
        }
        else
        {
            KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("support");
        }
    }
}
