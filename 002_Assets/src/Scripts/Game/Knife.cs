using Quarevo.SDK;
using System;
using UnityEngine;

/**
 * Cette classe concerne les objets fonctionnels du couteau.
 * */
public class Knife : MonoBehaviour
{
    [SerializeField]
    private int m_MinCutsBeforeSharpening = 2; // nombre de coupes avant que le couteau ne commence à s'user (arrondi à l’entier inférieurs)

    [SerializeField]
    private int m_MaxCuts = 5; // nombre de coupes total avant usure complète (moindre)

    [SerializeField]
    private float m_NbCuts = 5f; // nombre de coupes déjà fait par le couteau

    [SerializeField]
    private float debugDuration;

    [SerializeField]
    private float frequency;

    [SerializeField]
    private float amplitude;

    [SerializeField]
    private AudioClip m_SharpeningSoundClip;

    [SerializeField]
    private AudioSource m_AudioSource;

    [SerializeField]
    private Transform m_StaticHand;

    [SerializeField]
    private ArcLine m_ArcLine; // visuel de la travectoire du couteau jusqu'à l'affuteur

    private bool m_ErrorSet;
    private bool m_ArcLineEnabled;

    public float nbCuts
    {
        get { return m_NbCuts; }
    }
    public Transform staticHand
    {
        get { return m_StaticHand; }
    }

    void Start()
    {
        if (GameManager.GetInstance())
        {
            Init();
        }
        else
        {
            this.ExecuteAtEndOfFrame(() => Init());
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        var meatJoin = collision.collider.GetComponent<MeatLink>(); // l'element percuté est-il une jointure de viande?
        if (meatJoin)
        {
            // instant de la coupe
            if (nbCuts < m_MaxCuts)
            { // s'il reste des coupes possibles
                meatJoin.Cut(this, collision.GetContact(0));
            }
            else
            { // le couteau est usé = sanctionne la coupe
                ErrorKnifeSharpQuality();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        bool sharpening = other.GetComponent<KnifeSharpener>();
        if (sharpening)
        {
            ResetCutCount();
            m_AudioSource.PlayOneShot(m_SharpeningSoundClip);
        }
    }

    void Init()
    {
        GameManager.instance.OnStartMission += OnMissionStart;
        if (GameManager.instance.gameState.Equals(GameManager.GameState.Playing))
        {
            OnMissionStart();
        }
    }

    void OnMissionStart()
    {
        m_ArcLineEnabled = GameManager.instance.knifeArcHelper;
        m_NbCuts = 0;
        m_ArcLine.showArc = false;
        if (!m_ArcLine.end)
        {
            m_ArcLine.end = FindObjectOfType<KnifeSharpener>().transform;
        }
    }

    public void ApplyWorn(float wornLvl)
    {
        m_NbCuts += wornLvl;

        if (m_ArcLineEnabled && m_NbCuts >= m_MaxCuts)
        {
            m_ArcLine.showArc = true;
        }
        else
        {
            m_ArcLine.showArc = false;
        }
    }

    void ResetCutCount()
    {
        m_NbCuts = Mathf.Max(0f, m_NbCuts - 1.5f);
        m_ErrorSet = false;
        m_ArcLine.showArc = false;
    }

    void ErrorKnifeSharpQuality()
    {
        if (!m_ErrorSet)
        {
            GameManager.GetInstance().KnifeWornError();
            m_ErrorSet = true;
        }
    }

}
