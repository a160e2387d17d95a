/*
 * Plain data classes for a trainee's learning path, its summary and its modules, filled from or
 * written to JSON by Newtonsoft. The enum fields carry StringEnumConverter, so they travel as
 * member names rather than numbers. Module is the only class with a constructor, and it starts
 * with an empty exercise list so that callers can add to it at once.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Vulcan.Objects.Pedagogy
{
    /// <summary>
    /// Learning path of a trainee.
    /// </summary>
    [Serializable]
    public class LearningPath
    {
        public string id;
        public string name;
        public List<Exercise> exercises;

        /// <summary>
        /// Written as the enum member's name, so renaming a member changes the JSON that the other
        /// side must accept.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public LearningPathExercisesOrderEnum pathType;

        public float progress;
    }

    [Serializable]
    public class LearningPathSummary
    {
        public List<ExerciseSummary> exercises;

        [JsonConverter(typeof(StringEnumConverter))]
        public ProgressionStatusEnum status;
    }

    [Serializable]
    public class LearningPathSummaryLegacy
    {
    }

    /// <summary>
    /// Exercises of a learning path grouped by module tag.
    /// </summary>
    [Serializable]
    public class Module
    {
        public string tag;
        public List<Exercise> exercises;

        /// <summary>
        /// The list is created here, so a new Module never holds a null exercises list.
        /// </summary>
        public Module(string pTag)
        {
            this.tag = pTag;
            this.exercises = new List<Exercise>();
        }
    }

    [Serializable]
    public class Level
    {
    }
}
