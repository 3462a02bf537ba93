/*
 * Routes the nickname input's submit event to the receiver passed to Init.
 */
using UnityEngine;

public class IntroNicknamePopup : MonoBehaviour
{
    public InputLabel inputLabel;

    public void Init(GameObject receiver)
    {
        inputLabel.submitEventReceiver = receiver;
    }
}
