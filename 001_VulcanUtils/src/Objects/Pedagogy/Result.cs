/*
 * Data classes for one exercise result and its per-sensor values. duration, score and failureCode
 * travel as strings, not numbers, and status is written by its enum name. ToString gives the whole
 * object, sensors included, as JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Vulcan.Objects.Pedagogy
{
    /// <summary>
    /// Result of an exercise.
    /// </summary>
    [Serializable]
    public class Result
    {
        public string id;
        public string exerciseId;
        public string learningPathId;
        /// <summary>
        /// The exercise's position in the learning path, kept beside learningPathId for the result.
        /// </summary>
        public long pathExerciseOrder;
        public string stepId;
        public string duration;
        public string failureCode;
        public string score;
        public string comment;

        [JsonConverter(typeof(StringEnumConverter))]
        public ExerciseStatusEnum status;

        public List<ResultSensor> sensors;

        /// <summary>
        /// Returns a JSON representation of this Result.
        /// </summary>
        public override string ToString()
        {
            // JSON object
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// One final value for each sensor, keyed by its tag.
    /// </summary>
    [Serializable]
    public class ResultSensor
    {
        public string tag;
        public float result;
    }

    [Serializable]
    public class LegacyResult
    {
    }
}
