/*
 * Loads the inspector-assigned popup prefab through the PopupManager on Managers.Popup; the
 * generic overload returns the loaded popup's component of type T.
 */
using UnityEngine;

namespace DorvaDex {

    public class PopupLoaderHook : MonoBehaviour {
        [SerializeField] GameObject popup;

        public void OpenPopup() {
            Managers.Popup.GetComponent<PopupManager>().LoadPopup(popup);
        }

        public T OpenPopup<T>() where T : MonoBehaviour {
            SynapsePopup synapsePopup = Managers.Popup.GetComponent<PopupManager>().LoadPopup(popup);
            return synapsePopup.GetComponent<T>();
        }
    }

}
