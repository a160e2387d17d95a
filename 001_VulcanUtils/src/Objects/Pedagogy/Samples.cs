using System;
using System.Collections.Generic;

namespace Vulcan.Objects.Pedagogy
{
    /// <summary>
    /// Samples of one sensor, three parallel lists.
    /// </summary>
    [Serializable]
    public class SensorSamples
    {
        public string tag;
        public List<long> timestamps;
        public List<float> values;
        public List<float> scores;
    }

    /// <summary>
    /// Samples message sent to the samples event hub.
    /// </summary>
    [Serializable]
    public class ResultSamples
    {
        public string resultId;
        public string issuerId;
        public List<SensorSamples> sensors;
        public bool isResultEnd;
    }

    [Serializable]
    public class Samplings
    {
        public List<SensorSamples> samplings;
    }

    [Serializable]
    public class LegacySamplingWrapper
    {
        public LegacySampling sampling;
    }

    [Serializable]
    public class LegacySampling
    {
        public List<SensorSamples> learningVars;
    }
}
