using UnityEngine;

public class MainMenuButton : MonoBehaviour
{
	public MainMenu mainMenu;
	public TweenPosition appearTween;
	public TweenPosition disappearTween;

	public string sceneName = "Planet";

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public void OnClick()
	{
		// Leaves the scene change to the menu, so the buttons animate out first; mainMenu must be
		// assigned.
		this.mainMenu.SetMenuOrder(this.sceneName);
	}
}
