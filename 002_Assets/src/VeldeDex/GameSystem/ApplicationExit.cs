/*
 * Quits the application when the referenced input action is performed; Start enables the action
 * and subscribes to it.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class ApplicationExit : MonoBehaviour
{
    public InputActionReference action;
	public void Exit()
	{
		Application.Quit();
	}

	private void Start()
	{
		action.action.Enable();
		action.action.performed += OnActionPerformed;
	}

	private void OnDestroy()
	{
		// Removes the handler added in Start, so the action no longer calls Exit on this destroyed
		// component.
		action.action.performed -= OnActionPerformed;
	}

	private void OnActionPerformed(InputAction.CallbackContext context)
	{
		Exit();
	}
}
