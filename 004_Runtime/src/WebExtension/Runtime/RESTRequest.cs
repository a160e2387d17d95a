/*
 * Five result states: NotStarted, then Running, ending in Complete, Error or Aborded.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Torbebex.Falcon.RUNTIME.WebServices
{
    public enum eRequestResult
    {
        NotStarted, Running, Complete, Error, Aborded
    }
}
