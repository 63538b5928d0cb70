/*
 * A button that shows the cost of creating a guild and calls an assigned callback when tapped. The
 * factory loads the prefab and fills in the cost text.
 */
using UnityEngine;
using System;

public class CreateGuildButton : MonoBehaviour 
{
    public TMPro.TextMeshProUGUI CostText;

    public static CreateGuildButton Instantiate()
    {
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/CreateGuildButton")) as GameObject;
        CreateGuildButton dd = go.GetComponent<CreateGuildButton> ();
        dd.init ();
        return dd;
    }

    bool _touchEnabled;
    /// <summary>
    /// The setter toggles interactable on a CanvasGroup that must be on the same object.
    /// </summary>
    public bool touchEnabled { 
        get { return _touchEnabled; }
        set { 
            _touchEnabled = value;
            if (value) {
                OnTouchEnable();
            } else {
                OnTouchDisable();
            }
        }
    }

    void OnTouchEnable()
    {
        GetComponent<CanvasGroup>().interactable = true;
    }

    void OnTouchDisable() 
    {
        GetComponent<CanvasGroup>().interactable = false;
    }

    public void init()
    {
        CostText.text = Managers.Guild.CreateGuildCost.ToString ();
    }

    Action _OnAction;

    public void SetOnAction(Action callback)
    {
        _OnAction = callback;
    }

    public void OnAction()
    {
        if (_OnAction != null) {
            _OnAction ();
        }
    }
}
