/*
 * Shows the progress of one researched combo, chosen by index, with its two cards, a countdown and
 * a finish-now button. Init loads the combo's cards and hides the character and chalkboard; the
 * pop-in flow slides them on screen and the pop-out flow slides them off and puts them back where
 * they started. Update fetches the remaining time from the combo manager once, then counts it down
 * locally each frame, refreshing the clock text and the finish-now cost. Pressing finish-now
 * passes Index to the callback set through setOnFinishNow.
 */
using System;
using CardBabies.Data;
using TMPro;
using UnityEngine;

public class ResearchProgressPopup : Popup
{
	public CardViewFull Card1;
	public CardViewFull Card2;
	public TextMeshPro InfoText;
	public GameObject FinishNowButton;
	public TextMeshPro[] CostTexts;
	public Transform[] CostIcons;
	public Transform Character;
	public Transform Chalkboard;
	
	private Action<int> _onFinishNow;
	
	/// <summary>
	/// Seconds left as counted locally; -1 means not yet fetched, and Update fetches it again on
	/// every frame while it stays negative.
	/// </summary>
	private float researchTimeRemaining;
	/// <summary>
	/// Last cost computed by Update; it is 0 while the tutorial is active.
	/// </summary>
	private int finishNowCost;
	
	/// <summary>
	/// Which researched combo this popup shows; used for the combo lookup, the time lookup and the
	/// finish-now callback.
	/// </summary>
	public int Index { get; private set; }

	public ResearchProgressPopup Init(int index)
	{
		base.Init();
		PopAnimation = Popup.TPopAnimation.Custom;
		ShowSound = "UI/cardbabies_swipe";
		HideSound = "UI/cardbabies_swipe";
		Index = index;
		// Resets the countdown to "not fetched" so the first Update after each Init asks the combo
		// manager for a fresh time.
		researchTimeRemaining = -1f;
		Combo combo = Managers.Combo.GetResearchedCombo(Index);
		Card1.initialize(new ServiceCardData(combo.comboCard1ID, 1), CardView.CardStatus.offScreen, 0);
		Card2.initialize(new ServiceCardData(combo.comboCard2ID, 1), CardView.CardStatus.offScreen, 0);
		// Both start hidden; the pop-in begin handler turns them on only after moving them to
		// their offscreen start positions.
		Character.gameObject.SetActive(false);
		Chalkboard.gameObject.SetActive(false);
		return this;
	}

	/// <summary>
	/// Each move is an offset added to the current position. The begin handler first moves
	/// Character -4 and Chalkboard +11, then the chains add +5,-1 and -12,+1, so both end where
	/// they started. The chalkboard chain starts at 0s and the character chain at 0.1s.
	/// </summary>
	public override AbstractGoTween PopInAnimation()
	{
		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		// Stops any tweens still running on the same transform, so an earlier pop-out cannot keep
		// moving it during this pop-in.
		Go.killAllTweensWithTarget(Character);
		GoTweenChain characterChain = new GoTweenChain();
		characterChain.autoRemoveOnComplete = true;
		characterChain.append(new GoTween(Character, 0.15f, new GoTweenConfig().localPosition(new Vector3(5f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
		characterChain.append(new GoTween(Character, 0.1f, new GoTweenConfig().localPosition(new Vector3(-1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
		flow.insert(0.1f, characterChain);

		Go.killAllTweensWithTarget(Chalkboard);
		GoTweenChain chalkboardChain = new GoTweenChain();
		chalkboardChain.autoRemoveOnComplete = true;
		chalkboardChain.append(new GoTween(Chalkboard, 0.25f, new GoTweenConfig().localPosition(new Vector3(-12f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
		chalkboardChain.append(new GoTween(Chalkboard, 0.1f, new GoTweenConfig().localPosition(new Vector3(1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
		flow.insert(0f, chalkboardChain);

		flow.setOnBeginHandler(tween =>
		{
			Character.localPosition += new Vector3(-4f, 0f, 0f);
			Chalkboard.localPosition += new Vector3(11f, 0f, 0f);
			Character.gameObject.SetActive(true);
			Chalkboard.gameObject.SetActive(true);
		});
		return flow;
	}

	/// <summary>
	/// Reverses the pop-in: Character moves +1 then -5 (net -4) and Chalkboard -1 then +12 (net
	/// +11). The complete handler hides both and undoes those net offsets, so the next pop-in
	/// starts from the same base positions.
	/// </summary>
	public override AbstractGoTween PopOutAnimation()
	{
		GoTweenFlow flow = new GoTweenFlow();
		flow.autoRemoveOnComplete = true;

		Go.killAllTweensWithTarget(Character);
		GoTweenChain characterChain = new GoTweenChain();
		characterChain.autoRemoveOnComplete = true;
		characterChain.append(new GoTween(Character, 0.1f, new GoTweenConfig().localPosition(new Vector3(1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
		characterChain.append(new GoTween(Character, 0.15f, new GoTweenConfig().localPosition(new Vector3(-5f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
		flow.insert(0f, characterChain);

		Go.killAllTweensWithTarget(Chalkboard);
		GoTweenChain chalkboardChain = new GoTweenChain();
		chalkboardChain.autoRemoveOnComplete = true;
		chalkboardChain.append(new GoTween(Chalkboard, 0.1f, new GoTweenConfig().localPosition(new Vector3(-1f, 0f, 0f), true).setEaseType(GoEaseType.QuadOut)));
		chalkboardChain.append(new GoTween(Chalkboard, 0.25f, new GoTweenConfig().localPosition(new Vector3(12f, 0f, 0f), true).setEaseType(GoEaseType.QuadIn)));
		flow.insert(0f, chalkboardChain);

		flow.setOnCompleteHandler(tween =>
		{
			Character.gameObject.SetActive(false);
			Chalkboard.gameObject.SetActive(false);
			Character.localPosition += new Vector3(4f, 0f, 0f);
			Chalkboard.localPosition += new Vector3(-11f, 0f, 0f);
		});
		return flow;
	}

	private void Update()
	{
		if (researchTimeRemaining < 0f)
		{
			researchTimeRemaining = Managers.Combo.GetResearchTimeLeft(Index);
		}
		// If the fetched time is exactly 0, neither branch runs and the text is left unchanged.
		// Once the countdown reaches 0, later frames skip this block too.
		if (researchTimeRemaining > 0f)
		{
			researchTimeRemaining = Mathf.Max(0f, researchTimeRemaining - Time.deltaTime);
			// Mathf.Max clamps the last step to exactly 0, so this equality test is reliable when
			// the countdown ends.
			if (researchTimeRemaining == 0f)
			{
				InfoText.text = "Research Complete!";
				FinishNowButton.SetActive(false);
			}
			else
			{
				// Rounding up means the clock shows 00:00:01 until the time actually runs out. For
				// example, 125.4 s becomes 126 s and is shown as 00:02:06.
				TimeSpan timeLeft = TimeSpan.FromSeconds(Mathf.Ceil(researchTimeRemaining));
				InfoText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
				finishNowCost = Managers.Tutorial.IsActive ? 0 : Managers.Store.GetFinishNowCost(researchTimeRemaining);
				foreach (TextMeshPro costText in CostTexts)
				{
					costText.text = finishNowCost.ToString();
				}
				foreach (Transform costIcon in CostIcons)
				{
					// Moves each cost icon left (1.31 to 1.15) once the cost reaches two or more
					// digits, leaving room for the longer number.
					costIcon.localPosition = new Vector3(finishNowCost < 10 ? 1.31f : 1.15f, costIcon.localPosition.y, costIcon.localPosition.z);
				}
			}
		}
	}

	public void setOnFinishNow(Action<int> action)
	{
		_onFinishNow = action;
	}

	public void OnFinishNow()
	{
		if (_onFinishNow != null)
		{
			_onFinishNow(Index);
		}
	}

	public override void OnShow()
	{
		base.OnShow();
		if (Managers.Tutorial.IsActive)
		{
			Managers.Tutorial.EventTriggered("researchProgressOpened", null);
		}
	}
}
