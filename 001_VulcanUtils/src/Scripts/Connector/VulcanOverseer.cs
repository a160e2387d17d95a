using System.Collections.Generic;
using Vulcan.Objects.Pedagogy;

namespace Vulcan.Com
{
    /// <summary>
    /// Live store of the samples and events of the running exercise, emptied by VulcanConnector as it sends them.
    /// </summary>
    public static class VulcanOverseer
    {
        public static List<SensorSamples> Samples = new List<SensorSamples>();

        public static List<Event> Events = new List<Event>();

        // While true, the events are held back
        public static bool ImageUploading;
    }
}
