/*
 * Calls HideIfNotAndroid once at Start and again on every Update frame.
 */
using UnityEngine;

namespace NeverAlone.Mobile {

public class DisplayOnAndroid : MonoBehaviour
{
	private void Start() {
		HideIfNotAndroid();
	}

	private void Update() {
		HideIfNotAndroid();
	}

	private void HideIfNotAndroid() {
	}
}

}
