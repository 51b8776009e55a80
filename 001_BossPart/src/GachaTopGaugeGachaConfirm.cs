/*
 * Shows a confirm panel through a coroutine that waits frame by frame until the confirm handler
 * clears the flag and hides it.
 */
using System.Collections;
using UnityEngine;

public class GachaTopGaugeGachaConfirm : MonoBehaviour {
    private bool isOpen = true;

    public IEnumerator Open() {
        this.isOpen = true;
        this.gameObject.SetActive(true);
        while (true) {  // wait to be false
            if (!this.isOpen) {
                break;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Any pending Open coroutine stops on its next frame check.
    /// </summary>
    public void OnConfirmButton() {
        this.isOpen = false;
        this.gameObject.SetActive(false);
    }
}
