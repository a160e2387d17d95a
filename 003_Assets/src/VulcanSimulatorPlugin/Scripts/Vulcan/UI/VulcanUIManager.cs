using System;
using System.Collections;
using System.Collections.Generic;
using Quarevo.SDK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using Vulcan.Com;
using Vulcan.Objects;
using Vulcan.Objects.Pedagogy;
using Quarevo.Localization;
using UnityEngine.SceneManagement;
using Vulcan;

public class VulcanUIManager : MonoBehaviour
{
    public static UnityEngine.Object c_VulcanUIButton;
    public static UnityEngine.Object c_VulcanUICircularButton;
    
    public class ExerciseInfos
    {
        public string ModuleTag { get; }
        public string ExerciseTag { get; }
        public DifficultyEnum Difficulty { get; }
        
        public ExerciseInfos(string pModuleTag, string pExerciseTag, DifficultyEnum pDifficulty)
        {
            ModuleTag = pModuleTag;
            ExerciseTag = pExerciseTag;
            Difficulty = pDifficulty;
        }
    }
    
    public delegate void VulcanUIManagerDelegate();
    
    public GameObject m_LayoutPanel;
    public GameObject m_LicensePanel;
    public GameObject m_LoadingPanel;
    public GameObject m_OfflinePanel;
    public GameObject m_ClassesPanel;
    public GameObject m_UsersPanel;
    public GameObject m_MachinesPanel;
    public GameObject m_ModulesPanel;
    public GameObject m_ExercisesPanel;
    public GameObject m_LevelsPanel;
    public GameObject m_ImposedLearningPathPanel;
    public GameObject m_ResultsPanel;
    public GameObject m_ParametersPanel;
    public GameObject m_InExercisePanel;
    public GameObject m_LeftPanel;

    public VulcanUIModal m_Modal;
    [SerializeField] private GameObject m_pincodeModal;
    [SerializeField] private GameObject m_pincodeCloseButton;
    [SerializeField] private GameObject m_connectButton;
    [SerializeField] private GameObject m_disconnectButton;

    public Color m_VulcanUIColor;

    public VulcanUILeftPanelManager m_LeftPanelManager;
    public VulcanUIInExercisePanelManager m_InExercisePanelManager;

    private List <GameObject> m_AllPanels;
    static public bool loading;
    private bool loginAttempt;
    private float volumeValue = 1f;

    public static VulcanUIManager Instance;
    [SerializeField] private VulcanSimulatorConfiguration m_VulcanSimulatorConfiguration;

    [SerializeField]
    private bool m_useDomains;

    public bool IsDiscovery { get; set; } = false;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoad;
        InitDynamicVars();
        
        c_VulcanUIButton = Resources.Load("Prefabs/VulcanUIButton", typeof(GameObject));
        c_VulcanUICircularButton = Resources.Load("Prefabs/VulcanUICircularButton", typeof(GameObject));
        
        m_AllPanels = new List<GameObject>
        {
            m_LoadingPanel,
            m_OfflinePanel,
            m_ClassesPanel,
            m_UsersPanel,
            m_MachinesPanel,
            m_ModulesPanel,
            m_ExercisesPanel,
            m_LevelsPanel,
            m_ImposedLearningPathPanel,
            m_ResultsPanel,
            m_ParametersPanel,
            m_InExercisePanel
        };

    }

    void InitDynamicVars()
    {
    }

    private bool m_UserLoginEventSent = false;

    void OnSceneLoad(Scene scene, LoadSceneMode sceneMode)
    {
    }

    void Start()
    {
        if (!IsDiscovery && VulcanManager.CheckLicense)
        {
            if (!VulcanManager.VulcanLicenseManager.isLicenseValid())
            {
                showPanel(m_LicensePanel);
                return;
            }
            else
            {
                ConnectToVulcan();
            }
        }
        else
        {
            InitOfflineMode();
            m_connectButton.SetActive(false);
            m_disconnectButton.SetActive(false);
        }
        
        Localization.TranslateTextComponents();
    }

    private void showOfflineButton(bool pState)
    {
        m_connectButton.SetActive(!pState);
        m_disconnectButton.SetActive(pState);
    }

    private IEnumerator WaitForLoginAttempt()
    {
        do
        {
            yield return null;
        }
        while (!loginAttempt);

        if (VulcanManager.IsConnected)
        {
            showPanel(m_ClassesPanel);
            showOfflineButton(true);
        }
        else
        {
            showPanel(m_OfflinePanel);
            showOfflineButton(false);
        }
        loginAttempt = false;
    }

    public void InitOfflineMode()
    {
        Debug.Log(VulcanManager.OfflineModeEnabled);
        if (!VulcanManager.OfflineModeEnabled)
            VulcanManager.InitOfflineMode();
        showOfflineButton(false);
        StartCoroutine(WaitForOfflineLoginUser());
        m_connectButton.SetActive(true);
        m_disconnectButton.SetActive(false);
    }

    private IEnumerator WaitForOfflineLoginUser()
    {
        do
        {
            yield return null;
        }
        while (VulcanManager.LoggedUser == null);

        loading = true;
        VulcanManager.GetTraineeLearningPath(() => loading = false);
        StartCoroutine(WaitForOfflineLearningPathRetrieval());
    }

    private IEnumerator WaitForOfflineLearningPathRetrieval()
    {
        do
        {
            yield return null;
        }
        while (VulcanManager.LearningPath == null);
        
        if (m_useDomains)
        {
            showPanel(Instance.m_MachinesPanel);
        }
        else
        {
            showPanel(Instance.m_ModulesPanel);
        }
    }

    public void ConnectToVulcan()
    {
        loading = true;
        VulcanManager.LoginSimulator(() =>
        {
            loginAttempt = true;
            loading = false;
        });
        StartCoroutine(WaitForLoginAttempt());
        m_connectButton.SetActive(false);
        m_disconnectButton.SetActive(true);
    }

    public void LogoutTrainee()
    {
        if (VulcanManager.LoggedUser != null)
        {
            VulcanManager.LoggedUser = null;
        }
    }

    void Update()
    {
        if (loading && !m_LoadingPanel.activeSelf)
        {
            showLoading(true);
        }
        else if (!loading && m_LoadingPanel.activeSelf)
        {
            showLoading(false);
        }

        HandleUserLoginEventTrigger();
    }

    private void HandleUserLoginEventTrigger()
    {
        if(VulcanManager.LoggedUser != null && !m_UserLoginEventSent)
        {
            m_UserLoginEventSent = true;
            QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Constants.C_EVENT_VULCAN_UI_USER_LOGGED_IN, VulcanManager.LoggedUser);
        }
        else if(VulcanManager.LoggedUser == null && m_UserLoginEventSent)
        {
            m_UserLoginEventSent = false;
        }
    }

    // Loader managing the waiting for VULCan

    #region UIManagement
    //Bouttons handling to get to the exercices selection

    /// <summary>
    /// Handles the loggin buttons event.
    /// </summary>
    public void OnStartButtonClick()
    {
        showPanel(m_ClassesPanel);
    }

    /// <summary>
    /// Handles the offLine button event.
    /// </summary>
    public void OnOfflineButtonClick()
    {
        VulcanManager.InitOfflineMode();
        showPanel(m_ExercisesPanel);
    }

    /// <summary>
    /// Hides every panels the eventual loading one.
    /// </summary>
    public void hideAllPanels()
    {
        foreach (GameObject panel in m_AllPanels)
        {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Handles to display only the pPanel and left button one.
    /// </summary>
    /// <param name="pPanel">The Panel to be displayed.</param>
    public void showPanel(GameObject pPanel)
    {
        hideAllPanels();
        if (pPanel != null) { 
            pPanel.SetActive(true); 
        }
        m_LeftPanelManager.UpdateAnchors();
    }

    /// <summary>
    /// Displays or hands the loading elements.
    /// </summary>
    /// <param name="status">A boolean variable to define whether the loading elements should be dipslayed or not.</param>
    private void showLoading(bool status)
    {
        if (m_LoadingPanel != null)
        {
            m_LoadingPanel.SetActive(status);
        }
    }
    #endregion



    #region ExececiceManagement
    /// <summary>
    /// Handles the lauching of one exercice.
    /// </summary>
    /// <param name="pEx">The exercise to be launched.</param>
    public void LaunchExercise(Exercise pEx)
    {
        Instance.hideAllPanels();
        Instance.showPanel(Instance.m_InExercisePanel);

        if (m_VulcanSimulatorConfiguration == null)
        {
            Debug.LogError("No reference to the vulcan simulator configuration script");
            return;
        }

        if (m_VulcanSimulatorConfiguration.ContainsExerciseWithTag(pEx.tag))
        {
            VulcanManager.RunExercise(pEx);
            QuarevoSDKEventsManager.current.TriggerQuarevoEvent(Constants.C_EVENT_VULCAN_UI_EXERCISE_CONFIRM, pEx);
        }
        else
        {
            throw new ArgumentOutOfRangeException("Unrecognized exercise tag : " + pEx.tag + " Please add its tag to the VulcanSimulatorConfiguration component if it's a new exercise");
        }
    }

    /// <summary>
    /// Waiting loop for the result id to be fetched.
    /// </summary>
    /// <param name="pEx">the eexercice's data object.</param>
    /// <returns>IEnumerate.</returns>
    private IEnumerator WaitForResultId(Exercise pEx)
    {
        do
        {
            yield return null;
        }
        while (loading || VulcanManager.ResultId == null);
    }

    #endregion

    /// <summary>
    /// Return active panel (except loading panel).
    /// </summary>
    /// <returns>The active panel gameobject.</returns>
    public static GameObject GetActivePanel()
    {
        return Instance.m_AllPanels.Find(panel => panel.activeSelf && panel != Instance.m_LoadingPanel);
    }

    /// <summary>
    /// Shows a modal that allow to confirm or infirm the logout, if confirmed log out the trainee else close the modal.
    /// </summary>
    public void ShowLogoutConfirmModal()
    {
        if (!VulcanManager.OfflineModeEnabled && !loading && !m_ClassesPanel.activeSelf && !m_UsersPanel.activeSelf)
        {
            m_ParametersPanel.SetActive(false);
            m_Modal.Initialize(Quarevo.Localization.Localization.GetValue("LOGOUT_CONFIRM"));
            m_Modal.AddCustomActionButton(Quarevo.Localization.Localization.GetValue("YES"), delegate { LogoutTrainee(); showPanel(m_ClassesPanel);  });
            m_Modal.AddCloseModalButton(Quarevo.Localization.Localization.GetValue("CANCEL"));
        }
    }
    /// <summary>
    /// Shows a modal that allow to confirm or infirm the quit, if confirmed quit the app else close the modal.
    /// </summary>
    public void ShowQuitConfirmModal()
    {
        m_Modal.Initialize(Quarevo.Localization.Localization.GetValue("QUIT_CONFIRM"));
        m_Modal.AddCustomActionButton(Quarevo.Localization.Localization.GetValue("YES"), delegate { Quit(); });
        m_Modal.AddCloseModalButton(Quarevo.Localization.Localization.GetValue("CANCEL"));
    }

    /// <summary>
    /// Quit the app
    /// </summary>
    public void Quit()
    {
        Debug.Log("Exit app");
        Application.Quit();
    }
    /// <summary>
    /// Change trainee volume based on a volume slider 
    /// </summary>
    /// <param name="slider">Slider in the settings panel</param>
    public void SetVolume(Slider slider)
    {
        volumeValue = slider.value;
        AudioListener.volume = slider.value;
    }

    /// <summary>
    /// Turn on/off trainee volume, restoring the last slider volume when turned on
    /// </summary>
    /// <param name="status">Whether the volume is turned on</param>
    public void ToggleVolume(bool status)
    {
        AudioListener.volume = status ? volumeValue : 0;
    }

    /// <summary>
    /// Reset the running exercise
    /// </summary>
    public void ClearRunningExercise()
    {
        VulcanManager.RunningExercise = null;
    }

    /// <summary>
    /// Bind a vulcanui button component with an inline handler.
    /// </summary>
    /// <param name="pButton">The Button instance.</param>
    /// <param name="pDelegate">The inline method to be added as a listener.</param>
    /// <param name="pClear">An boolean to know whether we want to clear the button's listeners first or not.</param>
    public static void BindButton(Button pButton, VulcanUIManagerDelegate pDelegate, bool pClear = false)
    {
        EventTrigger lEventTrigger = pButton.gameObject.GetComponent<EventTrigger>();
        if (lEventTrigger != null)
        {
            EventTrigger.Entry lPointerUpEvent = new EventTrigger.Entry();
            lPointerUpEvent.eventID = EventTriggerType.PointerDown;
            lPointerUpEvent.callback.AddListener(delegate(BaseEventData b)
            {
                pDelegate();
            });
            lEventTrigger.triggers.Add(lPointerUpEvent);
        }
        else
        {
            if (pClear)
            {
                pButton.onClick.RemoveAllListeners();
            }
            pButton.onClick.AddListener(delegate { pDelegate(); });
        }
    }

    /// <summary>
    /// Toggle the colliders active states
    /// </summary>
    /// <param name="pColliders">Colliders list to toggle</param>
    public static void ToggleColliders(List<BoxCollider> pColliders)
    {
        foreach (BoxCollider collider in pColliders)
        {
            if (collider != null)
            {
                collider.enabled = !collider.enabled;
            }
        }
    }

    /// <summary>
    /// Show/hide pincode modal
    /// </summary>
    /// <param name="pState">Boolean indicating modal state</param>
    public void ShowPincodeModal(bool pState)
    {
        m_pincodeModal.SetActive(pState);
        if(pState)
        {
            m_pincodeCloseButton.SetActive(true);
        }
    }

    /// <summary>
    /// Disable the close button on pincode modal
    /// </summary>
    public void HidePicodeCloseButton()
    {
        m_pincodeCloseButton.SetActive(false);
    }

    public bool GetUseDomains()
    {
        return m_useDomains;
    }

    public VulcanSimulatorConfiguration GetSimulatorConfiguration()
    {
        return m_VulcanSimulatorConfiguration;
    }

    public void SetDisplayAndSendResults(VulcanUIResult pResult)
    {
        VulcanUIResultsManager resultManager = m_ResultsPanel.GetComponent<VulcanUIResultsManager>();

        if (resultManager != null)
        {
            resultManager.SetResultsAndSendToVulcan(pResult);
            showPanel(m_ResultsPanel);
        }
        else
        {
            Debug.LogError("VulcanUIResultsManager not found");
        }
    }
}
