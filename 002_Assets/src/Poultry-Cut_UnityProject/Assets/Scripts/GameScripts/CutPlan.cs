/*
 * Shows a per-animal cut diagram on a UI canvas and recolors its parts as a mission goes on.
 * GameManager events drive it. Mission start hides every plan and picks the one for the mission's
 * animal. Animal spawn shows that plan with each part reset to its default state, each cut marks
 * the matching parts as cut, and mission end hides the plan again. Part states map to three
 * inspector colors that Init copies into every plan. When the next-step helper is on, the parts
 * GameManager reports as next are highlighted and their localized name goes into a text label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CutPlan : MonoBehaviour
{
    /// <summary>
    /// One diagram region for a part type and side: a fill image, an optional contour, and the
    /// state it goes back to whenever its plan is enabled.
    /// </summary>
    [System.Serializable]
    private class Part
    {
        public enum State
        {
            Default,
            NextConsign,
            Cut
        }

        [SerializeField]
        private MeatPart.PartName m_PartType;

        [SerializeField]
        private MeatPart.Side m_Side;

        [SerializeField]
        private Image m_ImageFilled = null;

        [SerializeField]
        private Image m_ImageContour = null;

        [SerializeField]
        private State m_DefaultState = State.Default;

        /// <summary>
        /// Runtime state; Enable(true) overwrites it with m_DefaultState, and SetPartState never
        /// changes it once it is Cut.
        /// </summary>
        private State m_State = State.Default;

        public MeatPart.PartName partType => m_PartType;

        public MeatPart.Side side => m_Side;

        public Image imageFilled => m_ImageFilled;

        public Image contour => m_ImageContour;

        public State defaultState
        {
            get => m_DefaultState;
            set => m_DefaultState = value;
        }

        public State state
        {
            get => m_State;
            set => m_State = value;
        }
    }

    /// <summary>
    /// Diagram for one animal: the images to show and the parts that can be recolored. Its three
    /// colors are not serialized, so CutPlan.Init must set them before any color is read; until
    /// then they hold the default Color with all components zero.
    /// </summary>
    [System.Serializable]
    private class AnimalCutPlan
    {
        [SerializeField]
        private Animal m_Animal;

        [SerializeField]
        private GameObject m_Root = null;

        [SerializeField]
        private Image m_Contour = null;

        [SerializeField]
        private List<Part> m_Parts = null;

        private Color m_BlankColor;

        private Color m_CutConsignColor;

        private Color m_CuttedColor;

        public Animal animal => m_Animal;

        public GameObject root => m_Root;

        public Image contour => m_Contour;

        public List<Part> parts => m_Parts;

        public Color blankColor { set => m_BlankColor = value; }

        public Color cutConsignColor { set => m_CutConsignColor = value; }

        public Color cuttedColor { set => m_CuttedColor = value; }

        /// <summary>
        /// Toggles the plan contour and every part's fill and contour. Only enabling resets each
        /// part to its default state and matching color; disabling keeps states as they were. The
        /// plan contour and the part fill images must be assigned, while a part contour may be
        /// missing.
        /// </summary>
        public void Enable(bool enable)
        {
            contour.enabled = enable;

            foreach (Part p in parts)
            {
                p.imageFilled.enabled = enable;
                
                if (p.contour) {
                    p.contour.enabled = enable;
                }

                if (enable)
                {
                    p.state = p.defaultState;
                    p.imageFilled.color = GetColor(p.state);
                }
            }
        }

        /// <summary>
        /// Default and any unlisted state fall back to the blank color.
        /// </summary>
        protected Color GetColor(Part.State state)
        {
            switch (state)
            {
                case Part.State.Cut: return m_CuttedColor;
                case Part.State.NextConsign: return m_CutConsignColor;
                case Part.State.Default:
                default: return m_BlankColor;
            }
        }

        /// <summary>
        /// Repaints parts marked NextConsign in the blank color so a new set can be highlighted;
        /// only the fill color changes here, the state field is not touched.
        /// </summary>
        public void CleanConsigns()
        {
            Color color = GetColor(Part.State.Default);
            List<Part> list = parts.FindAll(p => p.state == Part.State.NextConsign);
            foreach (var part in list)
            {
                part.imageFilled.color = color;
            }
        }

        /// <summary>
        /// Recolors and sets the state of every part of the given type. Side.None matches parts on
        /// any side, while Left or Right matches only that side. Parts already Cut keep their color
        /// and state, so a later NextConsign cannot undo a cut.
        /// </summary>
        public void SetPartState(Part.State state, MeatPart.PartName partName, MeatPart.Side side)
        {
            Color color = GetColor(state);

            List<Part> list = parts.FindAll(p => p.partType == partName && (p.side == side || side == MeatPart.Side.None));
            
            if (list != null)
            {
                foreach (Part part in list)
                {
                    if (part.state != Part.State.Cut)
                    {
                        part.imageFilled.color = color;
                        part.state = state;
                    }
                }
            }
            else
            {
                Debug.LogError($"No matching consign part for {partName} side {side}");
            }
        }
    }

    [SerializeField]
    private List<AnimalCutPlan> m_AnimalCutPlans = null;

    [SerializeField]
    private Color m_BlankColor;

    [SerializeField]
    private Color m_CutConsignColor;

    [SerializeField]
    private Color m_CuttedColor;

    [SerializeField]
    private Text m_NextCutTitle = null;
    
    [SerializeField]
    private Text m_NextCut = null;

    [SerializeField]
    private Canvas m_DisableCanvasOnNinjaMode = null;

    /// <summary>
    /// When true, next-part highlighting is shown even if GameManager.nextMeatHelper is off.
    /// </summary>
    [SerializeField]
    private bool m_ForceShowNextConsign = false;

    private AnimalCutPlan m_CurrentPlan = null;

    /// <summary>
    /// Recomputed at each mission start from m_ForceShowNextConsign or GameManager.nextMeatHelper;
    /// ShowNextConsign does nothing while it is false.
    /// </summary>
    private bool m_EnableNextStepConsign = false;

    /// <summary>
    /// GameManager may not exist yet when this Start runs, so in that case setup is deferred to the
    /// end of the frame.
    /// </summary>
    private void Start()
    {
        if (GameManager.instance != null)
        {
            Init();
        }
        else
        {
            this.ExecuteAtEndOfFrame(Init);
        }
    }

    private void Init()
    {
        GameManager.instance.OnStartMission += OnMissionStart;
        GameManager.instance.OnMeatCut += OnMeatCut;
        GameManager.instance.OnAnimalSpawn += OnAnimalSpawn;
        GameManager.instance.OnEndMission += OnEndMission;

        // The plans' colors are set only here, and all plans start hidden until a mission selects
        // one.
        foreach (AnimalCutPlan p in m_AnimalCutPlans)
        {
            p.blankColor = m_BlankColor;
            p.cutConsignColor = m_CutConsignColor;
            p.cuttedColor = m_CuttedColor;
            p.Enable(false);
        }

        // Adds a second mission-start handler that hides this canvas in Ninja mode and shows it in
        // any other mode.
        if (m_DisableCanvasOnNinjaMode != null) 
        {
            GameManager.instance.OnStartMission += () =>
            {
                m_DisableCanvasOnNinjaMode.gameObject.SetActive(GameManager.instance.gameMode != GameManager.GameMode.Ninja);
            };
        }
    }

    /// <summary>
    /// Builds a localization key from an animal prefix and the part name, uppercased: CHICKEN with
    /// Drumette gives CHICKEN_DRUMETTE. Every animal other than CHICKEN uses the DUCK_ prefix.
    /// </summary>
    private string GetLocalizedPartName(Animal animal, MeatPart.PartName partName)
    {
        return animal == Animal.CHICKEN
            ? Quarevo.Localization.Localization.GetValue($"CHICKEN_{partName}".ToUpper())
            : Quarevo.Localization.Localization.GetValue($"DUCK_{partName}".ToUpper());
    }

    /// <summary>
    /// Clears the previous highlight, then highlights each part GameManager lists as next, on all
    /// sides. The label shows "-" when no parts are listed; with several parts it ends on the name
    /// of the last one.
    /// </summary>
    private void ShowNextConsign()
    {
        if (!m_EnableNextStepConsign)
        {
            return;
        }

        if (m_CurrentPlan != null)
        {
            m_CurrentPlan.CleanConsigns();
            if (m_NextCut != null)
            {
                m_NextCut.text = "-";
            }
            List<MeatPart.PartName> parts = GameManager.instance.GetNextParts();
            if (parts != null)
            {
                foreach (MeatPart.PartName partName in parts)
                {
                    m_CurrentPlan.SetPartState(Part.State.NextConsign, partName, MeatPart.Side.None);
                    if (m_NextCut != null)
                    {
                        m_NextCut.text = GetLocalizedPartName(m_CurrentPlan.animal, partName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cut part is marked on its own side only, then the highlight moves on to the next step.
    /// </summary>
    private void OnMeatCut(MeatPart part)
    {
        if (m_CurrentPlan != null)
        {
            m_CurrentPlan.SetPartState(Part.State.Cut, part.partType, part.partSide);
            ShowNextConsign();
        }
    }

    /// <summary>
    /// Hides every plan and keeps the last one whose animal matches the mission; if none matches,
    /// m_CurrentPlan keeps its earlier value.
    /// </summary>
    private void OnMissionStart()
    {
        foreach (AnimalCutPlan p in m_AnimalCutPlans)
        {
            p.Enable(false);
            if (p.animal == GameManager.instance.animal)
            {
                m_CurrentPlan = p;
            }
            m_EnableNextStepConsign = m_ForceShowNextConsign || GameManager.instance.nextMeatHelper;
        }
    }

    /// <summary>
    /// Shows the selected plan with default states, then highlights the first step; OnMissionStart
    /// must have set m_CurrentPlan before this runs.
    /// </summary>
    private void OnAnimalSpawn()
    {
        m_CurrentPlan.Enable(true);
        ShowNextConsign();
    }

    private void OnEndMission()
    {
        m_CurrentPlan?.Enable(false);
    }
}
