/*
 * A test screen whose touchEnabled setter turns the main canvas's interactable flag on or off,
 * doing nothing when the state would not change; Escape navigates back to the home screen.
 */
using UnityEngine;

public class TestSceneController : MonoBehaviour
{
	public CanvasGroup MainCanvas;

	private bool _touchEnabled;

	public bool touchEnabled
	{
		get
		{
			return _touchEnabled;
		}
		set
		{
			if (value)
			{
				OnTouchEnable();
			}
			else
			{
				OnTouchDisable();
			}
		}
	}

	private void OnTouchEnable()
	{
		if (!_touchEnabled)
		{
			MainCanvas.interactable = true;
			_touchEnabled = true;
		}
	}

	private void OnTouchDisable()
	{
		if (_touchEnabled)
		{
			MainCanvas.interactable = false;
			_touchEnabled = false;
		}
	}

	private void Start()
	{
		touchEnabled = true;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GoBack();
		}
	}

	private void OnDestroy()
	{
		touchEnabled = false;
	}

	public void  GoBack ()
	{
		Managers.Screen.NavigateTo(TScreen.Home);
	}
}
