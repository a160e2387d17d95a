/*
 * Connects the game's GameManager to the training SDK's exercises, users and results UI. Start
 * registers this object as the game's connector and subscribes to the exercise-confirm and
 * user-logged-in events. A confirmed exercise is stored in m_RunningExercise. Its simulation
 * variables then set the number of pieces to cut, the game mode, the animal, the helper toggles
 * and the ambient sound before the mission starts. When the mission ends, SendResults turns raw
 * results into sensor scores through the same exercise, and the UI manager shows the menu panels
 * again. Hand laterality follows the logged user and can also be toggled by hand.
 */
using Vulcan;
using UnityEngine;
using CutVR;
using CutVR.Sound;
using Vulcan.Objects.User;
using Vulcan.Objects.Pedagogy;
using System;
using System.Collections.Generic;

public class VulcanConnector : MonoBehaviour, IConnector
{
    /// <summary>
    /// Stays null until the first launch. While null, the helper flags read false and
    /// NonConformChance reads 30. ComputeSensor reads it directly, so SendResults relies on an
    /// exercise having been launched.
    /// </summary>
    Exercise m_RunningExercise = null;
    [SerializeField]
    UnityEngine.UI.Image m_LateralityPreview;
    [SerializeField]
    Sprite m_LeftHanded;
    [SerializeField]
    Sprite m_RightHanded;

    /// <summary>
    /// Keys of the simulation variables read from the running exercise.
    /// </summary>
    const string __VAR_NB_MEAT = "CUTVR._SIMULATION_VARS_.SUPPLY";
    const string __VAR_NEXT_MEAT_HELPER = "CUTVR._SIMULATION_VARS_.NEXT_PART_HELPER";
    const string __VAR_KNIFE_ARC_HELPER = "CUTVR._SIMULATION_VARS_.SHARPENING_HELPER";
    const string __VAR_MEAT_ARC_HELPER = "CUTVR._SIMULATION_VARS_.MEAT_ARC_HELPER";
    const string __VAR_VALID_BOX_AUDIO_HELPER = "CUTVR._SIMULATION_VARS_.VALID_BOX_AUDIO_HELPER";
    const string __VAR_AMBIANT_SOUND = "CUTVR._SIMULATION_VARS_.AMBIANT_SOUND";
    const string __VAR_NON_CONFORM = "CUTVR._SIMULATION_VARS_.NON_CONFORM";

    /// <summary>
    /// Exercise tags that GetConsign maps to an Animal.
    /// </summary>
    const string __CHICKEN_FULL = "CUTVR.CHICKEN.FULLCUT";
    const string __DUCK_FULL = "CUTVR.DUCK.FULLCUT";
    const string __DUCK_FULL2 = "CUTVR.DUCK.FULLCUT2";
    const string __DUCK_THIGH = "CUTVR.DUCK.THIGH";
    const string __DUCK_FILLET = "CUTVR.DUCK.FILLET";
    const string __DUCK_WING_STRIP = "CUTVR.DUCK.WING_STRIP";

    const string __MINIGAME = "CUTVR.MINIGAME.NINJA";

    /// <summary>
    /// Sensor tags, also used as the keys of the score dictionary sent to the results UI.
    /// </summary>
    const string __CUT_SCORE = "CUTVR._SENSORS_.CUT_PROCESS";
    const string __QUALITY_SCORE = "CUTVR._SENSORS_.QUALITY_CONTROL";
    const string __KNIFE_SCORE = "CUTVR._SENSORS_.KNIFE_UPKEEP";
    const string __AVERAGE_TIME = "CUTVR._SENSORS_.AVERAGE_TIME";

    void Start()
    {
        GameManager.instance.SetConnector(this);

        Quarevo.SDK.QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(Quarevo.SDK.Constants.C_EVENT_VULCAN_UI_EXERCISE_CONFIRM, OnExerciseLaunch);
        Quarevo.SDK.QuarevoSDKEventsManager.current.SubscribeQuarevoEvent(Quarevo.SDK.Constants.C_EVENT_VULCAN_UI_USER_LOGGED_IN, OnUserLogged);
    }

    void OnExerciseLaunch(object pExerciseInfos)
    {
        // The exercise is stored first because AmbiantSoundActive and later sensor lookups read
        // it.
        m_RunningExercise = (Exercise)pExerciseInfos;
        var nbMeat = m_RunningExercise.getSimulationVar(__VAR_NB_MEAT);
        // A missing variable or a non-numeric value falls back to one piece. For example, "3"
        // gives 3, while "abc" or an absent variable gives 1.
        if (!int.TryParse(nbMeat?.value, out int x))
        {
            x = 1;
        }
        SetRemaingMeats(x);
        var o = m_RunningExercise.tag;
        // The minigame tag selects Ninja mode and sets no animal. Any other tag must be one
        // GetConsign knows, or the launch throws before the panels switch.
        if (o.Equals(__MINIGAME))
        {
            SetGameMode(GameManager.GameMode.Ninja);
        }
        else
        {
            SetGameMode(GameManager.GameMode.Evaluation);
            SetMeat(GetConsign(m_RunningExercise.tag));
        }

        VulcanUIManager.Instance.m_LeftPanel.gameObject.SetActive(false);
        VulcanUIManager.Instance.m_LayoutPanel.gameObject.SetActive(false);
        VulcanUIManager.Instance.m_InExercisePanel.gameObject.SetActive(true);

        // Ambient sound is on only when the exercise's variable is exactly "true".
        GameManager.instance.SetAmbiantActive(AmbiantSoundActive());

        StartExercise();
    }

    public void SwitchLaterality(UserLateralityEnum newLaterality)
    {
        if (newLaterality == UserLateralityEnum.LEFT_HANDED)
        {
            HandManager.instance.SelectLeftLaterality();
            m_LateralityPreview.sprite = m_LeftHanded;
        }
        else
        {
            HandManager.instance.SelectRightLaterality();
            m_LateralityPreview.sprite = m_RightHanded;
        }
    }

    public void QuitMission()
    {
        QuitMission(true);
    }

    /// <summary>
    /// Reports an all-zero result for the four sensors and zero total time, with the final
    /// constructor flag set to true, unlike SendResults. It then restores the menu panels and tells
    /// the game to quit the mission.
    /// </summary>
    public void QuitMission(bool goToMainUI)
    {
        VulcanUIResult result = new VulcanUIResult(new Dictionary<string, float>(), 0, string.Empty, null, true);
        result.sensorsScores.Add(__AVERAGE_TIME, 0);
        result.sensorsScores.Add(__CUT_SCORE, 0);
        result.sensorsScores.Add(__KNIFE_SCORE, 0);
        result.sensorsScores.Add(__QUALITY_SCORE, 0);

        VulcanUIManager.Instance.m_LeftPanel.gameObject.SetActive(true);
        VulcanUIManager.Instance.m_LayoutPanel.gameObject.SetActive(true);
        VulcanUIManager.Instance.SetDisplayAndSendResults(result);
        GameManager.instance.QuitMission();
    }

    public void SwitchLaterality()
    {
        // Toggles the hand setting: right goes to left, and any other current laterality goes to
        // right.
        SwitchLaterality(HandManager.instance.userLaterality == UserLaterality.Right ? UserLateralityEnum.LEFT_HANDED : UserLateralityEnum.RIGHT_HANDED);
    }

    void OnUserLogged(object userInfos)
    {
        var user = userInfos as User;
        // Laterality is applied at the end of the frame instead of directly inside the login event
        // callback.
        this.ExecuteAtEndOfFrame(() =>
        {
            SwitchLaterality(user.laterality);
        });
    }

    public bool IsUserLogged()
    {
        return VulcanManager.LoggedUser != null;
    }

    public void AskUserConnection()
    {
    }

    public void Logout()
    {
        VulcanManager.LogoutTrainee();
    }

    public void ExerciseSelection()
    {
    }

    public void StartExercise()
    {
        GameManager.instance.StartMission();
    }

    public void AbortExercise()
    {
    }
    public void ReportEvent(float timeSec, string title, string desc, bool isSuccess, string value)
    {
        return;
    }

    public void SetGameMode(GameManager.GameMode gameMode)
    {
        GameManager.GetInstance().gameMode = gameMode;
    }

    public void SetRemaingMeats(int units)
    {
        Debug.Log($"Set {units} units to cut");
        GameManager.instance.nbUnitsToCut = units;
    }

    /// <summary>
    /// Maps an exercise tag to the animal to spawn. An unknown tag throws NotImplementedException.
    /// </summary>
    Animal GetConsign(string tag)
    {
        switch (tag)
        {
            case __CHICKEN_FULL:
                return Animal.Chicken;
            case __DUCK_FULL:
                return Animal.DuckFullCut;
            case __DUCK_FULL2:
                return Animal.DuckFullCut2;
            case __DUCK_THIGH:
                return Animal.DuckCutPart1;
            case __DUCK_FILLET:
                return Animal.DuckCutPart2;
            case __DUCK_WING_STRIP:
                return Animal.DuckCutPart3;
            default:
                throw new NotImplementedException("Tag " + tag + " not implemented");
        }
    }

    public void SetMeat(Animal animal)
    {
        GameManager.instance.animal = animal;
    }

    /// <summary>
    /// Uses the first sensor of the running exercise whose tag matches. The RANGE method uses range
    /// computation, and any other method uses the overflow variant. The result is scaled by 100, so
    /// 0.75 becomes 75. A missing sensor scores 0.
    /// </summary>
    float ComputeSensor(string tag, float value)
    {
        var sensor = m_RunningExercise.sensors.Find(p => p.tag.Equals(tag));
        if (sensor != null)
        {
            return VulcanExtensions.Compute(sensor, value, sensor.method == SensorScoreMethodEnum.RANGE ? VulcanExtensions.ComputeMethod.RangeComputation : VulcanExtensions.ComputeMethod.OverflowRangeComputation) * 100;
        }
        return 0;
    }

    public void SendResults(CutVR.Result result)
    {
        // The total time is passed in seconds, and the average time per piece is likewise
        // converted to seconds below. The error values are passed to the sensors as they are.
        VulcanUIResult uiResult = new VulcanUIResult(new Dictionary<string, float>(), (float)result.totalTime.TotalSeconds, string.Empty, null, false);
        uiResult.sensorsScores.Add(__AVERAGE_TIME, ComputeSensor(__AVERAGE_TIME, (float)result.averageTimePerPiece.TotalSeconds));
        uiResult.sensorsScores.Add(__CUT_SCORE, ComputeSensor(__CUT_SCORE, result.cutError));
        uiResult.sensorsScores.Add(__KNIFE_SCORE, ComputeSensor(__KNIFE_SCORE, result.knifeError));
        uiResult.sensorsScores.Add(__QUALITY_SCORE, ComputeSensor(__QUALITY_SCORE, result.hematomaError));

        VulcanUIManager.Instance.m_LeftPanel.gameObject.SetActive(true);
        VulcanUIManager.Instance.m_LayoutPanel.gameObject.SetActive(true);
        VulcanUIManager.Instance.SetDisplayAndSendResults(uiResult);

    }

    public void SetEnglish()
    {
        Quarevo.Localization.Localization.instance.SetLanguage(Quarevo.Localization.Language.English);
    }

    public void SetFrench()
    {
        Quarevo.Localization.Localization.instance.SetLanguage(Quarevo.Localization.Language.French);
    }

    bool TryGetBoolValue(string varName)
    {
        // Returns false when there is no exercise or no such variable. Only the exact lowercase
        // "true" counts, so "True" reads as false.
        return m_RunningExercise?.getSimulationVar(varName)?.value.Equals("true") ?? false;
    }

    int TryGetIntValue(string varName)
    {
        // Returns 30 when the exercise or variable is missing or the value is not an integer.
        if (!int.TryParse(m_RunningExercise?.getSimulationVar(varName)?.value, out int val))
        {
            return 30;
        }
        return val;
    }

    public bool NextMeatHelperActive()
    {
        return TryGetBoolValue(__VAR_NEXT_MEAT_HELPER);
    }

    public bool MeatArcHelperActive()
    {
        return TryGetBoolValue(__VAR_MEAT_ARC_HELPER);
    }

    public bool KnifeArcHelperActive()
    {
        return TryGetBoolValue(__VAR_KNIFE_ARC_HELPER);
    }

    public bool ValidBoxAudioHelper()
    {
        return TryGetBoolValue(__VAR_VALID_BOX_AUDIO_HELPER);
    }

    public bool AmbiantSoundActive()
    {
        return TryGetBoolValue(__VAR_AMBIANT_SOUND);
    }

    public int NonConformChance()
    {
        return TryGetIntValue(__VAR_NON_CONFORM);
    }
}
