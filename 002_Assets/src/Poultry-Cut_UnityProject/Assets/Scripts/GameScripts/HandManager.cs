/*
 * Keeps a single persistent hand manager that decides which controller hand holds the knife and
 * which hand models are shown. Awake stores the first instance, keeps it alive across scene loads
 * and calibrates at once and again on every mission start; later instances destroy themselves. In
 * Ninja mode calibration puts Ninja models on both hands. In other modes it applies the stored
 * laterality: the knife hand gets the Knife model and the other hand the Glove model. Model
 * switches wait in a coroutine, one at a time, until both hands have a renderer.
 */
using System.Collections;
using Quarevo.Localization;
using Quarevo.SDK;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HandManager : MonoBehaviour
{
    [SerializeField]
    private Quarevo.SDK.Hand m_LeftHand = null;

    [SerializeField]
    private Quarevo.SDK.Hand m_RightHand = null;

    [SerializeField]
    private Transform m_Knife = null;

    [SerializeField]
    private Transform m_LeftSaberSlot = null;

    [SerializeField]
    private Transform m_RightSaberSlot = null;

    [SerializeField]
    private Material m_PlasticGlove;

    [SerializeField]
    private Material m_MetalGlove;

    [SerializeField]
    private LayerMask m_HoverLayerMask = ~0;

    [SerializeField]
    private UserLaterality m_UserLaterality;

    /// <summary>
    /// Which side holds the knife outside Ninja mode; only the Select methods change it.
    /// </summary>
    public UserLaterality userLaterality
    {
        get { return m_UserLaterality; }
        private set { m_UserLaterality = value;}
    }

    private Transform m_FakeHand;

    private static HandManager s_Instance;
 
    public static HandManager instance => s_Instance;

    private Coroutine m_SwitchMaterialRoutine;

    /// <summary>
    /// Set only by the Select methods; Ninja calibration and UnsetKnife leave it unchanged.
    /// </summary>
    private Quarevo.SDK.Hand m_CurrentKnifeHand = null;

    public static HandManager GetInstance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Static accessors read the stored instance, so they need Awake to have run first.
    /// </summary>
    public static Quarevo.SDK.Hand GetCurrentKnifeHand()
    {
        return s_Instance.m_CurrentKnifeHand;
    }

    /// <summary>
    /// Returns the right hand unless it is the knife hand, in which case it returns the left one.
    /// </summary>
    public static Quarevo.SDK.Hand GetFreeHand()
    {
        return (!s_Instance.m_CurrentKnifeHand.Equals(s_Instance.m_RightHand)) ? s_Instance.m_RightHand : s_Instance.m_LeftHand;
    }

    public static Quarevo.SDK.Hand GetLeftHand()
    {
        return s_Instance.m_LeftHand;
    }

    public static Quarevo.SDK.Hand GetRightHand()
    {
        return s_Instance.m_RightHand;
    }

    /// <summary>
    /// Needs GameManager.instance to exist, since calibration and the mission subscription read it.
    /// </summary>
    private void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this;

            CalibrateHands();

            DontDestroyOnLoad(gameObject);
            GameManager.instance.OnStartMission += CalibrateHands;
        }
        else
        {
            Debug.LogWarning($"[{name}] : Two instance of {GetType()}, destroying gameObject");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Flips laterality and reapplies the matching knife and glove models.
    /// </summary>
    public static void SwitchHand()
    {
        s_Instance.__SwitchHand();
    }

    private void __SwitchHand()
    {
        if (userLaterality == UserLaterality.Left)
        {
            SelectRightLaterality();
        }
        else
        {
            SelectLeftLaterality();
        }
    }

    public static void UnsetKnife()
    {
        s_Instance.__UnsetKnife();
    }

    /// <summary>
    /// Puts Ninja models on both hands without changing laterality or the knife hand.
    /// </summary>
    private void __UnsetKnife()
    {
        SetGameGloves(m_LeftHand, m_RightHand);
    }

    public static bool IsKnifeHand(Quarevo.SDK.Hand hand)
    {
        return s_Instance.__IsKnifeHand(hand);
    }

    /// <summary>
    /// Decided from laterality alone: the left hand is the knife hand only with Left laterality,
    /// the right hand only with Right; null or any other hand gives false.
    /// </summary>
    private bool __IsKnifeHand(Quarevo.SDK.Hand hand)
    {
        if (!hand)
        {
            return false;
        }

        if (hand.Equals(m_LeftHand))
        {
            return m_UserLaterality == UserLaterality.Left;
        }

        if (hand.Equals(m_RightHand))
        {
            return m_UserLaterality == UserLaterality.Right;
        }

        return false;
    }

    private void CalibrateHands(Scene scene, LoadSceneMode mode)
    {
        CalibrateHands();
    }

    /// <summary>
    /// Logs an error and does nothing when either hand reference is missing.
    /// </summary>
    private void CalibrateHands()
    {
        if (!m_LeftHand || !m_RightHand)
        {             
            Debug.LogError(name + " missing hand or knife");
            return;
        }

        if (GameManager.instance.gameMode == GameManager.GameMode.Ninja)
        {
            SetGameGloves(m_LeftHand, m_RightHand);
            return;
        }
        else 
        {
            if(m_UserLaterality == UserLaterality.Right)
            {
                SelectRightLaterality();
            }
            else
            {
                SelectLeftLaterality();
            }
        }
    }

    /// <summary>
    /// Polls each frame until both renderers exist, then gives the first hand the Glove model and
    /// the second the Knife model.
    /// </summary>
    private IEnumerator SetCutScenarioGlovesOnModelInstanctiation(Quarevo.SDK.Hand metalHand, Quarevo.SDK.Hand plasticHand)
    {
        while (metalHand.handRenderer == null || plasticHand.handRenderer == null)
        {
            yield return null;
        }

        metalHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Glove);
        plasticHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Knife);
    }

    /// <summary>
    /// Applies the models now when both renderers exist. Otherwise it replaces any pending switch
    /// with a waiting coroutine, so the latest request wins. SetGameGloves shares the same
    /// coroutine field, so either kind of request cancels the other.
    /// </summary>
    private void SetCutScenarioGloves(Quarevo.SDK.Hand metalHand, Quarevo.SDK.Hand plasticHand)
    {
        //Set Hand models
        if (metalHand.handRenderer == null || plasticHand.handRenderer == null)
        {
            if (m_SwitchMaterialRoutine != null)
            {
                StopCoroutine(m_SwitchMaterialRoutine);
            }
            m_SwitchMaterialRoutine = StartCoroutine(SetCutScenarioGlovesOnModelInstanctiation(metalHand, plasticHand));
            return;
        }
        metalHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Glove);
        plasticHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Knife);
    }

    /// <summary>
    /// Same wait as the cut variant, but both hands get the Ninja model.
    /// </summary>
    private IEnumerator SetGameGlovesOnModelInstanctiation(Quarevo.SDK.Hand metalHand, Quarevo.SDK.Hand plasticHand)
    {
        while (metalHand.handRenderer == null || plasticHand.handRenderer == null)
        {
            yield return null;
        }

        metalHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Ninja);
        plasticHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Ninja);
    }

    private void SetGameGloves(Quarevo.SDK.Hand metalHand, Quarevo.SDK.Hand plasticHand)
    {
        //Set Hand models
        if (metalHand.handRenderer == null || plasticHand.handRenderer == null)
        {
            if (m_SwitchMaterialRoutine != null)
            {
                StopCoroutine(m_SwitchMaterialRoutine);
            }
            m_SwitchMaterialRoutine = StartCoroutine(SetGameGlovesOnModelInstanctiation(metalHand, plasticHand));
            return;
        }
        metalHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Ninja);
        plasticHand.handRenderer.SwitchHandModel(HandRenderer.Hands.Ninja);
        return;
    }

    private void EnableHandPhysics(bool enable, Quarevo.SDK.Hand hand, LayerMask hoverLayerMask)
    {
    }

    /// <summary>
    /// The left hand becomes the knife hand and gets the Knife model; the right hand gets the Glove
    /// model.
    /// </summary>
    public void SelectLeftLaterality()
    {
        m_UserLaterality = UserLaterality.Left;
        m_CurrentKnifeHand = m_LeftHand;
        SetCutScenarioGloves(m_RightHand, m_LeftHand);
    }

    public void SelectRightLaterality()
    {
        m_UserLaterality = UserLaterality.Right;
        m_CurrentKnifeHand = m_RightHand;
        SetCutScenarioGloves(m_LeftHand, m_RightHand);
    }
}
