/*
 * Holds the sort order and search text for a card scroller and raises OnChange with both whenever
 * either actually changes. Awake finds the modal mask, the sort menu panel and the search input
 * among its children by name. The sort buttons highlight the chosen button, update the order and
 * toggle the menu. Hiding the menu runs a quarter second later and hands touch back through
 * OnTouchEnabled.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


public class CardScrollerSearchBarView : MonoBehaviour
{
	public enum TSortOrder {
		Unsorted,
		Alpha,
		Attack,
		Defense
	}
	
	/// <summary>
	/// Handlers receive the sending view plus its current sort order and search text, with both
	/// values already updated.
	/// </summary>
	public delegate void ChangeHandler(CardScrollerSearchBarView searchBar, TSortOrder sortOrder, string searchText);
	
	public event ChangeHandler OnChange;

	public Button SortButton;
	
	public Transform SortMenuContainer;
	public Action OnTouchEnabled;
	public Action OnTouchDisabled;
	
	private GameObject modalMask;
	private GameObject sortMenu;
    private GameObject searchInputField;
	
	public TSortOrder sortOrder {
		get; private set;
	}
	
	public string searchText {
		get; private set;
	}

	void Awake()
	{
		// FindChild returns null for a missing child, so the .gameObject access throws if the
		// prefab lacks any of these names.
		this.modalMask = transform.FindChild("ModalMask").gameObject;
		this.sortMenu = transform.FindChild("SortMenuPanel").gameObject;
        this.searchInputField = transform.FindChild("SearchInputField").gameObject;
		
		this.sortOrder = TSortOrder.Unsorted;
		this.searchText = string.Empty;
		
		if (SortMenuContainer != null)
		{
			// Because worldPositionStays is true, both objects keep their on-screen placement
			// while moving under the container; the search input stays where it is.
			this.modalMask.transform.SetParent(SortMenuContainer, true);
			this.sortMenu.transform.SetParent(SortMenuContainer, true);
		}
	}
	
	private void TriggerChange() {
		if(OnChange != null) {
			OnChange(this, sortOrder, searchText);
		}
	}

	public void HideModal()
	{
		// Invoke looks the method up by its name string, so renaming HideSortMenu breaks this
		// without a compile error.
		Invoke("HideSortMenu", 0.25f);
	}

	public void ToggleSortMenuOpen()
	{
		if (this.sortMenu.gameObject.activeSelf)
		{
			Invoke("HideSortMenu", 0.25f);
		}
		else
		{
			// Touch is switched off before the mask and menu appear, and HideSortMenu is where
			// OnTouchEnabled restores it.
			if (OnTouchDisabled != null) {
				OnTouchDisabled();
			}

			this.SortButton.enabled = true;
			this.modalMask.SetActive(true);
			this.sortMenu.SetActive(true);
		}
	}


    private void HideSortMenu()
	{
		// Turn touch back On
		if (OnTouchEnabled != null)
		{
			OnTouchEnabled();
		}

        this.modalMask.SetActive(false);
        this.sortMenu.SetActive(false);
    }

	public void SortByAlpha()
	{
		// ColorBlock is a struct, so edits to this copy reach a button only when assigned back;
		// the same copy serves as white for the chosen button and clear for the others.
		var alphaButtonColors = sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors;
		
		alphaButtonColors.normalColor = Color.white;
		alphaButtonColors.highlightedColor = Color.white;
		sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors = alphaButtonColors;
		alphaButtonColors.normalColor = Color.clear;
		alphaButtonColors.highlightedColor = Color.clear;
		sortMenu.transform.FindChild("AttackButton").GetComponent<Button>().colors = alphaButtonColors;
		sortMenu.transform.FindChild("DefenseButton").GetComponent<Button>().colors = alphaButtonColors;
		
		
		// OnChange fires only when the order really changes, but the menu is toggled every time;
		// with the menu open, that schedules its hide.
		if(sortOrder != TSortOrder.Alpha) {
			sortOrder = TSortOrder.Alpha;
			TriggerChange();
		}
		ToggleSortMenuOpen();
	}
	
	public void SortByAttack()
	{
		// Every sort method takes its base block from the alphabetical button, so all three
		// buttons end up sharing that button's other color settings.
		var attackButtonColors = sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors;
		
		attackButtonColors.normalColor = Color.white;
		attackButtonColors.highlightedColor = Color.white;
		sortMenu.transform.FindChild("AttackButton").GetComponent<Button>().colors = attackButtonColors;
		
		attackButtonColors.normalColor = Color.clear;
		attackButtonColors.highlightedColor = Color.clear;
		sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors = attackButtonColors;
		sortMenu.transform.FindChild("DefenseButton").GetComponent<Button>().colors = attackButtonColors;
		

		if(sortOrder != TSortOrder.Attack) {
			sortOrder = TSortOrder.Attack;
			TriggerChange();
		}
		ToggleSortMenuOpen();
	}
	
	public void SortByDefense()
	{
		var defenseButtonColors = sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors;
		
		defenseButtonColors.normalColor = Color.white;
		defenseButtonColors.highlightedColor = Color.white;
		sortMenu.transform.FindChild("DefenseButton").GetComponent<Button>().colors = defenseButtonColors;
		
		defenseButtonColors.normalColor = Color.clear;
		defenseButtonColors.highlightedColor = Color.clear;
		sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors = defenseButtonColors;
		sortMenu.transform.FindChild("AttackButton").GetComponent<Button>().colors = defenseButtonColors;
		
		if(sortOrder != TSortOrder.Defense) {
			sortOrder = TSortOrder.Defense;
			TriggerChange();
		}
		ToggleSortMenuOpen();
	}
	
	public void SearchCards()
	{
		var input = searchInputField.GetComponent<InputField>();

		string newSearchText = input.text;
		// Comparing first means a repeated search with unchanged text raises no OnChange.
		if(searchText != newSearchText) {
			searchText = newSearchText;
			TriggerChange();
		}
	}
	
	public void ResetSearchAndSort() {
        // Does nothing while searchInputField is unset, which is the case before Awake runs.
        if (this.searchInputField == null)
        {
            return;
        }
        var input = searchInputField.GetComponent<InputField>();
        
        input.text = string.Empty;
        
        var alphaButtonColors = sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors;
        
        // Only normalColor is made transparent; highlightedColor stays as last set, and sortOrder
        // and searchText keep their values with no OnChange raised.
        alphaButtonColors.normalColor = new Color(1f,1f,1f,0f);
        sortMenu.transform.FindChild("AlphabeticalButton").GetComponent<Button>().colors = alphaButtonColors;
        
        alphaButtonColors = sortMenu.transform.FindChild("AttackButton").GetComponent<Button>().colors;
        
        alphaButtonColors.normalColor = new Color(1f,1f,1f,0f);
        sortMenu.transform.FindChild("AttackButton").GetComponent<Button>().colors = alphaButtonColors;
        
        alphaButtonColors = sortMenu.transform.FindChild("DefenseButton").GetComponent<Button>().colors;
        
        alphaButtonColors.normalColor = new Color(1f,1f,1f,0f);
        sortMenu.transform.FindChild("DefenseButton").GetComponent<Button>().colors = alphaButtonColors;
    }
}
