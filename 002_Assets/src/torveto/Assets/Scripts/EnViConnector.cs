/*
 * Main-menu and session bridge between the UI and GameManager. Button handlers write the game
 * mode, animal, unit count and ninja difficulty into GameManager, then refresh the mission labels
 * from it. It registers itself as GameManager's connector and listens to OnStartMission; during a
 * mission it tracks validation presses and unsubscribes at OnEndMission. The m_OnlineSession flag,
 * set by Login, Guest and Logout, decides whether the mission start, the per-score states and the
 * mission end are sent to ReportingManager. SendResults scores the raw Result, shows it on the
 * results panel, then reports it.
 */
using System.Collections.Generic;
using CutVR;
using SeldeTro.nWebservice;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EnViConnector : MonoBehaviour, IConnector
{
    [SerializeField] private Text m_MissionName;
    [SerializeField] private Text m_MissionDescription;
    [SerializeField] private Text m_MissionTimer;
    [SerializeField] private Text m_PreviousTimer;
    [SerializeField] private Text m_Remaining;
    [SerializeField] private Text m_MeatName;
    [SerializeField] private Image m_MissionPreview;
    [SerializeField] private Image m_HandPreview;
    [SerializeField] private Sprite m_LeftHandPreview;
    [SerializeField] private Sprite m_RightHandPreview;
    [SerializeField] private Text m_LateralityText;
    [SerializeField] private EnViScreenManager m_ScreenManager;
    [SerializeField] private Button m_StatsButton;
    [SerializeField] private EVUIResults m_ResultUI;
    /// <summary>
    /// Scenario and ninja mission buttons. EnableScenarioMissions and EnableNinjaMissions show one
    /// list and hide the other.
    /// </summary>
    [SerializeField] private List<Button> m_ScenarioMissions = new List<Button>();
    [SerializeField] private List<Button> m_NinjaMissions = new List<Button>();

    /// <summary>
    /// Resolved in Start from the screen manager's login screen, so Login() relies on Start having
    /// run.
    /// </summary>
    private EVLogin m_Login;
    /// <summary>
    /// Cached by Update once GameManager provides it.
    /// </summary>
    private Timers m_Timers;

    /// <summary>
    /// Gates every ReportingManager call except Login and Logout. It starts offline.
    /// </summary>
    private bool m_OnlineSession = false;
    /// <summary>
    /// True while the scenario list is shown. The two Enable methods return early when the
    /// requested list is already visible, which keeps the current selection and labels as they are.
    /// </summary>
    private bool m_ScenarioMenu = false;

    public void AskUserConnection()
    {
        m_ScreenManager.ShowLogin();
    }

    public void ExerciseSelection()
    {
        m_ScreenManager.ShowMain();
    }

    public void Guest()
    {
        ExerciseSelection();
        m_OnlineSession = false;
    }

    public void Login()
    {
        // Clears any previously selected learner before logging in, so the stats button falls back
        // to the logged user.
        Webservice.mSelectedApprenant = null;
        SeldeTro.ReportingManager.Login(m_Login.login, m_Login.password, (res, err) =>
        {
            // Only a successful callback sets the session online and moves to the main screen. On
            // failure the login screen stays as it is.
            if (res)
            {
                Debug.Log("Logged");
                m_OnlineSession = true;
                ExerciseSelection();
            }
            else
            {
                m_OnlineSession = false;
                Debug.LogError("Login error: " + err);
            }
        });
    }

    public bool IsUserLogged()
    {
        return m_OnlineSession;
    }

    public void Logout()
    {
        // Logout is sent with no callback, and the flag drops to offline at once without waiting
        // for the server.
        SeldeTro.ReportingManager.Logout(null);
        m_ScreenManager.ShowLogin();
        m_OnlineSession = false;
    }

    public void ReportEvent(float timeSec, string title, string desc, bool isSuccess, string value)
    {
        SeldeTro.ReportingManager.ReportEvent(timeSec, title, desc, isSuccess, value, null);
    }

    public void SwitchHand()
    {
        HandManager.SwitchHand();
        UpdateHandPreview();
    }

    public void SetLeftHand()
    {
        HandManager.instance.SelectLeftLaterality();
    }

    public void SetRightHand()
    {
        HandManager.instance.SelectRightLaterality();
    }

    /// <summary>
    /// Shows or hides every button. If no button in the list reports isSelected, it selects the
    /// first one, so the list always ends with a selection. An empty list is left untouched.
    /// </summary>
    private void SetActiveList(List<Button> list, bool active)
    {
        bool selected = false;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(active);
            if(list[i].GetComponent<SeldeTro.CustomButton>().isSelected)
            {
                selected = true;
            }
        }

        if(!selected && list.Count > 0)
        {
            list[0].GetComponent<SeldeTro.CustomButton>().Select(true);
        }
    }

    private void EnableNinjaMissions()
    {
        if(!m_ScenarioMenu)
        {
            return;
        }

        m_ScenarioMenu = false;
        SetActiveList(m_NinjaMissions, true);
        SetActiveList(m_ScenarioMissions, false);
        UpdateMissionName();
        UpdateMissionDescription();
        UpdateMissionPreviewPicture();
    }

    private void EnableScenarioMissions()
    {
        if (m_ScenarioMenu)
        {
            return;
        }

        m_ScenarioMenu = true;
        SetActiveList(m_NinjaMissions, false);
        SetActiveList(m_ScenarioMissions, true);
        UpdateMissionName();
        UpdateMissionDescription();
        UpdateMissionPreviewPicture();
    }

    /// <summary>
    /// Training and Evaluation share the scenario list; only the mode stored in GameManager
    /// differs.
    /// </summary>
    public void SetTrainingMode()
    {
        SetGameMode(GameManager.GameMode.Training);
        EnableScenarioMissions();
    }

    public void SetEvaluationMode()
    {
        SetGameMode(GameManager.GameMode.Evaluation);
        EnableScenarioMissions();
    }

    public void SetNinjaMode()
    {
        SetGameMode(GameManager.GameMode.Ninja);
        EnableNinjaMissions();
    }

    public void SetGameMode(GameManager.GameMode gameMode)
    {
        GameManager.GetInstance().gameMode = gameMode;

        UpdateMissionName();
    }


    public void SetRemaingMeats(int units)
    {
        GameManager.GetInstance().nbUnitsToCut = units;
        UpdateMissionName();
    }

    public void SetNinjaDifficulty(int difficulty)
    {
        // Clamped to 0–2 before the cast, so 5 becomes 2 and -1 becomes 0.
        GameManager.instance.SetNinjaDifficulty((GameManager.NinjaDifficulty)Mathf.Clamp(difficulty, 0, 2));
        UpdateMissionName();
        UpdateMissionDescription();
        UpdateMissionPreviewPicture();
    }

    public void SetChicken()
    {
        SetMeat(Animal.Chicken);
    }

    public void SetDuckPart1()
    {
        SetMeat(Animal.DuckCutPart1);
    }

    public void SetDuckPart2()
    {
        SetMeat(Animal.DuckCutPart2);
    }

    public void SetDuckPart3()
    {
        SetMeat(Animal.DuckCutPart3);
    }

    public void SetDuckFull()
    {
        SetMeat(Animal.DuckFullCut);
    }

    public void SetDuckFull2()
    {
        SetMeat(Animal.DuckFullCut2);
    }

    public void SetMeat(Animal animal)
    {
        GameManager.GetInstance().animal = animal;
        UpdateMissionName();
        UpdateMissionDescription();
        UpdateMissionPreviewPicture();
    }

    private void UpdateMissionPreviewPicture()
    {
        m_MissionPreview.sprite = GameManager.GetInstance().GetPreviewImage();
    }

    private void UpdateMissionDescription()
    {
        m_MissionDescription.text = GameManager.GetInstance().GetMissionDescription();
    }

    /// <summary>
    /// Evaluation and Training names come from localization and Ninja is a fixed label. Any other
    /// mode gives an empty string.
    /// </summary>
    private string GetGameModeName(GameManager.GameMode gameMode)
    {
        switch (gameMode)
        {
            case GameManager.GameMode.Evaluation:
                {
                    return LocalizationShortcuts.UI.EVALUATION;
                }
            case GameManager.GameMode.Training:
                {
                    return LocalizationShortcuts.UI.TRAINING;
                }
            case GameManager.GameMode.Ninja:
                {
                    return "Ninja";
                }
        }

        return "";
    }

    private void UpdateMissionName()
    {
        string gameMode = GetGameModeName(GameManager.GetInstance().gameMode);
        // Any animal other than Chicken, including every duck part, is labelled duck. The ?? keeps
        // a null localized string away from the label.
        string animal = GameManager.GetInstance().animal == Animal.Chicken ? LocalizationShortcuts.UI.CHICKEN : LocalizationShortcuts.UI.DUCK;
        // Produces "[mode] mission", for example "[Ninja] " followed by GameManager's mission
        // name.
        m_MissionName.text = string.Format("[{0}] {1}", gameMode, GameManager.GetInstance().GetMissionName());
        m_MeatName.text = animal ?? "";
    }

    public void StartExercise()
    {
        // Ambient sound is turned on only for a five-unit evaluation, the same condition
        // AmbiantSoundActive reports.
        GameManager.instance.SetAmbiantActive(GameManager.instance.gameMode == GameManager.GameMode.Evaluation && GameManager.instance.nbUnitsToCut == 5);

        GameManager.instance.StartMission();
    }

    public void QuitMission()
    {
        GameManager.instance.QuitMission();
    }

    private void UpdateRemaining()
    {
        // Shows units done over the total: with 5 to cut and 3 remaining this reads "2 / 5".
        m_Remaining.text = string.Format("{0} / {1}", GameManager.instance.nbUnitsToCut - GameManager.instance.remainingUnits, GameManager.instance.nbUnitsToCut);
    }

    /// <summary>
    /// Runs at OnEndMission and removes the handlers that StartMission added, so the next start
    /// subscribes them again.
    /// </summary>
    private void EndMission()
    {
        GameManager.instance.OnValidationButtonPressed -= UpdateRemaining;
        GameManager.instance.OnEndMission -= EndMission;
    }

    /// <summary>
    /// Handler for GameManager.OnStartMission, subscribed in Start. It subscribes the per-mission
    /// handlers, then refreshes the counter and the name.
    /// </summary>
    private void StartMission()
    {
        GameManager.instance.OnValidationButtonPressed += UpdateRemaining;
        GameManager.instance.OnEndMission += EndMission;

        UpdateRemaining();

        UpdateMissionName();

        if (IsUserLogged())
        {
            // The mission id joins the numeric mode, the remaining unit count and the mission key
            // with no separator, so mode 1 with 5 units gives "15" followed by the key. The name
            // comes from the label refreshed just above and the description from its last set
            // text. Only Evaluation maps to MissionMode.Evaluation; every other mode maps to
            // Formation.
            SeldeTro.ReportingManager.StartMission(string.Format("{0}{1}{2}", (int)GameManager.GetInstance().gameMode, GameManager.GetInstance().remainingUnits, GameManager.GetInstance().GetMissionKey()), m_MissionName.text, m_MissionDescription.text, GameManager.instance.gameMode == GameManager.GameMode.Evaluation ? MissionMode.Evaluation : MissionMode.Formation, (res, err) =>
            {
                if (res)
                {
                    Debug.Log("Start Mission request done !");
                }
                else
                {
                    Debug.LogError("Start Mission request Error: " + err);
                }
            });
        }
    }

    private void UpdateHandPreview()
    {
        // Any laterality other than Left gets the right-hand sprite and text.
        if(HandManager.instance.userLaterality == UserLaterality.Left)
        {
            m_HandPreview.sprite = m_LeftHandPreview;
            m_LateralityText.text = "Mode " + LocalizationShortcuts.UI.LEFT_HANDED;
        }
        else
        {
            m_HandPreview.sprite = m_RightHandPreview;
            m_LateralityText.text = "Mode " + LocalizationShortcuts.UI.RIGHT_HANDED;
        }
    }

    void Start()
    {
        // The screen manager's login object must carry an EVLogin component.
        m_Login = m_ScreenManager.login.GetComponent<EVLogin>();
        GameManager.instance.OnStartMission += StartMission;
        GameManager.instance.SetConnector(this);

        UpdateHandPreview();

        m_StatsButton.onClick.AddListener(() =>
        {
            // The selected learner takes priority over the logged user. With neither, the id stays
            // empty and the click does nothing; otherwise the stats URL is fetched and opened with
            // Application.OpenURL.
            string apprenantId = "";

            if(Webservice.mSelectedApprenant != null)
            {
                apprenantId = Webservice.mSelectedApprenant.idPerso;
            }
            else
            {
                apprenantId = Webservice.mLoggedUser != null ? Webservice.mLoggedUser.idPerso : "";
            }

            if (apprenantId != "")
            {
                Webservice.GetUrlGoToStats(apprenantId, (res, str) =>
                {
                    if (res)
                    {
                        Application.OpenURL(str);
                    }
                    else
                    {
                        Debug.LogError("Stats not possible: " + str);
                    }
                });
            }
        });
    }

    void Update()
    {
        // Timers is fetched until GameManager has one. The frame that finds it only caches it, so
        // the labels start updating on the next frame.
        if (!m_Timers)
        {
            m_Timers = GameManager.instance.timers;
        }
        else
        {
            m_MissionTimer.text = m_Timers.timer;
            m_PreviousTimer.text = m_Timers.previousTimer;
        }
    }

    private void ReportScore(string name, bool succeed, string value)
    {
        SeldeTro.ReportingManager.ReportState(name, "", succeed, value, (res, err) =>
        {
            if (res)
            {
                Debug.Log("ReportState request done !");
            }
            else
            {
                Debug.LogError("ReportState request Error: " + err);
            }
        });
    }

    /// <summary>
    /// Maps value to 1 below min, 0 at or above max, and linearly between them: with min 9 and max
    /// 14, a value of 11.5 gives 1 - 2.5/5 = 0.5.
    /// </summary>
    float GetScoreMinTarget(float min, float max, float value)
    {
        if (value < min) return 1;
        if (value >= max) return 0;
        if (min == max) return Mathf.NaN;
        return 1 - (value - min) / (max - min);
    }

    private void ComputeResults(CutVR.Result result)
    {
        // Each error takes one point off 3, with a floor of 0: one cut error gives 2, and four or
        // more give 0.
        result.cutScore = Mathf.Clamp(3 - result.cutError, 0, 3);
        result.qualityScore = Mathf.Clamp(3 - result.hematomaError, 0, 3);
        // Knife errors cost two points each: one error gives 1, and two or more give 0.
        result.knifeScore = Mathf.Clamp(3 - (result.knifeError * 2), 0, 3);
        // Turns the average seconds per piece into half-point steps from 0 to 3. 11.5 s gives 0.5,
        // times 6 is 3, truncated to 3, times 0.5 is 1.5. Under 9 s gives 3, and 14 s or more
        // gives 0.
        result.timeScore = (int)(GetScoreMinTarget(9, 14, (float)result.averageTimePerPiece.TotalSeconds) * 6) * 0.5f;

        // Four components of at most 3 each, so dividing by 12 gives a value from 0 to 1.
        result.globalScore = (result.cutScore + result.qualityScore + result.knifeScore + result.timeScore) / 12.0f;
        // Success needs roughly ten of the twelve points: 10/12 ≈ 0.833 passes and 9.5/12 ≈ 0.79
        // fails.
        result.isSuccess = result.globalScore >= 0.83f;
    }

    /// <summary>
    /// Any count outside 1 to 3, including 0, gives an empty string.
    /// </summary>
    private string GetStarsEmoji(int value)
    {
        switch (value)
        {
            case 1:
                {
                    return "⭐";
                }
            case 2:
                {
                    return "⭐⭐";
                }
            case 3:
                {
                    return "⭐⭐⭐";
                }
        }

        return "";
    }

    private string GetResultLine(int nbStars, string comment)
    {
        return GetStarsEmoji(nbStars) + " | " + comment;
    }


    public void SendResults(CutVR.Result result)
    {
        // Scoring must run first, because the panel and the reports read the scores it writes into
        // result.
        ComputeResults(result);
        m_ResultUI.UpdateResults(result);

        if (IsUserLogged())
        {
            // Cut, hematoma and time count as succeeded above one star, and knife above zero. The
            // int cast drops half stars, so a time score of 2.5 shows two stars.
            ReportScore(LocalizationShortcuts.UI.CUT_SCORE, result.cutScore > 1, GetResultLine((int)result.cutScore, string.Format("{0} {1}", result.cutError, LocalizationShortcuts.UI.ERRORS(result.cutError))));
            ReportScore(LocalizationShortcuts.UI.HEMATOMA_SCORE, result.qualityScore > 1, GetResultLine((int)result.qualityScore, string.Format("{0} {1}", result.hematomaError, LocalizationShortcuts.UI.ERRORS(result.hematomaError))));
            ReportScore(LocalizationShortcuts.UI.KNIFE_SCORE, result.knifeScore > 0, GetResultLine((int)result.knifeScore, string.Format("{0} {1}", result.knifeError, LocalizationShortcuts.UI.ERRORS(result.knifeError))));
            ReportScore(LocalizationShortcuts.UI.TIME_SCORE, result.timeScore > 1, GetResultLine((int)result.timeScore, result.averageTime.ToString(@"mm\:ss")));

            // The end-of-mission report takes the Result's own IsMissionSuccess() and
            // GetGlobalScore(), plus the total time in seconds and an empty comment.
            SeldeTro.ReportingManager.EndMission(result.IsMissionSuccess(), result.GetGlobalScore(), (float)result.totalTime.TotalSeconds, "", (res, err) =>
            {
                if (res)
                {
                    Debug.Log("End Mission request done !");
                }
                else
                {
                    Debug.LogError("End Mission request Error: " + err);
                }
            });
        }
        else
        {
            Debug.Log("Offline session, don't send results.");
        }
    }

    public void AbortExercise()
    {
        if (IsUserLogged())
        {
            // An abort is reported as a failed mission with zero score and zero time, carrying the
            // localized abort message.
            SeldeTro.ReportingManager.EndMission(false, 0, 0, LocalizationShortcuts.UI.MISSION_ABORT, (res, err) =>
            {
                if (res)
                {
                    Debug.Log("End Mission request done !");
                }
                else
                {
                    Debug.LogError("End Mission request Error: " + err);
                }
            });
        }
        else
        {
            Debug.Log("Offline session, don't send results.");
        }
    }

    /// <summary>
    /// The four helper queries are on only in Training mode.
    /// </summary>
    public bool NextMeatHelperActive()
    {
        return GameManager.instance.gameMode == GameManager.GameMode.Training;
    }

    public bool MeatArcHelperActive()
    {
        return GameManager.instance.gameMode == GameManager.GameMode.Training;
    }

    public bool KnifeArcHelperActive()
    {
        return GameManager.instance.gameMode == GameManager.GameMode.Training;
    }

    public bool ValidBoxAudioHelper()
    {
        return GameManager.instance.gameMode == GameManager.GameMode.Training;
    }

    public bool AmbiantSoundActive()
    {
        return GameManager.instance.gameMode == GameManager.GameMode.Evaluation && GameManager.instance.nbUnitsToCut == 5;
    }

    /// <summary>
    /// Returns the constant 30 for every mode and difficulty.
    /// </summary>
    public int NonConformChance()
    {
        return 30;
    }
}
