using UnityEngine;

namespace DorvaDex
{
	public class SynapsePopup: MonoBehaviour
	{
		[SerializeField] public bool DisplayInBackground = true;
		private PopupManager popupManager;

		public bool WasDynamicLoaded { get; set; }

		private SynapsePopup(){
			WasDynamicLoaded = false;
		}

		public void init(PopupManager popupManager){
			this.popupManager = popupManager;
		}

		public void OnOpen()
		{
			// Centering needs init to have supplied the manager first, otherwise CameraBounds
			// cannot be read.
			CenterPopup();
			gameObject.SetActive(true);
			PopupEffect popupEffect = gameObject.GetComponent<PopupEffect>();
			if (popupEffect != null)
			{
				popupEffect.Appear();
			}
		}

		public void OnClose()
		{
			gameObject.SetActive(false);
		}

		public void TriggerClosePopup()
		{
			PopupEffect popupEffect = gameObject.GetComponent<PopupEffect>();
			if (popupEffect != null)
			{
				// With an effect, the manager is told to close only after the disappear animation
				// calls back.
				popupEffect.Disappear(new PopupEffect.CallbackPopup(ClosePopup));
			}
			else
			{
				ClosePopup();
			}
		}

		private void ClosePopup()
		{
			popupManager.ClosePopup(this);
		}

		public void CenterPopup()
		{
			transform.localPosition = new Vector3(popupManager.CameraBounds.center.x, popupManager.CameraBounds.center.y, -1100f);
		}

		/// <summary>
		/// Uses the 3D bounds of the child renderers (particle systems excluded);
		/// the depth is the z extent of those bounds, rounded up.
		/// </summary>
		/// <returns>The depth.</returns>
		public int getDepth()
		{
				// The bounds start from the first counted renderer, so only the renderers are included.
				Bounds myBounds = new Bounds();
				bool hasBounds = false;
				Renderer[] allRenderers = gameObject.GetComponentsInChildren<Renderer>();
				foreach (Renderer r in allRenderers)
				{
						if (r is ParticleSystemRenderer)	//	ignore particle systems.
						{
								continue;
						}
						if (!hasBounds)
						{
								myBounds = r.bounds;
								hasBounds = true;
						}
						else
						{
								myBounds.Encapsulate(r.bounds);
						}
				}
				// extents.z is half the z size. A popup 30 units deep therefore reports 15.
				return Mathf.CeilToInt(myBounds.extents.z);
		}

	}
}
