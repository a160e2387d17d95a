using UnityEngine;

namespace Vulcan
{
    /// <summary>
    /// A sensor of the simulation that gives its score.
    /// </summary>
    public abstract class SensorComponent : MonoBehaviour
    {
        public abstract float ComputeScore();
    }
}
