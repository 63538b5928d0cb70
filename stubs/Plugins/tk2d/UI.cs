// Stand-in for 2D Toolkit UI (items, buttons, toggles, input, scroll areas, progress bar, cameras, anchors): state and events only, no input or drawing.
// Press/Exit/Release run an item's events as touches would; Release after Press also clicks.
using System;
using System.Collections;
using UnityEngine;

public struct tk2dUITouch { public Vector2 position, deltaPosition; }

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown, OnClick, OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem, OnClickUIItem, OnReleaseUIItem;
	public tk2dUITouch Touch { get; private set; }
	public bool IsPressed { get; private set; }

	public void Press(tk2dUITouch touch) { Touch = touch; IsPressed = true; OnDown?.Invoke(); OnDownUIItem?.Invoke(this); }
	public void Exit() { IsPressed = false; }
	public void Release()
	{
		if (IsPressed) { IsPressed = false; OnClick?.Invoke(); OnClickUIItem?.Invoke(this); }
		OnRelease?.Invoke(); OnReleaseUIItem?.Invoke(this);
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	bool isOn;
	public event Action<tk2dUIToggleButton> OnToggle;
	public bool IsOn { get { return isOn; } set { if (isOn == value) return; isOn = value; OnToggle?.Invoke(this); } }
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	int selectedIndex = -1;
	public event Action<tk2dUIToggleButtonGroup> OnChange;
	public tk2dUIToggleButton SelectedToggleButton { get { return selectedIndex >= 0 && selectedIndex < toggleBtns.Length ? toggleBtns[selectedIndex] : null; } }
	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (selectedIndex == value) return;
			selectedIndex = value;
			for (int i = 0; i < toggleBtns.Length; i++) if (toggleBtns[i] != null) toggleBtns[i].IsOn = i == value;
			OnChange?.Invoke(this);
		}
	}
	public void AddNewToggleButtons(tk2dUIToggleButton[] buttons) { toggleBtns = buttons; }
}

public class tk2dUIUpDownButton : MonoBehaviour { public GameObject upStateGO; }

public class tk2dUIDragItem : MonoBehaviour { public Vector2 swipeVector; }

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;
	public bool InputEnabled = true;
	public event Action OnInputUpdate;
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			if (instance == null) { var go = new GameObject("tk2dUIManager"); DontDestroyOnLoad(go); instance = go.AddComponent<tk2dUIManager>(); }
			return instance;
		}
	}
	/// <summary>
	/// Always returns Camera.main in this stub and ignores the control passed in, whereas 2D
	/// Toolkit picks the UI camera whose layer mask covers the control's layer.
	/// </summary>
	public Camera GetUICameraForControl(GameObject go) { return Camera.main; }
}

public class tk2dUICamera : MonoBehaviour { }

public class tk2dCamera : MonoBehaviour { }

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
	public Vector2 AnchorOffsetPixels { get; set; }
	/// <summary>
	/// Empty in this stub, so the anchored transform never moves; in 2D Toolkit this repositions
	/// the object against its anchor camera at once.
	/// </summary>
	public void ForceUpdateTransform() { }
}

public class tk2dUITextInput : MonoBehaviour
{
	public string emptyDisplayText;
	public string Text { get; set; } = "";
	public void SetFocus(bool focus) { }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	float value;
	public GameObject contentContainer;
	public float ContentLength { get; set; }
	public float VisibleAreaLength { get; set; }
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
	/// <summary>
	/// Always 0 in this stub, whereas 2D Toolkit measures the bounds of the content container.
	/// </summary>
	public float MeasureContentLength() { return 0; }
}

public class tk2dUIMask : MonoBehaviour { }

public class tk2dUIProgressBar : MonoBehaviour
{
	float value, maxValue = 1;
	public TMPro.TextMeshPro progressText;
	public float MinValue { get; set; }
	public float MaxValue { get { return maxValue; } set { maxValue = value; ShowText(); } }
	public float Value { get { return value; } set { this.value = value; ShowText(); } }
	public float Percent { get { return maxValue != 0 ? value / maxValue : 0; } set { Value = value * maxValue; } }
	void ShowText() { if (progressText != null) progressText.text = Mathf.RoundToInt(value) + "/" + Mathf.RoundToInt(maxValue); }

	public IEnumerator ValueTo(float target, float speed = 1f, float time = 0.1f)
	{
		float start = value, duration = speed > 0 ? time / speed : 0;
		for (float t = 0; t < duration; t += Time.deltaTime) { Value = start + (target - start) * t / duration; yield return null; }
		Value = target;
	}
}
