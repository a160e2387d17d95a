using System.Collections.Generic;
using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
public class DynamicObjectsGroupsManager
{
    

    public static Dictionary<string, List<Object>> mGroups = new Dictionary<string, List<Object>>();

    /// <summary>
    /// Add the object at the created group
    /// </summary>
    public static void AddObject(string group, Object obj)
    {
        if (!mGroups.ContainsKey(group)) mGroups.Add(group, new List<Object>());
        if (!mGroups[group].Contains(obj)) mGroups[group].Add(obj);
    }

    /// <summary>
    /// Destroy all object at the group specified an empty the group
    /// </summary>
    public static void DestroyGroup(string group)
    {
        if (!mGroups.ContainsKey(group)) return;
        while (mGroups[group].Count>0)
        {
            Object.Destroy(mGroups[group][0]);
            mGroups[group].RemoveAt(0);
        }
    }

    /// <summary>
    /// Destroy All groups created
    /// </summary>
    public static void DestroyAll()
    {
        foreach (KeyValuePair<string, List<Object>> kvp in mGroups)
        {
            DestroyGroup(kvp.Key);
        }
        mGroups.Clear();
    }
    
}
}
