using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Vulcan.License;
using Vulcan.Utils;

namespace Vulcan.Objects.Pedagogy
{
    /// <summary>
    /// Exercise class.
    /// </summary>
    [Serializable]
    public class Exercise
    {
        // See Domain Model
        public string id;
        public string tag;

        public string name;

        public Domain domain;

        public LicenseModule moduleName;

        public long maxDuration;

        [JsonConverter(typeof(StringEnumConverter))]
        public DifficultyEnum difficulty;

        public float successThreshold;

        [JsonConverter(typeof(StringEnumConverter))]
        public ExerciseStatusEnum status;

        [JsonConverter(typeof(StringEnumConverter))]
        public ExerciseTypeEnum type;

        public string pathExerciseId;
        public long pathExerciseOrder;

        public List<Sensor> sensors;
        public List<SimulationVar> variables;
        public List<Level> levels;

        public bool isSensorEvaluated(string pTag)
        {
            return this.sensors.Any(sensor => sensor.tag == pTag);
        }

        public string getCorrespondingSensorId(string pTag)
        {
            return this.sensors.Find(sensor => sensor.tag == pTag).id;
        }

        public SimulationVar getSimulationVar(string pTag)
        {
            return this.variables.Find(simVar => simVar.tag == pTag);
        }

        public Sensor getSensor(string pTag)
        {
            return this.sensors.Find(sensor => sensor.tag == pTag);
        }
    }

    [Serializable]
    public class ExerciseSummary
    {
        public string id;
        public string tag;
        public string name;
        public long pathExerciseOrder;
        public string domain;
        public string module;
        public long levels;

        [JsonConverter(typeof(StringEnumConverter))]
        public ExerciseStatusEnum status;
        [JsonConverter(typeof(StringEnumConverter))]
        public DifficultyEnum difficulty;
    }

    [Serializable]
    public class Sensor
    {
        public string id;
        public string tag;
        public string name;

        [JsonConverter(typeof(StringEnumConverter))]
        public SensorScoreMethodEnum method;
        public float min;
        public float target;
        public float max;
        public float coef;
    }

    [Serializable]
    public class SimulationVar
    {
        public string tag;

        [JsonConverter(typeof(StringEnumConverter))]
        public SimulationVarTypeEnum type;
        public string value;
        public bool hidden;
    }
}
