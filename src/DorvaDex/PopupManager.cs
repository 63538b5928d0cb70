/*
 * Keeps a stack of open popups, top one last in popupList, and a name-keyed map of loaded or
 * attached popups for reuse. Every open or close ends in UpdatePopups, which gives each listed
 * popup a z depth stepping down from BasePopupDepth, hides covered popups unless
 * DisplayInBackground is set, and moves the shared shadow next to the top one. Startup must run
 * first, since it creates both collections.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DorvaDex
{
	public class PopupManager : AbstractManager
	{
		private List<SynapsePopup> popupList;
		private Dictionary<string, SynapsePopup> popupMap;

		public int BasePopupDepth { get; set; }
		public Rect CameraBounds { get; private set; }
		public GameObject PopupShadow { get; private set; }

		public override void PreInit()
		{
			BasePopupDepth = -500;
		}

		public override void Startup()
		{
			_status = TManagerStatus.Started;
			popupList = new List<SynapsePopup>();
			popupMap = new Dictionary<string, SynapsePopup>();
		}

		public override void Shutdown()
		{
			Flush();
			_status = TManagerStatus.Shutdown;
		}

		public void SetCameraBounds(Rect cameraBounds)
		{
			CameraBounds = cameraBounds;
		}

		public void SetPopupShadow(GameObject popupShadow)
		{
			PopupShadow = popupShadow;
		}

		public void Flush()
		{
			// Only mapped popups are visited here: loaded ones are destroyed and attached ones
			// closed, and the list is then cleared for any others.
			foreach (SynapsePopup popup in popupMap.Values)
			{
				if (popup != null)
				{
					if (popup.WasDynamicLoaded) Object.Destroy(popup.gameObject);
					else ClosePopup(popup);
				}
			}
			popupMap.Clear();
			popupList.Clear();
			if (PopupShadow != null) PopupShadow.SetActive(false);
		}

		public SynapsePopup LoadPopup(GameObject popupTemplate)
		{
			SynapsePopup popup;
			// The template name is the key, so templates sharing a name share one instance.
			if (popupMap.ContainsKey(popupTemplate.name)) popup = popupMap[popupTemplate.name];
			else
			{
				GameObject popupGo = Object.Instantiate(popupTemplate) as GameObject;
				popup = popupGo.GetComponent<SynapsePopup>();
				if (popup == null) popup = popupGo.AddComponent<SynapsePopup>();
				popup.init(this);
				// This flag makes Flush destroy the instance rather than close it.
				popup.WasDynamicLoaded = true;
				popupMap.Add(popupTemplate.name, popup);
			}
			OpenPopup(popup);
			return popup;
		}

		/// <summary>
		/// This is meant for backwards compatibility only
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="obj">Object.</param>
		[System.Obsolete("This is meant for backwards compatibility only")]
		public void AttachPopup(string name, GameObject obj)
		{
			SynapsePopup popup = obj.GetComponent<SynapsePopup>();
			if (popup == null)
			{
				popup = obj.AddComponent<SynapsePopup>();
				if (!popupMap.ContainsKey(name)) popupMap.Add(name, popup);
				else popup = popupMap[name];
			}
			popup.init(this);
			OpenPopup(popup);
		}

		private SynapsePopup getPopup(string name)
		{
			if (popupMap != null && popupMap.ContainsKey(name))
			{
				return popupMap[name];
			}
			else return null;
		}

		public void OpenPopup(SynapsePopup popup)
		{
			// A popup already listed keeps its place, so reopening it does not bring it to the
			// top.
			if (!popupList.Contains(popup))
			{
				popupList.Add(popup);
			}
			popup.OnOpen();
			UpdatePopups();
		}

		public void CloseAllPopups()
		{
			while (popupList.Count > 0) CloseActivePopup();
		}

		public void CloseActivePopup()
		{
			if (popupList.Count > 0) ClosePopup(popupList[popupList.Count-1]);
		}

		public void ClosePopup(SynapsePopup popup)
		{
			// Remove does nothing for an unlisted popup, but OnClose and the relayout still run.
			popupList.Remove(popup);
			popup.OnClose();
			UpdatePopups();
		}

		public void UpdatePopups()
		{
			int startDepth = BasePopupDepth;
			int endingDepth = startDepth;
			foreach (SynapsePopup popup in popupList)
			{
				if(popup == null) continue;
				// Example: base -500 and depths 10 then 20 give z -500 and -510; endingDepth ends
				// at -510, so the shadow goes to -509.
				popup.transform.position = new Vector3(popup.transform.position.x, popup.transform.position.y, startDepth);
				endingDepth = startDepth;
				startDepth -= popup.getDepth();
				// The last popup is always shown; covered ones stay active only with
				// DisplayInBackground.
				if (popupList.Last() != popup && !popup.DisplayInBackground) popup.gameObject.SetActive(false);
				else popup.gameObject.SetActive(true);
			}
			if (PopupShadow != null)
			{
				if (popupList.Count > 0)
				{
					PopupShadow.transform.position = new Vector3(PopupShadow.transform.position.x, PopupShadow.transform.position.y, endingDepth + 1);
					PopupShadow.SetActive(true);
				}
				else PopupShadow.SetActive(false);
			}

		}
	
		public bool IsPopupOpen(){
			return (popupList.Count > 0);
		}
	
		public bool IsInForemostPopup(Transform transform){
		    var _p = transform.GetComponentInParent<SynapsePopup>();
			// GetComponentInParent checks the transform itself too, so this is true when the
			// nearest SynapsePopup at or above it is the top one.
			return (IsPopupOpen() && _p == popupList.Last());
		}
	}
}
