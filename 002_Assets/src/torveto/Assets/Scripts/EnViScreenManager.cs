/*
 * Holds five screen roots and shows one at a time: each Show call activates the requested object
 * and deactivates every other one in the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnViScreenManager : MonoBehaviour
{
    [SerializeField] private GameObject m_Main;
    [SerializeField] private GameObject m_InGame;
    [SerializeField] private GameObject m_Login;
    [SerializeField] private GameObject m_UserList;
    [SerializeField] private GameObject m_Credits;

    /// <summary>
    /// Filled in Start, so Show calls made before Start change nothing.
    /// </summary>
    private List<GameObject> m_Screens = new List<GameObject>();

    public GameObject login { get { return m_Login; } }

    void Start()
    {
        m_Screens.Add(m_Main);
        m_Screens.Add(m_InGame);
        m_Screens.Add(m_Login);
        m_Screens.Add(m_UserList);
        m_Screens.Add(m_Credits);
    }

    private void Show(GameObject screen)
    {
        foreach (GameObject obj in m_Screens)
        {
            // Objects outside the list are never touched. A null argument hides all five screens.
            obj.SetActive(obj.Equals(screen));
        }
    }

    /// <summary>
    /// Only forwards to ShowMain.
    /// </summary>
    public void ChowMein()
    {
        ShowMain();
    }
    
    public void ShowMain()
    {
        Show(m_Main);
    }

    public void ShowInGame()
    {
        Show(m_InGame);
    }

    public void ShowLogin()
    {
        Show(m_Login);
    }

    public void ShowUserList()
    {
        Show(m_UserList);
    }

    public void ShowCredits()
    {
        Show(m_Credits);
    }
}
