/*
 * Points VulcanConfig at a path under Application.dataPath during Awake, then reads that config
 * file.
 */
using UnityEngine;
using Vulcan.Config;

public class ReadOnlyAttribute : PropertyAttribute {
}

public class VulcanConfigManager : MonoBehaviour
{
    public string m_configFilePath;
    
    private void Awake() {
        VulcanConfig.SetConfigFilePath(Application.dataPath + "/" + m_configFilePath);
        VulcanConfig.ReadConfigFile();
    }  
}
