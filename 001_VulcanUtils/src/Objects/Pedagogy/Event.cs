using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Vulcan.Objects.Pedagogy
{
    /// <summary>
    /// Domain class.
    /// </summary>
    [Serializable]
    public class Domain
    {
        // See Domain Model
        public string id;
        public string tag;
    }

    [Serializable]
    public class ResultEvents
    {
        public string resultId;
        public string issuerId;
        public System.Collections.Generic.List<Event> events;
    }

    [Serializable]
    public class Event
    {
        public long timestamp;
        public string description;

        [JsonConverter(typeof(StringEnumConverter))]
        public EventStatus status;

        [JsonProperty(NullValueHandling=NullValueHandling.Ignore)]
        public string screenshot = null;
    }
}
