using UnityEngine;

/// <summary>
/// The console shown in the headset; ConsoleZoom scales it.
/// </summary>
public class VRDebugConsole : MonoBehaviour
{
}
