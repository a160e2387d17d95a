/*
 * Runs a meat-cutting exercise. StartMission reads helper options from the connector, resets
 * timers, counters and boxes, and spawns the first animal from its per-animal configuration. Each
 * ValidateCut records that animal's time and then either spawns the next animal or ends the
 * mission. Parts reported through MeatPartCut are appended in order to the current animal's
 * record, and GetNextStep walks that record against the configured cut order to drive the
 * next-part helper. Outside Ninja mode, EndMission runs the same walk in AnalyzeCut and sends the
 * results through the connector. The boxes, timers, UIs and connector must be injected through the
 * Set methods before StartMission, and the single instance is reached through the static accessor.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Quarevo.Localization;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Per-animal settings edited in the inspector; every lookup by animal uses List.Find, so only
    /// the first entry for a given animal is ever used.
    /// </summary>
    [Serializable]
    public class AnimalConfiguration
    {
        [SerializeField]
        private Animal m_Animal;

        [SerializeField]
        private string m_MissionKey;

        [SerializeField]
        private Sprite m_MissionPreviewImage;

        [SerializeField]
        private Transform m_Prefab;

        [SerializeField]
        public List<AudioClip> m_MissionStartClips;

        [SerializeField]
        public List<AudioClip> m_MissionEndClip;

        /// <summary>
        /// Ordered steps in which this animal's parts are expected to be cut; GetNextStep and
        /// AnalyzeCut consume copies of it from the front.
        /// </summary>
        [SerializeField]
        public List<Step> m_CutOrder = new List<Step>();

        public Animal animal => m_Animal;
        public string missionKey => m_MissionKey;
        public Sprite missionPreviewImage => m_MissionPreviewImage;
        public Transform prefab => m_Prefab;
        public List<Step> cutOrder => m_CutOrder;
    }

    [Serializable]
    public class Step
    {
        [SerializeField]
        List<MeatPart.PartName> m_ValidParts = new List<MeatPart.PartName>();

        [SerializeField]
        bool m_Skippable;

        [SerializeField]
        MeatPart.PartName m_PartTrashToSkip;

        public List<MeatPart.PartName> GetValidPartList()
        {
            // A copy, so callers cannot alter the configured list.
            return new List<MeatPart.PartName>(m_ValidParts);
        }

        /// <summary>
        /// In normal mode the part must be one of the valid parts; in trash mode the step matches
        /// only when it is skippable and the part is exactly its trash part, so a non-skippable
        /// step never matches in trash mode.
        /// </summary>
        public bool MatchStep(MeatPart.PartName part, bool trash=false)
        {
            if (!trash)
                return m_ValidParts.Contains(part);
            else
                return m_Skippable && m_PartTrashToSkip == part;
        }
        /// <summary>
        /// Joins the valid part names with "|", for example parts A and B give "A|B"; used in error
        /// logs.
        /// </summary>
        public string WaitedTypesToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_ValidParts.Count; i++)
            {
                if (i > 0)
                    sb.Append("|");
                sb.Append(m_ValidParts[i]);
            }

            return sb.ToString();
        }
    }

    /// <summary>
    /// Preview sprite per Ninja difficulty, looked up by GetPreviewImage.
    /// </summary>
    [Serializable]
    private class NinjaPreview
    {
        [SerializeField]
        private NinjaDifficulty m_Difficulty;

        [SerializeField]
        private Sprite m_Sprite;

        public NinjaDifficulty difficulty => m_Difficulty;

        public Sprite sprite => m_Sprite;
    }

    /// <summary>
    /// Record for one spawned animal: the instance is compared by reference to find the current
    /// animal's record, cut parts are kept in cut order, and time holds the timers' elapsed time at
    /// validation.
    /// </summary>
    protected class MeatData
    {
        public Animal animal;
        public Transform instance;
        public List<MeatPart> m_CutMeatParts = new List<MeatPart>();
        public TimeSpan time;
    }

    public enum GameMode
    {
        Training,
        Evaluation,
        Ninja
    }

    public enum GameState
    {
        None,
        Playing,
        Aborted,
        Finished
    }

    public enum NinjaDifficulty
    {
        OPERATOR,
        SKIRMISHER,
        CHIEF
    }

    [SerializeField]
    private List<AnimalConfiguration> m_AnimalPrefabs;

    [SerializeField]
    private GameObject m_TeleportController;

    [SerializeField]
    private Transform m_PlayerRoot;

    [SerializeField]
    private Transform m_ScenarioPosition;

    [SerializeField]
    private Transform m_NinjaPosition;

    [SerializeField]
    private List<NinjaPreview> m_NinjaPreviewSprites = new List<NinjaPreview>();

    /// <summary>
    /// Set by the first Awake; later instances destroy themselves.
    /// </summary>
    private static GameManager s_Instance;
    private RotationDisk m_RotationDisk;
    private List<MeatData> m_CutDatas = new List<MeatData>();
    private Transform m_CurrentAnimal;
    private Box m_HematomaBox;
    private Box m_ValidBox;
    private CutPlank m_CutPlank;
    private Timers m_Timers;
    private Animal m_Animal;
    /// <summary>
    /// Animals still to spawn after the current one; see StartMission.
    /// </summary>
    private int m_RemainingUnits;
    /// <summary>
    /// This default bypasses SetGameMode, so player placement and teleport state apply only once
    /// the mode is set explicitly.
    /// </summary>
    private GameManager.GameMode m_GameMode = GameManager.GameMode.Evaluation;
    private GameManager.GameState m_GameState;
    private int m_NbUnitsToCut = 1;
    private Transform m_MeatsRoot;
    private IResultsUI m_ResultUI;
    private IConnector m_Connector;
    private TVUI m_TVUI;
    /// <summary>
    /// Incremented by the knife at most once per worn episode and passed unchanged to the results.
    /// </summary>
    private int m_KnifeCutError;
    /// <summary>
    /// Counts both floor falls and plank contaminations; AnalyzeCut starts the animal error count
    /// from it.
    /// </summary>
    private int m_MeatFallError;
    private NinjaDifficulty m_Difficulty;
    /// <summary>
    /// Tracks whether the ambient handlers are subscribed, so SetAmbiantActive adds or removes them
    /// only once.
    /// </summary>
    private bool m_AmbiantSound;
    private bool m_NextMeatHelper;
    private bool m_KnifeArcHelper;
    private bool m_MeatArcHelper;
    private bool m_ValidBoxAudioHelper;
    /// <summary>
    /// Default value until StartMission replaces it with the connector's value.
    /// </summary>
    private int m_ConformityChance = 30;

    public static GameManager instance
    {
        get { return s_Instance; }
    }

    public static GameManager GetInstance()
    {
        return s_Instance;
    }

    public Transform currentAnimal
    {
        get
        {
            return m_CurrentAnimal;
        }
    }

    public RotationDisk GetRotationDisk()
    {
        return m_RotationDisk;
    }

    public Transform GetPrefab(Animal animal)
    {
        // Null when no configuration lists this animal.
        return m_AnimalPrefabs.Find(p => p.animal == animal)?.prefab;
    }

    public AnimalConfiguration GetConfiguration(Animal animal)
    {
        return m_AnimalPrefabs.Find(p => p.animal == animal);
    }

    /// <summary>
    /// Requires a configuration for the animal, because the List constructor throws on a null
    /// collection; the shallow copy lets callers pop steps without touching the configured order.
    /// </summary>
    public List<Step> GetCutOrderCopy(Animal animal)
    {
        return new List<Step>(m_AnimalPrefabs.Find(p => p.animal == animal)?.cutOrder);
    }

    public GameMode gameMode
    {
        get
        {
            return m_GameMode;
        }
        set
        {
            // Setting the mode also moves the player and toggles teleport, so it does more than
            // store the value.
            SetGameMode(value);
        }
    }

    public GameState gameState
    {
        get
        {
            return m_GameState;
        }
    }

    public int nbUnitsToCut
    {
        get { return m_NbUnitsToCut; }
        set { m_NbUnitsToCut = value; }
    }

    public int remainingUnits
    {
        get
        {
            return m_RemainingUnits;
        }
    }

    public Animal animal
    {
        get
        {
            return m_Animal;
        }
        set
        {
            m_Animal = value;
        }
    }

    public Timers timers
    {
        get { return m_Timers; }
    }

    public Transform meatsRoot
    {
        get { return m_MeatsRoot; }
    }

    /// <summary>
    /// trash selects the hematoma box, otherwise the valid box.
    /// </summary>
    public Box GetMeatBox(bool trash)
    {
        return trash ? m_HematomaBox : m_ValidBox;
    }

    public CutPlank GetPlank()
    {
        return m_CutPlank;
    }

    public NinjaDifficulty ninjaDifficulty
    {
        get { return m_Difficulty; }
    }

    public bool nextMeatHelper
    {
        get { return m_NextMeatHelper; }
    }

    public bool knifeArcHelper
    {
        get { return m_KnifeArcHelper; }
    }

    public bool meatArcHelper
    {
        get { return m_MeatArcHelper; }
    }

    public bool validBoxAudioHelper
    {
        get { return m_ValidBoxAudioHelper; }
    }

    public int conformityChance
    {
        get { return m_ConformityChance; }
    }

    public event Action OnStartMission;
    public event Action OnValidationButtonPressed;
    public event Action OnEndMission;
    public event Action<MeatPart> OnMeatCut;
    public event Action OnAnimalSpawn;


    /// <summary>
    /// Keeps the first GameManager as the singleton; a second one logs a warning and destroys its
    /// whole GameObject.
    /// </summary>
    void Awake()
    {
        if (s_Instance != null)
        {
            Debug.LogWarning(String.Format("[{0}] : Two instance of {1}, destroying gameObject", this.name, this.GetType()));
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            s_Instance = this;
        }
    }


    void Start()
    {


    }

    public void KnifeWornError()
    {
        m_KnifeCutError++;
        Debug.Log(LocalizationShortcuts.UI.KNIFE_USE_ERROR);
    }

    /// <summary>
    /// Also recomputes the next-part helper's active joints.
    /// </summary>
    public void MeatFallError()
    {
        m_MeatFallError++;
        RefreshNextPart();
        Debug.Log(LocalizationShortcuts.UI.MEAT_FALL_ERROR);
    }

    /// <summary>
    /// Uses the same counter as floor falls, so both weigh the same in the analysis; unlike a fall,
    /// it does not refresh the helper.
    /// </summary>
    public void PlankContamination()
    {
        m_MeatFallError++;
        Debug.Log(LocalizationShortcuts.UI.MEAT_FALL_ON_PLANK_ERROR);
    }

    public string GetMissionDescription()
    {
        // Ninja mode returns a fixed literal instead of a localized mission text.
        if (gameMode == GameMode.Ninja)
        {
            return "Tentez de déverouiller jusqu'à 3 fiches métier selon votre score";
        }
        else
        {
            string missionKey = m_AnimalPrefabs.Find(p => p.animal == animal)?.missionKey;
            // Null when the animal has no configuration or an empty key; otherwise the key with
            // the "_DESC" suffix is localized.
            if (missionKey == null || missionKey == "")
                return null;
            return Localization.GetValue(missionKey + "_DESC");
        }
    }

    public string GetNinjaReward()
    {
        // Maps the chosen Ninja difficulty to its localized label; an undefined enum value yields
        // an empty string.
        switch (m_Difficulty)
        {
            case NinjaDifficulty.OPERATOR:
                return LocalizationShortcuts.UI.OPERATOR;

            case NinjaDifficulty.SKIRMISHER:
                return LocalizationShortcuts.UI.SKIRMISHER;

            case NinjaDifficulty.CHIEF:
                return LocalizationShortcuts.UI.CHIEF;
        }

        return "";
    }

    public string GetMissionName()
    {
        if (gameMode == GameMode.Ninja)
        {
            return "";
        }
        else
        {
            string missionKey = m_AnimalPrefabs.Find(p => p.animal == animal)?.missionKey;
            if (missionKey == null || missionKey == "")
                return null;
            // Any animal other than chicken gets the duck label in front of the localized mission
            // name.
            return (animal == Animal.CHICKEN ? LocalizationShortcuts.UI.CHICKEN : LocalizationShortcuts.UI.DUCK) + " " + Localization.GetValue(missionKey ?? "");
        }
    }
    public string GetMissionKey()
    {
        return m_AnimalPrefabs.Find(p => p.animal == animal)?.missionKey;
    }

    /// <summary>
    /// Copies world position and rotation only; scale and parent are untouched.
    /// </summary>
    private void CopyTransform(Transform src, Transform dest)
    {
        dest.position = src.position;
        dest.rotation = src.rotation;
    }

    public void SetGameMode(GameMode gameMode)
    {
        m_GameMode = gameMode;
        // In any mode except Ninja, the teleport controller is enabled and the player root is
        // placed at the scenario position; Ninja disables teleport and uses the Ninja position.
        var isNinjaMode = m_GameMode != GameMode.Ninja;
        m_TeleportController.SetActive(isNinjaMode);
        if (isNinjaMode)
        {
            CopyTransform(m_ScenarioPosition, m_PlayerRoot);
        }
        else
        {
            CopyTransform(m_NinjaPosition, m_PlayerRoot);
        }
    }

    public void SetNinjaDifficulty(NinjaDifficulty difficulty)
    {
        m_Difficulty = difficulty;
    }

    public void SetRotationDisk(RotationDisk rotationDisk)
    {
        m_RotationDisk = rotationDisk;
    }

    public void SetTVUI(TVUI ui)
    {
        m_TVUI = ui;
    }

    public void SetResultUI(IResultsUI resultsUI)
    {
        m_ResultUI = resultsUI;
    }

    public void SetConnector(IConnector connector)
    {
        m_Connector = connector;
    }

    public void SetScoreDisplay(Timers display)
    {
        m_Timers = display;
    }

    /// <summary>
    /// Stores the box by role, then hooks the box's feedback sounds and end-of-mission
    /// highlighting; calling this twice with the same box subscribes those handlers twice.
    /// </summary>
    public void SetMeatBox(bool hematoma, Box box)
    {
        if (hematoma)
            m_HematomaBox = box;
        else
            m_ValidBox = box;

        // The helper flag is read when the event fires, so the sound follows the value set by the
        // latest StartMission.
        box.onSuccessMeatAdd += meatPart =>
        {
            if (m_ValidBoxAudioHelper)
                SoundManager.PlaySuccessSound();
        };
        box.onFailMeatAdd += meatPart =>
        {
            if (m_ValidBoxAudioHelper)
                SoundManager.PlayFailSound();
        };

        OnEndMission += box.HighlightWrongMeats;
    }

    public void SetCutPlank(CutPlank plank)
    {
        m_CutPlank = plank;
    }

    /// <summary>
    /// Helper flags are read first because SpawnAnimal, called at the end, needs m_NextMeatHelper.
    /// The connector, timers, TV UI and both boxes must already be set; the result UI is optional.
    /// </summary>
    public void StartMission()
    {
        m_NextMeatHelper = m_Connector.NextMeatHelperActive();
        m_MeatArcHelper = m_Connector.MeatArcHelperActive();
        m_KnifeArcHelper = m_Connector.KnifeArcHelperActive();
        m_ValidBoxAudioHelper = m_Connector.ValidBoxAudioHelper();
        m_ConformityChance = m_Connector.NonConformChance();

        // A new list, so records from a previous mission never enter this mission's analysis.
        m_CutDatas = new List<MeatData>();

        m_Timers.Clear();

        // The first animal is spawned below, so nbUnitsToCut 3 leaves 2 to spawn from ValidateCut,
        // three animals in total.
        m_RemainingUnits = nbUnitsToCut - 1;

        m_GameState = GameState.Playing;

        m_ResultUI?.Hide();
        m_TVUI.Show();

        m_KnifeCutError = 0;
        m_MeatFallError = 0;

        m_HematomaBox.Clear();
        m_ValidBox.Clear();

        // Parts from the previous mission hang under the old root, so destroying it clears them;
        // the new root is parented to this object.
        if (m_MeatsRoot)
        {
            Destroy(m_MeatsRoot.gameObject);
        }
        m_MeatsRoot = new GameObject("Meat parts root").transform;
        m_MeatsRoot.parent = this.transform;

        // Raised before the animal exists, so subscribers such as the knife reset before the first
        // spawn.
        OnStartMission?.Invoke();

        // No lap for the first animal; StartTimers starts the timing later.
        SpawnAnimal(m_Animal, false);

        var config = GetConfiguration(m_Animal);
        // Start clips play only outside Ninja mode and only when the language is French.
        if (gameMode != GameMode.Ninja && Localization.GetLanguage() == Language.FR)
            SoundManager.PlayAll(config.m_MissionStartClips);
        Debug.Log(String.Format("Start mission : {0} {1}", gameMode, m_Animal));
    }

    public void StartTimers()
    {
        // Laps only while the elapsed time has no ticks, so calls after timing has begun do
        // nothing.
        if (m_Timers.elapsedTime.Ticks <= 0)
            m_Timers.Lap();
    }

    public void QuitMission()
    {
        m_Timers.Stop();
        // A finished mission keeps its Finished state and is not reported as aborted. OnEndMission
        // is raised in every case, so after EndMission it fires a second time here.
        if (m_GameState != GameState.Finished)
        {
            m_GameState = GameState.Aborted;
            m_Connector.AbortExercise();
        }

        if (m_CurrentAnimal)
        {
            Destroy(m_CurrentAnimal.gameObject);
            m_CurrentAnimal = null;
        }
        if (m_MeatsRoot)
        {
            Destroy(m_MeatsRoot.gameObject);
        }
        SoundManager.CancelAll();
        // Returns the player to the scenario position whatever the mode.
        CopyTransform(m_ScenarioPosition, m_PlayerRoot);
        OnEndMission?.Invoke();
    }

    public void EndMission()
    {
        // Only the first call while Playing has any effect, so results are computed and sent at
        // most once per mission.
        if (m_GameState == GameState.Playing)
        {
            m_Timers.Stop();

            m_GameState = GameState.Finished;

            m_ResultUI?.Show();
            m_TVUI.Hide();

            if (m_GameMode != GameMode.Ninja)
                AnalyzeCut();

            OnEndMission?.Invoke();
        }
    }

    public void ValidateCut()
    {
        if (m_CurrentAnimal)
        {
            // Requires a record for the current animal; the timers' elapsed time is stored as this
            // animal's time.
            m_CutDatas.Find(p => p.instance == m_CurrentAnimal).time = m_Timers.elapsedTime;
            Destroy(m_CurrentAnimal.gameObject);
            m_CurrentAnimal = null;
        }

        // While units remain, the next animal spawns with a timer lap; otherwise the mission ends.
        // The validation event fires in both cases, and after EndMission for the last unit.
        if (m_RemainingUnits > 0)
        {
            m_RemainingUnits--;
            SpawnAnimal(m_Animal);
        }
        else
        {
            EndMission();
        }
        OnValidationButtonPressed?.Invoke();
    }

    /// <summary>
    /// Instantiates the animal's prefab and makes it current. A record is added even when no prefab
    /// exists, and that record's instance is then null.
    /// </summary>
    public Transform SpawnAnimal(Animal animal, bool timerLap = true)
    {
        var prefab = GetPrefab(animal);
        Transform spawnedAnimal = null;

        if (prefab != null)
        {
            spawnedAnimal = Instantiate(prefab);
            m_CurrentAnimal = spawnedAnimal;
        }

        // With timerLap, the timers lap at each new animal; StartMission passes false for the
        // first animal.
        if (timerLap)
            m_Timers.Lap();

        m_CutDatas.Add(new MeatData() { animal = animal, instance = spawnedAnimal });

        // With the next-part helper on, joints whose parent part does not match the next expected
        // step are disabled as soon as the animal is created.
        if (m_NextMeatHelper)
        {
            List<MeatJoint> joins = spawnedAnimal.GetComponent<Body>()?.meatJoints;
            Step nextStep = GetNextStep();
            foreach (var join in joins)
            {
                if (!nextStep.MatchStep(join.parentPart.partType))
                {
                    join.ForceDisableAfterInit();
                }
            }
        }

        OnAnimalSpawn?.Invoke();

        return spawnedAnimal;
    }

    /// <summary>
    /// Appending in cut order matters, because GetNextStep and AnalyzeCut read this list
    /// sequentially.
    /// </summary>
    public void MeatPartCut(MeatPart part)
    {
        var cutData = m_CutDatas.Find(p => p.instance == m_CurrentAnimal);
        cutData.m_CutMeatParts.Add(part);

        Debug.Log(String.Format("Part : {0} {1} {2} | Parent {3}", part.partType, part.partSide, part.hasHematoma ? "hematoma" : "", part.parentBody.GetHashCode()));

        RefreshNextPart();
        // The helper is refreshed before OnMeatCut, so handlers see the updated joints.
        OnMeatCut?.Invoke(part);
    }

    public void RefreshNextPart()
    {
        if (m_NextMeatHelper)
        {
            EnableNextParts();
        }
    }

    /// <summary>
    /// Touches only joints not yet cut; each one is active only when it is an EZModeMainJoint and
    /// its parent part matches the next step. With no next step or no Body, nothing changes.
    /// </summary>
    protected void EnableNextParts()
    {
        Step nextStep = GetNextStep();
        List<MeatJoint> joins = m_CurrentAnimal.GetComponent<Body>()?.meatJoints;
        if (joins != null && nextStep != null)
        {
            foreach (var join in joins.FindAll(p => !p.isCut))
            {
                join.gameObject.SetActive(join.EZModeMainJoint && nextStep.MatchStep(join.parentPart.partType));
            }
        }
    }

    /// <summary>
    /// Replays the current animal's cut parts against a copy of its cut order and returns the first
    /// step still expected, or null once every step is consumed. Example with order [A], [B
    /// skippable by trash T], [C] and cuts A, T (trashed into a box), C: A consumes [A]; T matches
    /// nothing and is passed over; at C the head B is skipped thanks to T, C is retried and
    /// consumes [C], and the result is null.
    /// </summary>
    protected Step GetNextStep()
    {
        var cutData = m_CutDatas.Find(p => p.instance == m_CurrentAnimal);
        var conformityList = GetCutOrderCopy(cutData.animal);

        for (int i = 0; i < cutData.m_CutMeatParts.Count; i++)
        {
            // Once every step is consumed, later parts are ignored here, whereas AnalyzeCut counts
            // them as errors.
            if (conformityList.Count > 0)
            {
                // In-order cut: the head step is consumed.
                if (conformityList[0].MatchStep(cutData.m_CutMeatParts[i].partType))
                {
                    conformityList.RemoveAt(0);
                }
                else if (i > 0 && cutData!.m_CutMeatParts[i - 1].isTrashPart &&
                         cutData!.m_CutMeatParts[i - 1].isInBox &&
                         conformityList[0].MatchStep(cutData!.m_CutMeatParts[i - 1].partType, true)
                    )
                {
                    // The previous part was a trash part now in a box, and the head step can be
                    // skipped with it. The step is dropped, and i-- retries the current part
                    // against the new head.
                    conformityList.RemoveAt(0);
                    i--;
                }
                else
                {
                    // Out-of-order cut: the first later step that accepts this part is removed so
                    // it is not expected again, and the head stays expected.
                    var step = conformityList.Find(p => p.MatchStep(cutData.m_CutMeatParts[i].partType));
                    if (step != null)
                        conformityList.Remove(step);
                    continue;
                }
            }
        }
        // A trash part cut last has no following part to trigger the skip inside the loop, so it
        // is checked here.
        if (cutData.m_CutMeatParts.Count > 0 && conformityList.Count > 0)
        {
            var lastPart = cutData.m_CutMeatParts[cutData.m_CutMeatParts.Count - 1];
            if (lastPart.isTrashPart && lastPart.isInBox && conformityList[0].MatchStep(lastPart.partType, true))
            {
                conformityList.RemoveAt(0);
            }
        }

        if (conformityList.Count > 0)
        {
            return conformityList[0];
        }

        return null;
    }

    public List<MeatPart.PartName> GetNextParts()
    {
        // Null when no step remains; otherwise a copy of the next step's valid parts.
        return GetNextStep()?.GetValidPartList();
    }

    /// <summary>
    /// Counts order errors over every record with the same walk as GetNextStep, then sends them to
    /// the connector with box errors, knife errors and times.
    /// </summary>
    public void AnalyzeCut()
    {
        if (m_CutDatas.Count <= 0)
        {
            Debug.Log("Cut analyze : no record found.");
            return;
        }

        // Fall and plank errors count as animal cut errors.
        int animalCutErrors = m_MeatFallError;
        long sumCutTime = 0;
        int nbCutParts = 0;

        for (int i = 0; i < m_CutDatas.Count; i++)
        {
            var cutData = m_CutDatas[i];
            sumCutTime += cutData.time.Ticks;

            var conformityList = GetCutOrderCopy(cutData.animal);
            // Only non-null parts with a renderer count as cut parts, both for the averages and
            // for the misplaced count.
            nbCutParts += cutData.m_CutMeatParts.FindAll(p => p != null && p.hasRenderer).Count;

            for (int j = 0; j < cutData.m_CutMeatParts.Count; j++)
            {
                if (conformityList.Count > 0)
                {
                    if (conformityList[0].MatchStep(cutData.m_CutMeatParts[j].partType))
                    {
                        conformityList.RemoveAt(0);
                    }
                    else if (j > 0 && cutData!.m_CutMeatParts[j - 1].isTrashPart &&
                         cutData!.m_CutMeatParts[j - 1].isInBox &&
                         conformityList[0].MatchStep(cutData!.m_CutMeatParts[j - 1].partType, true)
                    )
                    {
                        conformityList.RemoveAt(0);
                        j--;
                    }
                    else
                    {
                        // Each out-of-order part costs one error; the matching later step is still
                        // removed, so it is not also counted as missing.
                        animalCutErrors++;
                        Debug.Log(String.Format("Error : {0} cut when {1} was waited", cutData.m_CutMeatParts[j].partType, conformityList[0].WaitedTypesToString()));
                        var step = conformityList.Find(p => p.MatchStep(cutData.m_CutMeatParts[j].partType));
                        if (step != null)
                            conformityList.Remove(step);
                    }
                }
                else
                {
                    // A cut made after every step is consumed costs one error.
                    animalCutErrors++;
                    Debug.Log(String.Format("Error : {0} cut but no step remaining", cutData.m_CutMeatParts[j].partType));
                }
            }
            if (cutData.m_CutMeatParts.Count > 0 && conformityList.Count > 0)
            {
                var lastPart = cutData.m_CutMeatParts[cutData.m_CutMeatParts.Count - 1];
                if (lastPart.isTrashPart && lastPart.isInBox && conformityList[0].MatchStep(lastPart.partType, true))
                {
                    conformityList.RemoveAt(0);
                }
            }
            // Each step never reached costs one more error.
            animalCutErrors += conformityList.Count;
        }

        // Example: stored times of 60 s and 90 s give a board time of 150 s and an animal average
        // of 75 s. With 10 counted parts the part average is 15 s; with none it is long.MaxValue
        // ticks.
        TimeSpan cutBoardTime = new TimeSpan(sumCutTime);
        TimeSpan animalCutAverageTime = new TimeSpan(m_CutDatas.Count > 0 ? sumCutTime / m_CutDatas.Count : long.MaxValue);
        TimeSpan partCutAverageTime = new TimeSpan(nbCutParts > 0 ? sumCutTime / nbCutParts : long.MaxValue);

        // Failed box additions plus parts left outside both boxes; for example, 10 counted parts
        // with 4 and 5 in the boxes leave 1 misplaced.
        int boxCutErrors = m_HematomaBox.fail + m_ValidBox.fail;
        int boxMislacedParts = nbCutParts - m_HematomaBox.GetMeatCount() - m_ValidBox.GetMeatCount();
        // The difference is negative when the boxes hold more than the counted parts; it is then
        // logged and clamped to 0.
        if(boxMislacedParts < 0)
        {
            Debug.LogError("Meat not in box negative value");
            boxMislacedParts = 0;
        }
        boxCutErrors += boxMislacedParts;

        var results = new CutVR.Result(
                animalCutErrors,
                boxCutErrors,
                m_KnifeCutError,
                animalCutAverageTime,
                cutBoardTime,
                partCutAverageTime
            );

        m_Connector.SendResults(results);
    }

    private void PlayAmbiant()
    {
        SoundManager.PlayAmbiantSound(true);
    }

    private void StopAmbiant()
    {
        SoundManager.PlayAmbiantSound(false);
    }

    public void SetAmbiantActive(bool active)
    {

        // Subscribes or unsubscribes the ambient start and stop only on a change of state;
        // switching off also stops the sound at once.
        if (!m_AmbiantSound && active)
        {
            OnStartMission += PlayAmbiant;
            OnEndMission += StopAmbiant;
            m_AmbiantSound = true;
        }
        else if (m_AmbiantSound && !active)
        {
            SoundManager.PlayAmbiantSound(false);
            OnStartMission -= PlayAmbiant;
            OnEndMission -= StopAmbiant;
            m_AmbiantSound = false;
        }

    }

    public Sprite GetPreviewImage()
    {
        // Ninja mode looks up the preview by difficulty and other modes by animal; null when no
        // entry matches.
        if(gameMode == GameMode.Ninja)
        {
            return m_NinjaPreviewSprites.Find(p => p.difficulty == ninjaDifficulty)?.sprite;
        }
        else
        {
            return m_AnimalPrefabs.Find(p => p.animal == animal)?.missionPreviewImage;
        }
    }

}
