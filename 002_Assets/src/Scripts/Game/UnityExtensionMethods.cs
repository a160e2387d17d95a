using System;
using System.Collections;
using UnityEngine;

public static class UnityExtensionMethods
{
    /// <summary>
    /// Runs an action at the end of the current frame, once every object of the frame has started.
    /// </summary>
    public static Coroutine ExecuteAtEndOfFrame(this MonoBehaviour pBehaviour, Action pAction)
    {
        return pBehaviour.StartCoroutine(EndOfFrame(pAction));
    }

    static IEnumerator EndOfFrame(Action pAction)
    {
        yield return new WaitForEndOfFrame();
        pAction();
    }

    /// <summary>
    /// The opposite vector.
    /// </summary>
    public static Vector3 Inverse(this Vector3 pVector)
    {
        return -pVector;
    }
}
