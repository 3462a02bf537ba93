/*
 * Each call to Init restarts every UITweener on this object and its active children, playing it
 * forward from the start.
 */
using UnityEngine;

public class ShipyardSpecializationSelector : MonoBehaviour {

	public void Init() {
		UITweener[] tweens = GetComponentsInChildren<UITweener>();
		for( int i = 0, icnt = tweens.Length; i < icnt; ++i ) {
			UITweener t = tweens[i];
			t.ResetToBeginning();
			t.Play(true);
		}
	}
}
