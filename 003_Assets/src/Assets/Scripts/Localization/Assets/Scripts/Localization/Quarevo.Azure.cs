using UnityEngine;
using UnityEngine.Networking;

namespace Azure.StorageServices
{
}
