using UnityEngine;

namespace Azure.StorageServices
{
    /// <summary>
    /// Kind of Azure storage resource being tested.
    /// </summary>
    public enum ResType
    {
        container, // we test a blob container
        blob // we test a blob file
    }
}
