/*
 * A sensor component that returns a random score from 0 to 100.
 */
using Vulcan;
using UnityEngine;

public class SensorExample : SensorComponent
{
    public override float ComputeScore()
    {
        return Random.Range(0f,100f);
    }
}
