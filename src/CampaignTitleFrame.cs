using UnityEngine;
using System;

using CardBabies.Data;
using CardBabies.Utils;
using TMPro;


public class CampaignTitleFrame : MonoBehaviour 
{
	public tk2dUILayout Layout; 
	public tk2dSlicedSprite Panel;
	public TextMeshPro Title;
	public tk2dSprite LeftDecoration;
	public tk2dSprite RightDecoration;
	

	private float maxWidth;
	private float maxHeight;

	public Vector2 dimensions { get; private set; }
	public int CampaignID { get; private set; }

	private void Start () 
	{
		// Captures the layout's starting extents once; Init resizes relative to these, so Init
		// must run after Start or maxWidth and maxHeight are still zero.
		dimensions = Panel.dimensions;
		maxWidth = Layout.bMax.x;
		maxHeight = -Layout.bMin.y;
	}

	public void Init(Campaign campaign, int missionID = 0) 
	{
		CampaignID = campaign.ID;
		// IndexOf returns -1 when the campaign is absent, which would show campaign number 0.
		int campaign_num = Managers.Mission.GetCampaigns().IndexOf(campaign) + 1;
		// With no mission given, the commander comes from the campaign's first mission, so the
		// campaign needs at least one mission.
		int commmanderID = missionID > 0 ? Managers.Mission.GetMission(missionID).CommanderID : Managers.Mission.CampaignMissions(campaign.ID)[0].CommanderID;
		Card commander =  Managers.Card.GetCardByID(commmanderID);
		
		if (missionID > 0) {
			// Mission titles read "campaign-chapter: commander", e.g. "2-3: Name"; only campaign
			// titles reshape the frame.
			int chapter_num = Managers.Mission.CampaignMissions(campaign.ID).IndexOf(Managers.Mission.GetMission(missionID)) + 1;
			Title.text = campaign_num + "-" + chapter_num + ": " + commander.Name;
		}
		else {
			Title.text = "Ch." + campaign_num + ": " + campaign.Name;
			//Force an update to the text's AABB/ bounds
			Title.ForceMeshUpdate();
			
			//get width of container
			float containerWidth = Title.textContainer.width - Title.textContainer.margins.x*2f - Title.textContainer.margins.z*2f;
			//get largest width in char units of all lines
			float maxLinesWidth = Title.textInfo.lineCount == 1 ? 
				Title.textInfo.lineInfo[0].lineLength: 
				Mathf.Max(Title.textInfo.lineInfo[0].lineLength,Title.textInfo.lineInfo[1].lineLength);
			
			//modify the width size by the delta of the container and char lengths
			float width = maxWidth - Mathf.Max(0f,containerWidth - maxLinesWidth);
			//keep width over a minimum
			width = Mathf.Max(width, 7.5f);
			
			//offset x-pos to keep symmetry while resizing
			float xBmax = (Layout.bMax.x - width)*.5f;
			// Half the shrink goes to each side: with bMax.x 10 and width 8, left moves to 1 and
			// right to -1 relative to the old edges, keeping the panel centred.
			float yBmin = (width - Layout.bMax.x)*.5f;

			//for multi-line text title, offset 
			float height = Title.textInfo.lineCount == 1 ? 
				maxHeight - 0.4f :
				maxHeight;
			
			// Single-line titles trim the height by 0.4 so the frame hugs one line.
			float yBmax = height + Layout.bMin.y;

			//resize panel
			Vector3 leftBmin = new Vector3(xBmax, 0.0f, 0.0f);
			Vector3 rightBmax = new Vector3(yBmin, yBmax, 0.0f);
			
			// The reshape must follow ForceMeshUpdate, since line counts and lengths come from the
			// freshly built text info.
			Layout.Reshape(leftBmin, rightBmax, true);
		}
		
		//update art
		ScreenUtil.SetSprite(Panel, "title_" + campaign.FrameImage + "_frame", "title_familyguy_frame");
		// Each sprite falls back to a fixed default frame when the campaign's own art is missing.
		ScreenUtil.SetSprite(LeftDecoration, "title_" + campaign.FrameImage + "_left_decor", "title_familyguy_left_decor");
		ScreenUtil.SetSprite(RightDecoration, "title_" + campaign.FrameImage + "_right_decor", "title_familyguy_right_decor");
	}
}
