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
		action.action.performed += (context) => Exit();
	}
}
