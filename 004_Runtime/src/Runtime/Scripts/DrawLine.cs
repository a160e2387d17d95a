/*
 * Each frame, requests a green line from the origin one unit up, labelled "RayController".
 */
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
    public class testDrawLine : MonoBehaviour
    {
        void Start()
        {
        }

        void Update()
        {
            DrawLine.Line("RayController",Vector3.zero, Vector3.up, Color.green);
        }
    }
}
