using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
	public GameObject rotatePane;
	private Transform rpt;

	// Use this for initialization
	void Awake()
	{
		// Skips the OnGUI layout pass.
		useGUILayout = false;
	}

	// Use this for initialization
	void Start ()
	{
		this.rpt = this.rotatePane.transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Turns 10 degrees per frame, so the speed depends on frame rate.
		this.rpt.Rotate(Vector3.forward, 10);
	}
}
