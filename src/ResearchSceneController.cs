/// <summary>
/// Runs the research screen. Each ResearchSlot's click goes to one handler, which acts on the
/// slot's status: it shows a locked message, opens the start-research popup, opens the progress
/// popup, or completes the research. Starting, rushing and completing each call Managers.Combo with
/// a callback that refreshes slots, closes or opens a door and shows the completion popup. Touch
/// input is a screen-wide flag that is turned off while animations or server calls run and turned
/// back on when they end. Tutorials 200 and 201 move forward through messenger events: tutorial
/// actions call the same handlers a tap would, and named events go back to the tutorial manager at
/// each step.
/// </summary>
public class ResearchSceneController : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Created once in Start and kept, so every tap on an empty slot reuses this instance and the
	/// start callback bound to it.
	/// </summary>
	private ResearchPopup _researchPopup;

	public const int RESEARCH_TUTORIAL_1_ID = 200;

	public const int RESEARCH_TUTORIAL_2_ID = 201;

	public ResearchSlot[] ResearchSlots;

	public UnityEngine.Transform[] ResearchStatusDisplays;

	public UnityEngine.Transform Background;

	public UnityEngine.GameObject ResearchCompletePopupPrefab;

	public UnityEngine.GameObject ResearchProgressPopupPrefab;

	public UnityEngine.GameObject ResearchPopupPrefab;

	/// <summary>
	/// Also kept across hides; its Index tells the "finishResearch" tutorial action which slot to
	/// rush.
	/// </summary>
	private ResearchProgressPopup _researchProgressPopup;

	/// <summary>
	/// Wraps the screen manager's global flag, so turning it off here blocks input on the whole
	/// screen until some path sets it back to true.
	/// </summary>
	private bool touchEnabled
	{
		get
		{
			return Managers.Screen.TouchEnabled;
		}
		set
		{
			Managers.Screen.TouchEnabled = value;
		}
	}

	private void  Awake ()
	{
		Messenger.AddListener("SCREEN_LOADED", new Callback(OnScreenLoaded));
		Messenger.AddListener("TUTORIAL_DEACTIVATED", new Callback(EndTutorial));
		Messenger<CardBabies.Data.TutorialAction>.AddListener("TUTORIAL_ACTION", new _MessengerCallbacks.Callback<CardBabies.Data.TutorialAction>(OnTutorialAction));
		Messenger.AddListener("BACK_BUTTON_PRESSED", new Callback(GoBack));
		// If part 1 is done and part 2 is still pending when the screen opens, part 2 is
		// auto-completed here instead of being started; EndTutorial is the only place that starts
		// part 2.
		if (Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_1_ID) && !Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_2_ID))
		{
			Managers.Tutorial.AutoCompleteTutorial(RESEARCH_TUTORIAL_2_ID);
		}
	}

	private void  Start ()
	{
		_researchPopup = Managers.Popup.Load<ResearchPopup>(ResearchPopupPrefab).Init();
		// The popup is marked DontDestroyOnHide because the field keeps pointing at it after it
		// hides.
		_researchPopup.DontDestroyOnHide = true;
		_researchPopup.SetOnStartResearch(new System.Action<ResearchPopup, int, int, int>(OnStartResearch));
		_researchProgressPopup = Managers.Popup.Load<ResearchProgressPopup>(ResearchProgressPopupPrefab);
		_researchProgressPopup.DontDestroyOnHide = true;
		ResearchSlot[] array = ResearchSlots;
		foreach (ResearchSlot researchSlot in array)
		{
			researchSlot.OnClick = new System.Action<ResearchSlot>(OnResearchSlotClick);
		}
		UnityEngine.Transform[] array2 = ResearchStatusDisplays;
		foreach (UnityEngine.Transform researchStatusDisplay in array2)
		{
			// Each display is raised by 2.5 here, and StartRoutine then moves it by -2.6 and +0.1
			// relative, a net -2.5, which puts it back where it was placed.
			researchStatusDisplay.localPosition = researchStatusDisplay.localPosition + new UnityEngine.Vector3(0f, 2.5f, 0f);
		}
		// Starts the background slightly small at 0.98, so the intro can zoom it to 1.05 and
		// settle it at 1.
		Background.localScale = UnityEngine.Vector3.one * 0.98f;
		// EndTutorial turns achievement auto-show back on once tutorial 201 is complete.
		if (!Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_2_ID))
		{
			Managers.Achievement.AutoShowCompleted = false;
		}
	}

	private void  OnDestroy ()
	{
		Messenger.RemoveListener("SCREEN_LOADED", new Callback(OnScreenLoaded));
		Messenger.RemoveListener("BACK_BUTTON_PRESSED", new Callback(GoBack));
		Messenger.RemoveListener("TUTORIAL_DEACTIVATED", new Callback(EndTutorial));
		Messenger<CardBabies.Data.TutorialAction>.RemoveListener("TUTORIAL_ACTION", new _MessengerCallbacks.Callback<CardBabies.Data.TutorialAction>(OnTutorialAction));
	}

	private void  OnScreenLoaded ()
	{
		StartCoroutine(StartRoutine());
	}

	/// <summary>
	/// All chains are inserted at 0.5s, so they run side by side. The displays take 0.2+0.1 and the
	/// background 0.15+0.15, both 0.3s, so the flow lasts about 0.8s before touch returns and
	/// SCENE_READY goes out.
	/// </summary>
	private System.Collections.IEnumerator  StartRoutine ()
	{
		touchEnabled = false;
		GoTweenFlow startupAnim = new GoTweenFlow();
		UnityEngine.Transform[] array = ResearchStatusDisplays;
		foreach (UnityEngine.Transform statusDisplay in array)
		{
			GoTweenChain statusDisplayAnim = new GoTweenChain();
			GoTween statusDisplayIn = new GoTween(statusDisplay, 0.2f, new GoTweenConfig().localPosition(new UnityEngine.Vector3(0f, -2.6f, 0f), true).setEaseType(GoEaseType.QuadIn), null);
			GoTween statusDisplaySettle = new GoTween(statusDisplay, 0.1f, new GoTweenConfig().localPosition(new UnityEngine.Vector3(0f, 0.1f, 0f), true).setEaseType(GoEaseType.QuadOut), null);
			statusDisplayAnim.append(statusDisplayIn).append(statusDisplaySettle);
			startupAnim.insert(0.5f, statusDisplayAnim);
		}
		GoTweenChain backgroundAnim = new GoTweenChain();
		GoTween backgroundZoomIn = new GoTween(Background, 0.15f, new GoTweenConfig().scale(1.05f, false).setEaseType(GoEaseType.QuadIn), null);
		GoTween backgroundSettle = new GoTween(Background, 0.15f, new GoTweenConfig().scale(1f, false).setEaseType(GoEaseType.QuadIn), null);
		backgroundAnim.append(backgroundZoomIn).append(backgroundSettle);
		startupAnim.insert(0.5f, backgroundAnim);
		startupAnim.play();
		yield return new UnityEngine.WaitForSeconds(startupAnim.duration);
		touchEnabled = true;
		Messenger.Broadcast("SCENE_READY");
	}

	/// <summary>
	/// Runs on TUTORIAL_DEACTIVATED. When part 1 has just finished and part 2 is pending, part 2
	/// starts after a delay; once part 2 is complete, achievement auto-show is restored.
	/// </summary>
	private void  EndTutorial ()
	{
		if (Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_1_ID) && !Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_2_ID))
		{
			StartCoroutine(StartResearchTutorialPart2());
		}
		else if (Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_2_ID))
		{
			Managers.Achievement.AutoShowCompleted = true;
		}
	}

	private System.Collections.IEnumerator  StartResearchTutorialPart2 ()
	{
		yield return new UnityEngine.WaitForSeconds(1f);
		touchEnabled = true;
		Managers.Tutorial.EventTriggered("researchInProgress", null);
	}

	/// <summary>
	/// Tutorial actions replay player taps. Both open actions use the first slot, "finishResearch"
	/// rushes whichever slot the progress popup was last initialised for, and unknown names do
	/// nothing.
	/// </summary>
	private void  OnTutorialAction ( CardBabies.Data.TutorialAction action )
	{
		switch (action.Name)
		{
			case "openResearch":
			{
				OnResearchSlotClick(ResearchSlots[0]);
				break;
			}
			case "startResearch":
			{
				_researchPopup.StartResearch();
				break;
			}
			case "openResearchProgress":
			{
				OnResearchSlotClick(ResearchSlots[0]);
				break;
			}
			case "finishResearch":
			{
				TutorialRushResearch(_researchProgressPopup.Index);
				break;
			}
		}
	}

	public void  GoBack ()
	{
		Managers.Screen.NavigateTo(TScreen.Home);
	}

	public void  OnResearchSlotClick ( ResearchSlot slot )
	{
		// This check runs before the switch, so tapping a finished slot while part 2 is pending
		// auto-completes part 2 and still collects the research below.
		if (slot.Status == ResearchSlot.ResearchStatus.complete && Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_1_ID) && !Managers.Tutorial.IsTutorialComplete(RESEARCH_TUTORIAL_2_ID))
		{
			Managers.Tutorial.AutoCompleteTutorial(RESEARCH_TUTORIAL_2_ID);
		}
		switch (slot.Status)
		{
			case ResearchSlot.ResearchStatus.locked:
			{
				Managers.Popup.Message("Complete quests to unlock this research slot.", null, null, 4f);
				break;
			}
			case ResearchSlot.ResearchStatus.empty:
			{
				if (Managers.Tutorial.IsActive)
				{
					_researchPopup.setOnAfterShow(delegate
					{
						Managers.Tutorial.EventTriggered("researchOpened", null);
					});
				}
				_researchPopup.Index = slot.Index;
				_researchPopup.Init().Show();
				break;
			}
			case ResearchSlot.ResearchStatus.inProgress:
			{
				_researchProgressPopup.Init(slot.Index);
				// Rebound on every open, so the rush always uses the index the popup passes back.
				_researchProgressPopup.setOnFinishNow(delegate(int slotIndex)
				{
					RushResearch(slotIndex);
				});
				_researchProgressPopup.Show();
				break;
			}
			case ResearchSlot.ResearchStatus.complete:
			{
				CompleteResearch(slot);
				break;
			}
		}
	}

	/// <summary>
	/// The tutorial path skips the gem check. On success, the hide callback looks up the slot with
	/// the matching Index (falling back to the first slot), starts CompleteResearchAfterRush and
	/// clears itself so later hides don't repeat it. On failure the popup stays open.
	/// </summary>
	private void  TutorialRushResearch ( int slotIndex )
	{
		Managers.Combo.TutorialRushResearch(slotIndex, delegate(RushComboResearchResponse response)
		{
			if (response.Response.Result)
			{
				_researchProgressPopup.setOnHide(delegate
				{
					ResearchSlot slot2 = ResearchSlots[0];
					ResearchSlot[] slots = ResearchSlots;
					foreach (ResearchSlot slot in slots)
					{
						if (slot.Index == slotIndex)
						{
							slot2 = slot;
							break;
						}
					}
					StartCoroutine(CompleteResearchAfterRush(slot2));
					_researchProgressPopup.setOnHide(null);
				});
				_researchProgressPopup.Hide();
			}
		});
	}

	private void  RushResearch ( int slotIndex )
	{
		int researchTimeLeft = Managers.Combo.GetResearchTimeLeft(slotIndex);
		// The cost comes from the time left. If HardCurrency is below it, no request is sent and
		// the gem prompt is shown instead.
		int finishNowCost = Managers.Store.GetFinishNowCost(researchTimeLeft);
		if (Managers.Player.HardCurrency >= finishNowCost)
		{
			Managers.Combo.RushResearch(slotIndex, delegate(RushComboResearchResponse response)
			{
				if (response.Response.Result)
				{
					_researchProgressPopup.setOnHide(delegate
					{
						ResearchSlot slot2 = ResearchSlots[0];
						ResearchSlot[] slots = ResearchSlots;
						foreach (ResearchSlot slot in slots)
						{
							if (slot.Index == slotIndex)
							{
								slot2 = slot;
								break;
							}
						}
						StartCoroutine(CompleteResearchAfterRush(slot2));
						_researchProgressPopup.setOnHide(null);
					});
				}
				// Unlike the tutorial path, the progress popup hides whether or not the rush
				// succeeds; the slot is completed only on success.
				_researchProgressPopup.Hide();
			});
		}
		else
		{
			CallToActionPopup popup = Managers.Popup.Load<CallToActionPopup>(null);
			popup.Init("Not Enough Gems", "Get more gems to finish this research.", "Get Gems", null, "HardCurrencyIconLarge", false);
			// The shop is opened from the hide callback, so it appears only after the gem prompt
			// has closed.
			popup.setOnAction(delegate(CallToActionPopup x)
			{
				popup.setOnHide(delegate
					{
						Managers.Popup.Shop(2, "shop", "home_screen").Show();
					});
			});
			popup.Show();
			// The progress popup is hidden and then handed to ShowOrQueue after the gem prompt's
			// Show.
			_researchProgressPopup.Hide();
			_researchProgressPopup.ShowOrQueue();
		}
	}

	private System.Collections.IEnumerator  CompleteResearchAfterRush ( ResearchSlot slot )
	{
		// Touch stays off through the 1s pause so the refreshed slot is seen before the door
		// opens; it is turned back on before CompleteResearch, which turns it off while it works.
		touchEnabled = false;
		slot.Refresh();
		yield return new UnityEngine.WaitForSeconds(1f);
		touchEnabled = true;
		CompleteResearch(slot);
	}

	private void  OnStartResearch ( ResearchPopup popup, int Card1ID, int Card2ID, int Index )
	{
		// Touch stays off until the server answers.
		touchEnabled = false;
		UnityEngine.Debug.Log("************OnStartResearch:" + Index);
		Managers.Combo.StartResearch(Card1ID, Card2ID, Index, delegate(ResearchComboResponse response)
		{
			touchEnabled = true;
			if (response.Response.Result)
			{
				// Only the slot whose Index matches is refreshed, and its door closes only if the
				// refreshed status is inProgress.
				for (int i = 0; i < ResearchSlots.Length; i++)
				{
					if (ResearchSlots[i].Index == Index)
					{
						ResearchSlots[i].Refresh();
						if (ResearchSlots[i].Status == ResearchSlot.ResearchStatus.inProgress)
						{
							ResearchSlots[i].CloseDoor(null);
							if (Managers.Tutorial.IsActive)
							{
								// In a tutorial, touch is switched off again after
								// "researchStarted" and stays off until another path, such as
								// StartResearchTutorialPart2, turns it back on.
								touchEnabled = false;
								Managers.Tutorial.EventTriggered("researchStarted", null);
							}
						}
					}
				}
			}
		});
	}

	private void  CompleteResearch ( ResearchSlot slot )
	{
		// The combo is read before the server call because the completion popup needs it
		// afterwards; null means nothing is researched there, and the method returns without
		// touching input.
		CardBabies.Data.Combo combo = Managers.Combo.GetResearchedCombo(slot.Index);
		if (combo == null)
		{
			UnityEngine.Debug.LogWarning("CompleteResearch called on empty");
			return;
		}
		touchEnabled = false;
		LoadingPopup loading = Managers.Popup.Loading("Processing...", null, null);
		Managers.Combo.CompleteResearch(slot.Index, delegate(CompleteResearchResponse response)
		{
			Managers.Audio.PlaySound("Research/cardbabies_finish_research");
			// The sound and the door run whatever the result. The loading popup hides and touch
			// returns only once the door animation calls back, and the popup and achievement count
			// come only on success.
			slot.OpenDoor(delegate
			{
				loading.Hide();
				touchEnabled = true;
				if (response.Response.Result)
				{
					showResearchCompletePopup(new ServiceComboCardData(combo, response.NewComboStats), slot);
					Managers.Achievement.recordComboResearch(Managers.Combo.ResearchedComboCount);
				}
			});
		});
	}

	private void  showResearchCompletePopup ( ServiceComboCardData combo, ResearchSlot slot )
	{
		ResearchCompletePopup popup = Managers.Popup.Load<ResearchCompletePopup>(ResearchCompletePopupPrefab).Init(combo, slot.Index);
		popup.setOnShow(delegate
		{
			// Every slot is refreshed once the popup shows, so the screen behind it already
			// reflects the collected research.
			for (int i = 0; i < ResearchSlots.Length; i++)
			{
				ResearchSlots[i].Refresh();
			}
		});
		popup.setOnHide(delegate
		{
			if (Managers.Tutorial.IsActive)
			{
				Managers.Tutorial.EventTriggered("researchFinished", null);
			}
		});
		popup.Show();
	}
}
