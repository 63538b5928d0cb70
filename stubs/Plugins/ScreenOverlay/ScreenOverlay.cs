// Stand-in for the Standard Assets ScreenOverlay image effect: holds its intensity (a property, so tweens can set it by name) and draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity { get; set; } = 1f;
	}
}
