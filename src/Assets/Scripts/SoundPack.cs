using UnityEngine;

// 사운드팩 프리팹에 붙어서 AudioClip 목록을 들고 있다. SoundManager.LoadSoundPack 이 클립 이름으로 등록한다.
public class SoundPack : MonoBehaviour
{
	public AudioClip[] sounds = new AudioClip[0];
}
