using UnityEngine;

public class LoadingCircle1 : MonoBehaviour
{
	public UISprite r1;

	private float r = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// 확삭삭하게 돌림.
		r = -Time.time*300;
		r1.transform.localRotation = Quaternion.Euler(0, 0, r);
	}
}
