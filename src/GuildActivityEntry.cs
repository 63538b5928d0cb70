/*
 * Fills one guild activity row. It builds a coloured message from the activity type, shows the
 * portrait and level of the member it concerns, and shows how long ago it happened.
 */
using UnityEngine;

public class GuildActivityEntry : MonoBehaviour 
{
    public tk2dSprite Portrait;
    public TMPro.TextMeshPro ActivityText;
    public TMPro.TextMeshPro LevelText;
    public TMPro.TextMeshPro TimeText;

    ServiceGuildActivityData model;

    string RelativeTime(long time)
    {
        // Each unit is checked from largest to smallest using integer division, so 90000 gives "1
        // day ago" and 7200 gives "2 hours ago". An age under 60 seconds, or a negative one,
        // returns an empty string.
        long timeInDays = time / 60 / 60 / 24;
        if (timeInDays > 0)
        {
            return timeInDays + " day" + (timeInDays > 1 ? "s" : string.Empty) + " ago";
        }

        long timeInHours = time / 60 / 60;
        if (timeInHours > 0)
        {
            return timeInHours + " hour" + (timeInHours > 1 ? "s" : string.Empty) + " ago";
        }

        long timeInMinutes = time / 60;
        if (timeInMinutes > 0) {
            return timeInMinutes + " minute" + (timeInMinutes > 1 ? "s" : string.Empty) + " ago";
        }
        return string.Empty;
    }

    public void init(ServiceGuildActivityData activityData) 
    {
        model = activityData;
        CardBabies.Data.Card card = null;
        int userID = 0;
        // A type not listed here leaves the text unchanged and userID at 0.
        switch ((ServiceGuildActivityData.ActivityType)model.Type)
        {
            case ServiceGuildActivityData.ActivityType.JoinGuild:
                ActivityText.text = model.UserName + " joined the guild";
                ActivityText.color = Color.green;
                userID = model.UserID;
                break;
            case ServiceGuildActivityData.ActivityType.KickedFromGuild:
                ActivityText.text = model.TargetUserName + " was kicked from the guild by " + model.UserName;
                ActivityText.color = Color.red;
                userID = model.TargetUserID;
                break;
            case ServiceGuildActivityData.ActivityType.LeaveGuild:
                ActivityText.text = model.UserName + " left the guild";
                ActivityText.color = Color.red;
                userID = model.UserID;
                break;
            case ServiceGuildActivityData.ActivityType.Promotion:
                // A TargetRole of 5 reads as officer, and any other value reads as leader.
                string rank = model.TargetRole == 5 ? "officer" : "leader";
                ActivityText.text = string.Format("{0} was promoted to {1} by {2}", model.TargetUserName, rank, model.UserName);
                ActivityText.color = Color.cyan;
                userID = model.TargetUserID;
                break;
            case ServiceGuildActivityData.ActivityType.Demote:
                ActivityText.text = model.TargetUserName + " was demote by " + model.UserName;
                ActivityText.color = Color.yellow;
                userID = model.TargetUserID;
                break;
        }
            
        // The portrait is for the member the activity is about, which is the target for kicks,
        // promotions and demotions. A member that cannot be found, including userID 0, gets the
        // placeholder and no level.
        ServiceGuildMemberData member = Managers.Guild.GetMember(userID);
        if (member == null) {
            Portrait.SetSprite("placeholder_hud");
            LevelText.text = string.Empty;
        } else {
            card = Managers.Card.GetCardByID(member.CommanderID);
            CardBabies.Utils.ScreenUtil.SetSprite(Portrait, card.LeaderPictureHUD, card.BundleID, "LeadersBosses");
            LevelText.text = member.Level.ToString();
        }

        // The age is the current game time minus the activity's timestamp, both in seconds.
        TimeText.text = this.RelativeTime(DorvaDex.AbstractManagers.GameTime.seconds - model.Timestamp);
    }
}
