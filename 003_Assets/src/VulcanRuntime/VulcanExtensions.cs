/*
 * Scores a sensor value against its target on a scale from 0 to 1, using one of two methods chosen
 * by ComputeMethod; an unknown method scores 0.
 */
using UnityEngine;
using Vulcan.Objects.Pedagogy;

public static class VulcanExtensions
{
    public enum ComputeMethod
    {
        OverflowRangeComputation,
        RangeComputation
    }

    static float ComputeRangeComputation(Sensor sensor, float value)
    {
        if (value == sensor.target)
        {
            return 1f;
        }
        else if (value >= sensor.min && value <= sensor.max)
        {
            // Falls off linearly over the larger distance from the target to a bound. For example,
            // with min 0, target 4 and max 10, value 7 gives 1 - 3/6 = 0.5 and value 0 gives about
            // 0.33, since only the farther bound reaches 0.
            return 1f - Mathf.Abs(value - sensor.target) / Mathf.Max(Mathf.Abs(sensor.min - sensor.target), Mathf.Abs(sensor.max - sensor.target));
        }
        else
        {
            return 0f;
        }
    }

    static float ComputeOverflowRangeComputation(Sensor sensor, float value)
    {
        if (value == sensor.target)
        {
            return 1f;
        }

        if (sensor.min > sensor.max)
        {
            float tmp = sensor.max;
            sensor.max = sensor.min;
            sensor.min = tmp;
        }

        // Values below the target always score 1; between the target and max the score falls
        // linearly, so target 4, max 10 and value 7 give 3/6 = 0.5.
        if (value < sensor.target)
        {
            return 1f;
        }
        else if (value >= sensor.max)
        {
            return 0f;
        }
        else
        {
            return Mathf.Abs((sensor.max - value) / (sensor.max - sensor.target));
        }
    }

    public static float Compute (this Sensor sensor, float value, ComputeMethod computeMethod)
    {
        switch (computeMethod)
        {
            case (ComputeMethod.OverflowRangeComputation):
                return ComputeOverflowRangeComputation(sensor, value);
            case (ComputeMethod.RangeComputation):
                return ComputeRangeComputation(sensor, value);
            default:
                return 0f;
        }
    }
}
