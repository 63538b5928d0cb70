/*
 * Base popup transition: Appear does nothing, and Disappear invokes its callback immediately.
 */
using UnityEngine;

namespace DorvaDex {

    public class PopupEffect : MonoBehaviour {

        public delegate void CallbackPopup();

        public virtual void Appear() {

        }

        public virtual void Disappear(CallbackPopup callback) {
            callback();
        }

    }

}
