/*
 * Loads the combo recipe list at startup and answers queries about it, alongside the player's
 * owned combos and combo research. Startup broadcasts a loading message and runs LoadData as a
 * coroutine, which builds the data provider, caches every combo and marks the manager Started one
 * frame later. OnAPIResponse replaces the owned-combo list and the research-time table when a
 * response carries them. Research state is not stored here: research queries scan the player's
 * task list for research-type tasks, matched by slot or by card pair. Recipe matching treats the
 * two ingredient cards as unordered.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

using CardBabies.Data;

[AddComponentMenu("Tyrant/Managers/Combo Manager")]
public class ComboManager : GameManager {

	#region Properties
	/// <summary>
	/// Null until LoadData runs, so lookups below give null or empty results before loading
	/// finishes.
	/// </summary>
	List<Combo> _Combos = null;
	List<ServiceComboCardData> _ComboInventory;
	StaticDataProvider<Combo, ComboMapper> _ComboDS = null;
	public int ComboCount { get; private set; }
	public int ResearchedComboCount { get; private set; }
	Dictionary<int, int> ResearchTimes;
	#endregion

	public override void Startup() {
		Messenger<string>.Broadcast("LOADING_EVENT", "Loading combo data...");
		StartCoroutine(LoadData(AbstractManagers.Data.GetData("combos"), OnDataLoaded));
	}

	/// <summary>
	/// Conform to the new TManager abstract
	/// </summary>
	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	IEnumerator LoadData(string comboData, Action callback) {
		Debug.Log("combo data starting to load...");
        _ComboDS = new StaticDataProvider<Combo, ComboMapper>(comboData);
		// A null result from SelectAll becomes an empty list, so ComboCount is 0 rather than
		// throwing.
		_Combos = _ComboDS.SelectAll() ?? new List<Combo>();

		ComboCount = _Combos.Count;
		Debug.Log(_Combos.Count + " combos loaded");

		// Waits one frame before the callback, so Started is set no earlier than the next frame.
		yield return 0;

		callback();
	}

	void OnDataLoaded() {
		Debug.Log("combos loaded");
		_status = TManagerStatus.Started;
	}
	#region API interface
	/// <summary>
	/// Processes API JSON response and updates player data
	/// </summary>
	public override void OnAPIResponse(JSONObject json) {
		if (json.HasField("user_combos")) {
			UpdateComboInventory(json.ToJSONList<ServiceComboCardData>("user_combos"));
		}

		if (json.HasField("research_times")) {
			// Rebuilt on every response that has research_times, so the latest table replaces the
			// old one; keys that don't parse as int are skipped and values default to 0.
			ResearchTimes = new Dictionary<int, int>();
			foreach (var item in json.GetField("research_times").list) {
				int researchTime;
				if (int.TryParse(item.Key, out researchTime)) {
					ResearchTimes.Add(researchTime, JSONUtils.OwnToJSONInt(item, 0));
				}
			}
		}
	}

	#endregion

	#region Combo Management
	public List<Combo> GetAllCombos() {
		return _Combos ?? new List<Combo>();
	}
	/// <summary>
	/// Returns null before data loads but an empty list when loaded with no match, so callers must
	/// handle both.
	/// </summary>
	public List<Combo> GetCombosByResultCardID(int cardID) {
		if (_Combos == null)
			return null;

		List<Combo> Combos = new List<Combo>();
        foreach (Combo C in _Combos) {
            if (cardID == C.resultCardID) {
				Combos.Add(C);
            }
        }
        return Combos;
	}

	public List<Combo> GetCombosByComboCardID(int cardID) {
		if (_Combos == null)
			return null;

		List<Combo> Combos = new List<Combo>();
        foreach (Combo C in _Combos) {
            if (cardID == C.comboCard1ID ||
				cardID == C.comboCard2ID) {
				Combos.Add(C);
            }
        }
        return Combos;
	}

	/// <summary>
	/// Order-independent: IDs (5, 9) match a recipe stored as 9 and 5; the first match in load
	/// order is returned.
	/// </summary>
	public Combo GetComboResult(int card1ID, int card2ID) {
		if (_Combos == null)
			return null;

		foreach (Combo C in _Combos) {
			if ((card1ID == C.comboCard1ID && card2ID == C.comboCard2ID) ||
				(card1ID == C.comboCard2ID && card2ID == C.comboCard1ID)) {
				return C;
			}
		}
        return null;
	}

	public void UpdateComboInventory(List<ServiceComboCardData> combos) {
		// A null list becomes empty, making ResearchedComboCount 0; listeners are then told the
		// inventory changed.
		_ComboInventory = combos ?? new List<ServiceComboCardData>();
		ResearchedComboCount = _ComboInventory.Count;
		Messenger.Broadcast("COMBO_INVENTORY_UPDATED");
	}

	/// <summary>
	/// Owned only if an inventory entry has the same result card and the same ingredient pair in
	/// either order; the same result reached from other ingredients does not count.
	/// </summary>
	public bool IsComboInInventory(Combo combo) {
		if (_ComboInventory == null)
			return false;

		foreach (ServiceComboCardData c in _ComboInventory) {
			if (c.CardID == combo.resultCardID) {
				if ((c.ComboCard1ID == combo.comboCard1ID && c.ComboCard2ID == combo.comboCard2ID) ||
					(c.ComboCard1ID == combo.comboCard2ID && c.ComboCard2ID == combo.comboCard1ID)) {
					return true;
				}
			}
		}
		return false;
	}
	public bool IsComboAvailable(int card1ID, int card2ID) {
		return GetComboResult(card1ID, card2ID) != null;
	}

	/// <summary>
	/// Return if a combo recipe has been learned
	/// </summary>
	/// <returns><c>true</c> if is combo recipe learned the specified card1ID card2ID; otherwise, <c>false</c>.</returns>
	/// <param name="card1ID">First card ID.</param>
	/// <param name="card2ID">Second card ID.</param>
	public bool IsComboLearned(int card1ID, int card2ID) {
		Combo combo = GetComboResult(card1ID, card2ID);
		if (combo == null)
			return false;
		// Counts both owned recipes and those currently under research.
		return IsComboInInventory(combo) || IsResearchingCombo(combo);
	}

	/// <summary>
	/// Gets the currently researched combos
	/// </summary>
	/// <returns>The dictionary whose key is the research slot index and value is the researched combo</returns>
	public Dictionary<int, Combo> GetResearchedCombos () {
		// Keyed by Slot, so two research tasks sharing a Slot would make Add throw. The
		// value is null when a task's cards match no recipe.
		var combos = new Dictionary<int, Combo>();
		if (AbstractManagers.IsReady) {
			foreach (var item in Managers.Player.taskData) {
				if (item.Type == ServiceUserTaskData.TYPE_RESEARCH) {
					combos.Add(item.Slot, GetComboResult(item.TaskID1, item.TaskID2));
				}
			}
		}
		return combos;
	}

	/// <summary>
	/// Gives null when no research task uses the slot or the task's cards match no recipe; unlike
	/// GetResearchedCombos it does not check AbstractManagers.IsReady.
	/// </summary>
	public Combo GetResearchedCombo(int slotIndex) {
		foreach (var item in Managers.Player.taskData) {
			if (item.Type == ServiceUserTaskData.TYPE_RESEARCH && item.Slot == slotIndex)
				return GetComboResult(item.TaskID1, item.TaskID2);
		}
		return null;
	}

	public int GetResearchTimeLeft (int slotIndex) {
		int ret = 0;
		foreach (var item in Managers.Player.taskData) {
			if (item.Type == ServiceUserTaskData.TYPE_RESEARCH && item.Slot == slotIndex) {
				// Seconds from the game clock to the task's end: EndTime 1000 with clock 940 gives
				// 60; finished tasks are clamped to 0, as is a slot with no task.
				ret = (int) (item.EndTime - AbstractManagers.GameTime.seconds);
				break;
			}
		}
		return ret > 0 ? ret : 0;
	}
	public bool IsResearchingCombo(Combo combo) {
		foreach (var item in Managers.Player.taskData) {
			if (item.Type == ServiceUserTaskData.TYPE_RESEARCH) {
				if ((item.TaskID1 == combo.comboCard1ID && item.TaskID2== combo.comboCard2ID) ||
					(item.TaskID1 == combo.comboCard2ID && item.TaskID2 == combo.comboCard1ID)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Max slots minus research tasks: 3 slots with 1 task gives 2.
	/// </summary>
	public int ResearchSlotsAvailable() {
		return Managers.Player.MaxResearchSlots -
			Managers.Player.taskData.Where(x => x.Type == ServiceUserTaskData.TYPE_RESEARCH).Count();
	}

	public bool IsResearchAvailable(Combo combo) {
		return !IsComboInInventory(combo) && !IsResearchingCombo(combo);
	}

	public bool IsResearchAvailable() {
		foreach (var item in _Combos) {
			if (IsResearchAvailable(item))
				return true;
		}
		return false;
	}

	public float GetResearchTime(Combo combo) {
		// Averages the two rarities rounding up: rarities 2 and 3 give ceil(2.5) = 3, while 2 and
		// 2 give 2.
		var rarity = Mathf.CeilToInt((Managers.Card.getCardRarity(combo.comboCard1ID) +
			Managers.Card.getCardRarity(combo.comboCard2ID)) * 0.5f);
		int researchTime;
		// Falls back to 3600 when the table has no entry for that rarity.
		if (!ResearchTimes.TryGetValue(rarity, out researchTime))
			researchTime = 3600;
		return researchTime;
	}
	#endregion

	#region API Service Calls
	public void StartResearch(int Card1ID, int Card2ID, int SlotIndex, Action<ResearchComboResponse> callback) {
		StartCoroutine(Service.ResearchCombo(Card1ID, Card2ID, SlotIndex, callback));
	}
	public void CompleteResearch(int slotIndex, Action<CompleteResearchResponse> callback) {
		// Finds the task Index of the first research task in the slot; with none, no request is
		// sent and the callback is never invoked.
		var researchTaskID = -1;
		foreach (ServiceUserTaskData taskData in Managers.Player.taskData) {
			if (taskData.Type == ServiceUserTaskData.TYPE_RESEARCH && taskData.Slot == slotIndex) {
				researchTaskID = taskData.Index;
				break;
			}
		}

		if (researchTaskID != -1)
			StartCoroutine(Service.CompleteResearch(researchTaskID, callback));
	}
	/// <summary>
	/// Same slot-to-task lookup as CompleteResearch, calling the tutorial rush service instead.
	/// </summary>
	public void TutorialRushResearch(int slotIndex, Action<RushComboResearchResponse> callback) {
		var researchTaskID = -1;
		foreach (ServiceUserTaskData taskData in Managers.Player.taskData) {
			if (taskData.Type == ServiceUserTaskData.TYPE_RESEARCH && taskData.Slot == slotIndex) {
				researchTaskID = taskData.Index;
				break;
			}
		}

		if (researchTaskID != -1)
			StartCoroutine(Service.TutorialRushResearch(researchTaskID, callback));
	}
	/// <summary>
	/// Same slot-to-task lookup, calling the regular rush service.
	/// </summary>
	public void RushResearch(int slotIndex, Action<RushComboResearchResponse> callback) {
		var researchTaskID = -1;
		foreach (ServiceUserTaskData taskData in Managers.Player.taskData) {
			if (taskData.Type == ServiceUserTaskData.TYPE_RESEARCH && taskData.Slot == slotIndex) {
				researchTaskID = taskData.Index;
				break;
			}
		}

		if (researchTaskID != -1)
			StartCoroutine(Service.RushResearch(researchTaskID, callback));
	}
	#endregion
}
