using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Vulcan.Objects
{
    /// <summary>
    /// Paginated object abstract class.
    /// </summary>
    [Serializable]
    public abstract class PaginatedObject<T>
    {
        public int size;
        public int first;
        public int max;

        [JsonIgnore]
        public virtual List<T> List {get; set;}

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
