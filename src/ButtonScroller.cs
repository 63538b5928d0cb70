/*
 * Runs a horizontal carousel of buttons inside a ScrollRect. Initialize records each entry of
 * Buttons as a slot with its position, scale and alphas, destroys entries named TempButton, and
 * sizes the scroll content so that each remaining button gets one step of scrolling. OnScroll
 * turns the content offset into a blend between two neighbouring slots for each button. When a
 * drag ends, Update waits until the horizontal velocity falls below 100, then tweens the content
 * to the nearest step and turns inertia off until the tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ButtonScroller : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	public Transform ButtonsContainer;
	public Button[] Buttons;

	/// <summary>
	/// Scroll distance for one step: a quarter of the root width.
	/// </summary>
	private float proxyItemWidth;
	private List<Vector3> buttonPositions;
	private List<Vector3> buttonScales;
	private List<float> buttonAlphas;
	private List<float> buttonTextAlphas;
	private List<Button> buttons;
	private ScrollRect scrollRect;

	private bool needsToSnap;
	private bool isDragging;

	public void Initialize()
	{
		float width = ButtonsContainer.root.GetComponent<RectTransform>().sizeDelta.x;
		ButtonsContainer.GetComponent<RectTransform>().anchoredPosition = width * 0.3f * Vector3.right;
		proxyItemWidth = width * 0.25f;
		buttonPositions = new List<Vector3>();
		buttonScales = new List<Vector3>();
		buttonAlphas = new List<float>();
		buttonTextAlphas = new List<float>();
		buttons = new List<Button>();
		// Slots are recorded for every entry, TempButton included. OnScroll reads slot indices up
		// to buttons.Count + 1, so Buttons needs at least two more entries than the buttons kept.
		for (int i = 0; i < Buttons.Length; i++) {
			buttonPositions.Add(Buttons[i].GetComponent<RectTransform>().anchoredPosition);
			buttonScales.Add(Buttons[i].transform.localScale);
			buttonAlphas.Add(Buttons[i].GetComponent<CanvasGroup>().alpha);
			buttonTextAlphas.Add(Buttons[i].transform.FindChild("TextDisplay").GetComponent<CanvasGroup>().alpha);
			if (Buttons[i].name == "TempButton") {
				Buttons[i].transform.SetParent(null);
				GameObject.Destroy(Buttons[i].gameObject);
			} else {
				buttons.Add(Buttons[i]);
			}
		}
		scrollRect = GetComponent<ScrollRect>();
		// With a root width of 1000 and 5 buttons, the step is 250 and the content is 2000 wide,
		// which leaves 1000 of travel, or four steps.
		float contentWidth = proxyItemWidth * (buttons.Count - 1) + width;
		GetComponent<ScrollRect>().content.sizeDelta = new Vector2(contentWidth, 0f);
		needsToSnap = false;
		isDragging = false;
		OnScroll();
	}

	void Update()
	{
		if (needsToSnap) {
			if (Mathf.Abs(scrollRect.velocity.x) < 100f) {
				scrollRect.inertia = false;
				needsToSnap = false;
				float currentPosition = scrollRect.content.anchoredPosition.x;
				// This rounds to the nearest step. For example, -620 / 250 = -2.48 rounds to -2,
				// so the target is -500.
				float newPosition = proxyItemWidth * Mathf.RoundToInt(currentPosition / proxyItemWidth);
				var tween = new GoTween(scrollRect.content, 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(newPosition, 0), false).setEaseType(GoEaseType.QuadInOut), null);
				tween.setOnCompleteHandler((AbstractGoTween a) => { scrollRect.inertia = true; });
				Go.addTween(tween);
			}
		}
	}

	public void OnBeginDrag(PointerEventData data)
	{
		// Grabbing the content stops any snap tween. Because that tween's complete handler never
		// runs, inertia is set here.
		Go.killAllTweensWithTarget(scrollRect.content);
		scrollRect.inertia = true;
		needsToSnap = false;
		isDragging = true;
	}

	public void OnEndDrag(PointerEventData data)
	{
		needsToSnap = true;
		isDragging = false;
	}


	public void OnScroll()
	{
		float currentPosition = scrollRect.content.anchoredPosition.x;
		// For example, a position of -620 with a step of 250 gives floor(-2.48) = -3, so the
		// offset is 3. The fraction is (-620 + 750) / 250 = 0.52, so button i sits 52% of the way
		// from slot i-1 to slot i.
		int roundedIndexOffset = -Mathf.FloorToInt(currentPosition / proxyItemWidth);
		float indexFraction = (currentPosition + roundedIndexOffset * proxyItemWidth) / proxyItemWidth;
		for (int i = 0; i < buttons.Count; i++) {
			int fromIndex = Mathf.Max(0, Mathf.Min(buttons.Count + 1, i - roundedIndexOffset + 2));
			int toIndex = Mathf.Max(0, Mathf.Min(buttons.Count + 1, i - roundedIndexOffset + 3));
			// Position
			Vector3 fromPos = buttonPositions[fromIndex];
			Vector3 toPos = buttonPositions[toIndex];
			Vector3 deltaPos = (toPos - fromPos) * indexFraction;
			buttons[i].GetComponent<RectTransform>().anchoredPosition = fromPos + deltaPos;
			// Scale
			Vector3 fromScale = buttonScales[fromIndex];
			Vector3 toScale = buttonScales[toIndex];
			Vector3 deltaScale = (toScale - fromScale) * indexFraction;
			buttons[i].transform.localScale = fromScale + deltaScale;
			// Alpha
			float fromAlpha = buttonAlphas[fromIndex];
			float toAlpha = buttonAlphas[toIndex];
			float deltaAlpha = (toAlpha - fromAlpha) * indexFraction;
			buttons[i].GetComponent<CanvasGroup>().alpha = fromAlpha + deltaAlpha;
			// Text Alpha
			float fromTextAlpha = buttonTextAlphas[fromIndex];
			float toTextAlpha = buttonTextAlphas[toIndex];
			float deltaTextAlpha = (toTextAlpha - fromTextAlpha) * indexFraction;
			buttons[i].transform.FindChild("TextDisplay").GetComponent<CanvasGroup>().alpha = fromTextAlpha + deltaTextAlpha;
			// Interactable
			if (isDragging) {
				buttons[i].interactable = false;
			} else {
				int selectedIndex = indexFraction < 0.5f ? fromIndex : toIndex; // Disallow pressing from unselected buttons
				bool interactable = selectedIndex > 1 && selectedIndex < 5; // Keeps on proper range (2--4)
				buttons[i].interactable = interactable;
			}
		}
	}
}
