using UnityEngine;

public class ConstructionWidget : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    /// <summary>
    /// Flips the animator's "Expanded" bool on each click. Without an Animator the click does
    /// nothing.
    /// </summary>
    public void OnClick()
    {
        Animator anim = this.gameObject.GetComponent<Animator>();
        if (anim)
        {
            bool isExpanded = anim.GetBool("Expanded");
            isExpanded = !isExpanded;
            anim.SetBool("Expanded", isExpanded);
        }
    }
}
