/*
 * Show activates the object and starts a coroutine that waits the stored two-second delay before
 * deactivating it, while OnClick cancels that coroutine and deactivates at once.
 */
using UnityEngine;
using System.Collections;

namespace Lobby.UpperMenuBar.Message {
    public class AcceptResult : MonoBehaviour {
        WaitForSeconds waitForSeconds = new WaitForSeconds(2);

        public AcceptResult() {

        }

        public void Show() {
            gameObject.SetActive(true);
            // The coroutine is started by its name as a string, so renaming AutoHide would break
            // this call without a compile error.
            StopCoroutine("AutoHide");
            StartCoroutine("AutoHide");
        }

        void Hide() {
            gameObject.SetActive(false);
        }

        IEnumerator AutoHide() {
            yield return waitForSeconds;
            Hide();
        }

        public void OnClick() {
            StopAllCoroutines();
            Hide();
        }
    }
}
