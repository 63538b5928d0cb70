/*
 * Drives the tutorial, starter pack and upgrade card flows on a booted game. The tutorial's
 * Resources prefabs and the UI views are built in code with TestPrefabs' Prefab and Part. Steps
 * advance through Managers.Tutorial.EventTriggered, whose result the tests read as whether the
 * event matched the current step. Completion is stored in PlayerPrefs under TutorialComplete_1,
 * and the same events are refused after that.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestPrefabs;

// The tutorial jobs: steps from the tutorial data file, the starter pack, the skip and the free upgrade card.
public partial class AccountTests
{
	[Fact]
	public void Tutorial_EventsAdvanceTheStepsFromTheDataFileToCompletion()
	{
		GameHost.Boot();
		// The prefabs are registered before the first event, since reaching a step builds its
		// views from Resources.
		TutorialPrefabs();
		// The tutorial on, as for a new install (the stand-in's user data has it off).
		Flag(() => Managers.Player.TutorialSetting = 0, "tutorial", 0);
		GameObject play = new GameObject("PlayButton");
		play.AddComponent<BoxCollider>();
		// Registered so the step targeting PlayButton can find it; the highlight's TargetName is
		// checked against this name.
		Managers.Tutorial.SetHighlightable(play);
		Assert.True(Managers.Tutorial.EventTriggered("sceneOpen", "HomeScreen"));
		// A few frames let the step build its highlight before it is looked up.
		GameHost.Run(5);
		TutorialHighlightView highlight = Object.FindObjectOfType<TutorialHighlightView>();
		Assert.Equal("PlayButton", highlight.TargetName);
		Assert.True(highlight.Arrow.activeSelf);
		// An event that is not the current step is refused and does not advance the tutorial.
		Assert.False(Managers.Tutorial.EventTriggered("nameEntered"));
		highlight.OnClick();
		GameHost.RunUntil(() => !Managers.Tutorial.IsActive, "tutorial not ended");
		// Unity's bool conversion is false for a destroyed object, so this shows the highlight was
		// torn down with the tutorial.
		Assert.False(highlight);
		Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete_1"));
		Assert.False(Managers.Tutorial.EventTriggered("sceneOpen", "HomeScreen"));
		Assert.Equal(0, UnityEngine.Debug.ExceptionCount);
	}

	[Fact]
	public void LeaderSkip_SendsTheStarterPackTheTutorialFlagAndSkipTutorial()
	{
		GameHost.Boot();
		Flag(() => Managers.Player.TutorialSetting = 0, "tutorial", 0);
		// The pack id is read from the second starter pack in the init reply; the form check
		// expects it to be 2.
		int pack = Managers.Initialization.LastResponse.StarterPacks[1].PackID;
		SetTutorialPackResponse r = GameHost.Call<SetTutorialPackResponse>(cb => Managers.Player.SetTutorialStarterPack(pack, cb));
		Assert.True(r.Response.Result);
		Assert.Equal("2", GameHost.Server.LastForm("selectStarterPack")["pack_id"]);
		// Switching the tutorial off and skipping must send skipTutorial once and mark tutorial 1
		// complete.
		Flag(() => { Managers.Player.TutorialSetting = 1; Managers.Player.SkipTutorial(null); }, "tutorial", 1);
		GameHost.RunUntil(() => GameHost.Sent("skipTutorial") == 1, "skipTutorial not sent");
		Assert.True(Managers.Tutorial.IsTutorialComplete(1));
		Assert.False(Managers.Tutorial.EventTriggered("sceneOpen", "HomeScreen"));
	}

	[Fact]
	public void LeaderSelect_TheChosenStarterPacksLeaderBecomesTheDeckAndStartingCommander()
	{
		GameHost.Boot();
		// Picks leader 1 and then leader 0, so the second pass shows that a later choice replaces
		// the earlier one.
		foreach (int pick in new[] { 1, 0 })
		{
			LeaderSelectView view = Object.Instantiate(Prefab<LeaderSelectView>(v =>
			{
				// Each leader carries the Graphics children Portrait, Frame and NameFrame/Name
				// that the view reads.
				v.Leaders = Enumerable.Range(0, 2).Select(i => Part<tk2dUIItem>(v, "Leader" + i)).Select(leader =>
				{
					Transform graphics = Part<Transform>(leader, "Graphics");
					Part<tk2dSprite>(graphics, "Portrait"); Part<tk2dSprite>(graphics, "Frame"); Part<TMPro.TextMeshPro>(Part<Transform>(graphics, "NameFrame"), "Name");
					return leader.gameObject;
				}).ToList();
				v.OKButton = Part<tk2dUIItem>(v, "OK").gameObject;
				v.SkipButton = Part<tk2dUIItem>(v, "Skip").gameObject;
			})).GetComponent<LeaderSelectView>();
			// Cleared each pass so the wait below can only end on this pick's commander.
			PlayerPrefs.DeleteKey("starting_commander");
			view.SelectLeader(view.Leaders[pick].GetComponent<tk2dUIItem>());
			view.ConfirmAndClose(view.OKButton.GetComponent<tk2dUIItem>());
			GameHost.RunUntil(() => Managers.Deck.GetStartingCommanderID() != 0, "no starting commander");
			// Leader index i maps to pack id i+1 and commander card 1001+i; pick 1 sends pack 2
			// and yields commander 1002.
			Assert.Equal((pick + 1).ToString(), GameHost.Server.LastForm("selectStarterPack")["pack_id"]);
			Assert.Equal(1001 + pick, Managers.Deck.CurrentDeckCommander.CardID);
			Assert.Equal(1001 + pick, Managers.Deck.GetStartingCommanderID());
		}
	}

	[Fact]
	public void TutorialGiveUpgradeCard_SendsItAndTheNewCardJoinsTheInventory()
	{
		GameHost.Boot();
		TutorialGiveUpgradeCardResponse r = GameHost.Call<TutorialGiveUpgradeCardResponse>(cb => Managers.Deck.TutorialGiveUpgradeCard(cb));
		// The reply lists the granted card IDs, here only 7, which then appears as deck entry 11.
		Assert.Equal(new[] { 7 }, r.cards);
		Assert.Equal(7, Managers.Deck.GetCard(11).CardID);
	}

	// The tutorial's prefabs as the game ships them under Resources/Prefabs/Tutorial, with their inspector references.
	static void TutorialPrefabs()
	{
		// The container gets a collider and a sliced sprite, and the highlight a collider and a
		// drag item, so these components are present when the views are built.
		Resources.Provide("Prefabs/Tutorial/TutorialContainer", Prefab<tk2dUIItem>(c => { c.gameObject.AddComponent<BoxCollider>(); c.gameObject.AddComponent<tk2dSlicedSprite>(); }));
		Resources.Provide("Prefabs/Tutorial/Message", Prefab<TutorialMessageView>(v => { }));
		Resources.Provide("Prefabs/Tutorial/TutorialHighlight", Prefab<TutorialHighlightView>(v =>
		{
			// Added only when absent, so a collider that arrives with the view is not doubled.
			if (!v.GetComponent<BoxCollider>()) v.gameObject.AddComponent<BoxCollider>();
			v.gameObject.AddComponent<tk2dUIDragItem>();
			v.Arrow = Part<Transform>(v, "Arrow").gameObject;
		}));
	}
}
