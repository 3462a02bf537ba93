/*
 * Splash startup: initializes the resource, sound and UI managers, loads the loading sound pack,
 * plays the logo sound, toggles a black background for one second, then loads the Loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SplashScript : MonoBehaviour
{
	public GameObject Black_BG;

	IEnumerator Start()
	{
		ResourceManager.Instance.Init ();
		SoundManager.Instance.Init ();
		UIManager.Instance.Init ();
		
		SoundManager.Instance.LoadSoundPack(null, "Loading/SoundPackLoading");

		SoundManager.Instance.PlayUISound ("logo_Type3");
		Black_BG.SetActive(false);
		yield return new WaitForSeconds(0.5f);

		Black_BG.SetActive(true);
		yield return new WaitForSeconds(0.5f);

		Application.LoadLevel ("Loading");
	}
}
