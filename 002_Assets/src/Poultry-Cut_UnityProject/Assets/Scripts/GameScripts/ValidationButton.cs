/*
 * Forwards a button press to GameManager to validate the current cut.
 */
using UnityEngine;

public class ValidationButton : MonoBehaviour
{
    public void OnPress()
    {
        GameManager.instance.ValidateCut();
    }
}
