using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static DorvaDex.AbstractManagers;
using DorvaDex.Data;
using CardBabies.Data;

/// <summary>
/// Drives step-by-step tutorials from the "tutorial" data; only tutorials not yet finished are
/// kept, and progress lives in memory until a tutorial completes.
/// </summary>
public class TutorialManager : GameManager
{
	public enum Stage { TESTBED_INTRO, TESTBED_ADVANCED }
	private const bool IS_TUTORIAL_ACTIVE = true;

	private Dictionary<int, Tutorial>	_Tutorials;
	private Dictionary<int, int>		_TutorialProgress;

	/* TUTORIAL OBJECTS AND STATE */

	private GameObject				Container;
	private bool					ContainerIsActive;
	private TutorialMessageView		MessageView;
	private int						ActiveTutorialID;
	private int						ActiveTutorialStep;

	/* PUBLIC */

	public bool IsActive {
		get { return ActiveTutorialID > 0; }
	}

	/* MANAGER METHODS */

	public override void Startup() {
		StartCoroutine(LoadData(Data.GetData("tutorial")));
		_status = TManagerStatus.Started;
	}
	
	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}
	
	IEnumerator LoadData(string data) {
		var tutorials = new StaticDataProvider<Tutorial, TutorialMapper>(data).SelectAll();

		_Tutorials = new Dictionary<int, Tutorial>();
		_TutorialProgress = new Dictionary<int, int>();

		yield return null;

		// We "lose" the tutorial steps/data when we come back that are already done

		foreach (Tutorial t in tutorials) {
			// Finished tutorials are never added, so their steps can't be triggered again.
			if (IsTutorialComplete(t.ID)) continue;
			_Tutorials.Add(t.ID, t);
			_TutorialProgress.Add(t.ID, 0);
		}
		
		yield return null;
		
		_status = TManagerStatus.Started;
	}
	
	private void OnLevelWasLoaded() {
		if (_status != TManagerStatus.Started) return;
		Deactivate();
		EventTriggered("sceneOpen", SceneManager.GetActiveScene().name);
	}
	
	/*
	**	The most important function of this manager:
	**
	**	A trigger condition can have any combination of:
	**	{ name: value, name: value, ... }
	**
	**	Certain values have special meanings built into this system:
	**	{ Scene: name }		Any time OnLevelWasLoaded() is called
	**	{ Event: name }		Any time something calls EventTriggered() with the same name
	**  { Value: value }	Most commonly used in beta to represent a touch event
	*/

	private bool TriggerMatch(TutorialTrigger t, string eventName, string eventValue) {
		// A step without a trigger matches any event.
		if (t is TutorialTrigger == false) return true; // Default setting is a normal step, no trigger checks
		if (t.Scene != null) if (t.Scene != SceneManager.GetActiveScene().name) return false;
		if (t.Event != null) if (t.Event != eventName) return false;
		if (t.Value != null) if (t.Value != eventValue) return false;
		return true;
	}
	
	public bool EventTriggered(string name, string value = null) {
		// A TutorialSetting of 1 turns off all tutorial events; IsTutorialComplete also counts
		// every tutorial as done in that case.
		if (Managers.Player.TutorialSetting == 1) return false;
		bool found = false;
		Debug.Log("Tutorial Event: " + name + " " + value);
		TutorialTrigger TT = null;
		foreach (Tutorial T in _Tutorials.Values) { // Iterate through all active tutorials
			// While a tutorial is running, other tutorials are skipped, except for the completion
			// event, so one tutorial can start from another finishing.
			if (IsActive) if (T.ID != ActiveTutorialID) if (name != "turorialComplete") continue; // Only check the active tut if there is one, but also don't exclude tut complete message
			// The stored progress is the index of the next step; a completed tutorial is removed
			// from both dictionaries, so this index stays in range.
			TT = T.Steps[_TutorialProgress[T.ID]].Trigger;	// Get the trigger for the next step of this tutorial
			if (TriggerMatch(TT, name, value)) {			// Check if the trigger matches the event provided by the event CALL
				trackTutorialAction(T);
				ActiveTutorialStep = _TutorialProgress[T.ID];
				StartCoroutine(ShowStep(T.ID, ActiveTutorialStep)); // Given step data, build layout for tutorial step
				// The loop stops at the first match, so one event advances at most one tutorial.
				found = true;								// Only do this for once, currently...
				break;
			}
		}
		return found;
	}

	private void trackTutorialAction(Tutorial tutorial) {
		var currentStep = _TutorialProgress[tutorial.ID];
		var stepInfo = tutorial.Steps[currentStep];

		// Steps without both a tracking step and a description send no analytics event.
		if (stepInfo.TrackingStep == string.Empty || stepInfo.TrackingDescription == string.Empty) {
			return;
		}

		var analyticsData = new Dictionary<string, object>(4) {
			{ "tutorial_type", tutorial.Name },
			{ "is_final", stepInfo.TrackingFinal },
			{ "description", stepInfo.TrackingDescription },
			{ "step_number", stepInfo.TrackingStep }
		};

		Managers.Analytics.SendBasicEvent("tutorial_step_ends", analyticsData);
	}
	
	IEnumerator CheckTrigger(string name, string value) {
		yield return null;
	}

	
	/* UI FUNCTIONS */
	
	private void Activate(int TutorialID) {
		ActiveTutorialID = TutorialID;
		// The container and message view are built once per activation; Deactivate destroys them,
		// and the next Activate builds them again.
		if (Container == null) {
			Container = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialContainer") );
			ContainerIsActive = false;
			MessageView = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/Message") ).GetComponent<TutorialMessageView>();
			MessageView.transform.SetParent(Container.transform);
			MessageView.transform.localPosition = Vector3.zero;
			Container.GetComponent<tk2dUIItem>().OnClick += delegate() {
				// Taps count only after the fade-in sequence has finished, so taps during a fade
				// are ignored.
				if (ContainerIsActive) EventTriggered("tap");
			};
			Messenger.Broadcast("TUTORIAL_ACTIVATED");
		}
	}
	
	private void Deactivate(int TutorialID = 0) {
		// Given an ID, this only closes that tutorial; 0 closes whatever is active.
		if (TutorialID > 0) if (TutorialID != ActiveTutorialID) return;
		ActiveTutorialID = 0;
		if (Container is GameObject) {
			Destroy(Container);
			Container = null;
			Messenger.Broadcast("TUTORIAL_DEACTIVATED");
		}
	}
	
	IEnumerator ShowStep(int TutorialID, int StepIndex) {
		Activate(TutorialID);
		// Progress moves ahead before the yield, so a handler that runs during the frame can set a
		// different next step.
		_TutorialProgress[TutorialID] = StepIndex+1; // Move ahead a step immediately (can override from event handler)
		
		yield return null; // Enough time for variables above to be changed by event handler
		
		ContainerFadeOut();
		
		if (MessageView.IsVisible) MessageView.HideMessage();

		Debug.Log("Tutorial #" + TutorialID + " Step " + (StepIndex+1) + "/" + _Tutorials[TutorialID].Steps.Count);
		TutorialStep step = _Tutorials[TutorialID].Steps[StepIndex];
		if (step.Unhighlights is List<string>) {
			foreach (string targetName in step.Unhighlights) {
				if (targetName == "all") { ClearAllHighlights(); break; }
				ClearHighlight(targetName);
			}
		}
		ClearArrows();

		/* HIGHLIGHTS */
		float delay = 0f; // highlight delay is needed to pass to another coroutine, like the drag hint so it starts after highlights are visible
		if (step.Highlights is List<TutorialHighlight>) {
			foreach (TutorialHighlight th in step.Highlights) {
				delay = Mathf.Max(th.Delay, delay);
				StartCoroutine(ShowHighlight(th));
			}
		}
		if (step.Arrows is List<TutorialArrow>) {
			foreach (TutorialArrow arrow in step.Arrows) {
				delay = Mathf.Max(arrow.Delay, delay);
				StartCoroutine(ShowArrow(arrow));
			}
		}

		/* MESSAGE */
		if (step.Message is TutorialMessage) ShowMessage(step.Message);

		/* ACTION */

		if (step.Action is TutorialAction) {
			// The drag hint looks up highlight views, so it has to wait until the delayed
			// highlights exist.
			if (step.Action.Name == "showDragHint") {
				yield return new WaitForSeconds(delay);
			}
			
			ShowAction(step.Action);
		}

		// If another event started a different step during this coroutine, this one stops here so
		// only the newest step can complete the tutorial.
		if (ActiveTutorialStep != StepIndex) yield break; // HACK, for some reason we're getting the wrong step count sometimes
		
		/* COMPLETE */
		
		if (_Tutorials[TutorialID].Steps.Count <= _TutorialProgress[TutorialID]) {
			StartCoroutine(CompleteTutorial(TutorialID));
		}
	}
	
	IEnumerator CompleteTutorial(int TutorialID) {
		Debug.Log("Tutorial #" + TutorialID + " Complete");
		_Tutorials.Remove(TutorialID);
		_TutorialProgress.Remove(TutorialID);
		// The PlayerPrefs flag is what IsTutorialComplete reads, so this tutorial is left out on
		// the next load.
		PlayerPrefs.SetInt("TutorialComplete_" + TutorialID, 1);
		// Fired after removal so the finished tutorial can't match its own completion event, while
		// others may start from it.
		EventTriggered("turorialComplete", TutorialID.ToString());
		ContainerFadeOut();
		yield return new WaitForSeconds(0.5f);
		Deactivate(TutorialID);
	}

	private void ShowMessage(TutorialMessage message) {
		ContainerFadeIn(message.Delay, true);
		MessageView.ShowMessage(message);
	}
	
	/* ACTIONS:
	**	showDragHint { dragObject: objectName, destinationObject: objectName, closeOnAction: 0/1 }
	*/

	private void ShowAction(TutorialAction action) {
		GameObject go = null;
		
		switch (action.Name) {
		case "selectLeader":
			ContainerFadeIn(0, true);
			go = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/LeaderSelect"));
			go.transform.SetParent(Container.transform, false);
			go.GetComponent<LeaderSelectView>().Show();
			break;
		case "enterName":
			ContainerFadeIn(0, true);
			// Asks for a name only while it is empty or still the default; otherwise the step
			// moves on at once.
			if (Managers.Player.PlayerName == string.Empty || Managers.Player.PlayerName == "Player") {
				go = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/NameInput"));
				go.transform.SetParent(Container.transform, false);
				go.GetComponent<NameInputView>().Show();
			}
			else {
				EventTriggered("nameEntered");
			}
			break;
		case "startMission":
			Managers.Mission.StartMission(int.Parse(action.Args["missionId"]), delegate(StartMissionResponse x) {
				if (x.Response.Result == true) {
					Managers.Screen.NavigateTo(TScreen.Combat);
				}
				else {
					// Cancel tutorial if mission start fails
					Deactivate();
				}
			});
			break;
		case "showDragHint":
			TutorialHighlightView dragObject = null;
			TutorialHighlightView destinationObject = null;
			
			foreach (TutorialHighlightView so in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
				// A tag match takes priority over the name match for the dragged object.
				if (action.Args.ContainsKey("dragObjectTag") && so.tag == action.Args["dragObjectTag"]) {
					dragObject = so;
				}
				else if (so.TargetName == action.Args["dragObject"]) {
					dragObject = so;
				}
				
				if (so.TargetName == action.Args["destinationObject"]) {
					destinationObject = so;
				}
			}
			if (dragObject is TutorialHighlightView && destinationObject is TutorialHighlightView) {
				go = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/DragHint"));
				go.transform.SetParent(Container.transform, false);
				go.GetComponent<DragHintView>().Show(dragObject, destinationObject, action.Args["closeOnAction"]);
			}
			break;
		case "showIPIntro":
			ContainerFadeIn(0, true);
			go = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/IPIntro"));
			go.transform.SetParent(Container.transform, false);
			go.GetComponent<IPIntroView>().SetIP(action.Args["ip"]);
			go.GetComponent<IPIntroView>().Show(3);
			break;
		default:
			// Unknown action names are broadcast so other systems can handle them.
			Messenger<TutorialAction>.Broadcast("TUTORIAL_ACTION", action);
			break;
		}
	}
	
	/* HIGHLIGHT FUNCTIONS */

	private void ClearHighlight(string targetName) {
		foreach (TutorialHighlightView thv in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
			if (thv.TargetName == targetName) Destroy(thv.gameObject);
		}
	}

	private void ClearAllHighlights() {
		foreach (TutorialHighlightView thv in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
			Destroy(thv.gameObject);
		}
	}

	IEnumerator ShowHighlight(TutorialHighlight th) {
		ContainerFadeIn(th.Delay, th.ShowHighlight);
		
		yield return new WaitForSeconds(th.Delay);
		TutorialHighlightView obj = null;
		foreach (TutorialHighlightView highlight in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
			if (highlight.TargetName == th.Name) {
				obj = highlight;
				break;
			}
		}
		// With no tag given, the default "Highlight" tag set by SetHighlightable is used; with no
		// name, every object with that tag is highlighted.
		foreach (GameObject o in GameObject.FindGameObjectsWithTag(th.Tag == null ? "Highlight" : th.Tag)) {
			if (th.Name == null || th.Name == o.name) {
				// A view already made for this target is set up again instead of creating a second
				// one.
				if (obj == null || th.Name == null) {
					obj = Instantiate(Resources.Load<GameObject>("Prefabs/Tutorial/TutorialHighlight") ).GetComponent<TutorialHighlightView>();
					obj.Init(o, Container.transform, th.OnTap, th.OnDrag, th.DragTarget, th.Order, th.ShowHighlight);
				}
				else obj.Init(th.OnTap, th.OnDrag, th.DragTarget, th.Order, th.ShowHighlight);
			}
		}		
	}
	
	private void ClearArrows() {
		foreach (TutorialHighlightView thv in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
			thv.HideArrow();
		}
	}
	
	IEnumerator ShowArrow(TutorialArrow arrow) {
		ContainerFadeIn(arrow.Delay, arrow.ShowHighlight);
		yield return new WaitForSeconds(arrow.Delay);
		foreach (TutorialHighlightView highlight in FindObjectsOfType(typeof(TutorialHighlightView)) ) {
			if (highlight.TargetName == arrow.ObjectID) {
				highlight.ShowArrow(arrow.Position, arrow.OffsetX, arrow.OffsetY);
			}
		}
	}
	
	/* CONTAINER ANIMATION FUNCTIONS */

	private void ContainerFadeIn(float delay = 0, bool isVisible = true) {
		// The collider is turned on at once, so touches below are blocked even while a fade-in is
		// still delayed.
		Container.GetComponent<BoxCollider>().enabled = true; // Allows blocking lower layer touches, not sure if we want this in certain cases
		// Tweens already running on the sprite are stopped so a fade-in and a fade-out don't fight
		// over its color.
		Go.killAllTweensWithTarget(Container.GetComponent<tk2dSlicedSprite>());
		GoTweenChain sequence = new GoTweenChain();
		ContainerIsActive = false;
		sequence.setOnCompleteHandler(delegate(AbstractGoTween x) {
			ContainerIsActive = true;
		});
		
		sequence.autoRemoveOnComplete = true;
		// The delay is part of the chain, so ContainerIsActive becomes true only after the delay
		// and the fade have finished.
		if (delay > 0) sequence.appendDelay(delay);
		if (isVisible) { // We only use the "visible" argument when we want a clear background for an instruction
			GoTween tween = new GoTween(Container.GetComponent<tk2dSlicedSprite>(), 0.25f, new GoTweenConfig().colorProp("color", new Color(0,0,0,0.8f)).setEaseType(GoEaseType.QuadOut));
			sequence.append(tween);
		}
		sequence.play();
	}
	
	private void ContainerFadeOut(float delay = 0) {
		// Just hide it, actually remove before showing a new step
		ContainerIsActive = false;
		Container.GetComponent<BoxCollider>().enabled = false;
		Go.killAllTweensWithTarget(Container.GetComponent<tk2dSlicedSprite>());
		GoTweenChain sequence = new GoTweenChain();
		sequence.autoRemoveOnComplete = true;
		if (delay > 0) sequence.appendDelay(delay);
		GoTween tween = new GoTween(Container.GetComponent<tk2dSlicedSprite>(), 0.25f, new GoTweenConfig().colorProp("color", Color.clear).setEaseType(GoEaseType.QuadIn));
		sequence.append(tween);
		sequence.play();
	}

	
	/* GLOBAL HELPER FUNCTIONS */

	public void SetHighlightable(GameObject o) {
		o.tag = "Highlight";
	}
	
	// used to make sure last card played get highlighted
	public void SetLastCard(GameObject o) {
		GameObject[] lastCards = GameObject.FindGameObjectsWithTag("LastCard");
		foreach(var gameObj in lastCards) { gameObj.tag = "Untagged"; }
		o.tag = "LastCard";
	}
	public string FormattedMessage(string msg) {
		return msg.Replace("{PlayerName}", Managers.Player.PlayerName)
				  .Replace("{LeaderIP}", "Family Guy")
				  .Replace("{LeaderName}", "Peter");
	}
	
	public bool IsTutorialComplete(int TutorialID) {
		bool completed = PlayerPrefs.GetInt("TutorialComplete_" + TutorialID) > 0 || Managers.Player.TutorialSetting == 1;
		return completed;
	}

	public void AutoCompleteTutorial(int TutorialID) {
		// With a tutorial active, the container is faded and removed as well; otherwise only the
		// data and flag are updated.
		if (IsActive) {
			StartCoroutine(CompleteTutorial(TutorialID));
		}
		else {
			Debug.Log ("Tutorial #" + TutorialID + " Complete");
			_Tutorials.Remove (TutorialID);
			_TutorialProgress.Remove (TutorialID);
			PlayerPrefs.SetInt ("TutorialComplete_" + TutorialID, 1);
			EventTriggered ("turorialComplete", TutorialID.ToString());
		}
	}

	public void SetFirstCombatTutorialComplete() {
		PlayerPrefs.SetInt("first_combat_tutorial_complete", 1);
	}

	public bool IsFirstCombatTutorialComplete() {
		var preamTutorialComplete = 1 == PlayerPrefs.GetInt("first_combat_tutorial_complete", 0);
		return preamTutorialComplete;
	}
}
