/*
 * Handles a cutting plank that takes one meat piece of a configured part and animal and swaps it
 * for a precut prefab. When a matching Meat enters the trigger while the plank is empty, it is
 * recorded as hovering and that config's ghost is shown. Once the player lets go of it inside the
 * trigger, the original piece is destroyed and the prefab is spawned at the config's slot. Its
 * child meats then take on side, body, fall and hematoma data. Spawned meats stay in
 * m_AttachedMeats until they are picked up or cleared at mission start, and while any remain the
 * plank accepts nothing new.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CutPlank : MonoBehaviour
{
    [Serializable]
    public class MeatPlankConfig
    {
        [SerializeField]
        private Animal m_Animal;

        [SerializeField]
        private MeatPart.PartName m_Part;

        [SerializeField]
        private GameObject m_Ghost;

        [SerializeField]
        private Transform m_PrecutPrefab;

        [SerializeField]
        private Transform m_SpawnSlot;

        [SerializeField]
        private bool m_MirrorLeft;

        public Animal animal => m_Animal;

        public MeatPart.PartName part => m_Part;

        public GameObject ghost => m_Ghost;

        public Transform precutPrefab => m_PrecutPrefab;

        public Transform spawnSlot => m_SpawnSlot;

        public bool mirrorLeft => m_MirrorLeft;
    }

    /// <summary>
    /// One entry per animal and part pair the plank accepts; Find uses the first match.
    /// </summary>
    [SerializeField]
    private List<MeatPlankConfig> m_Configs = new List<MeatPlankConfig>();

    /// <summary>
    /// Meats spawned on the plank that have not been grabbed yet; the plank only accepts a new
    /// piece while this list is empty.
    /// </summary>
    private List<Meat> m_AttachedMeats = new List<Meat>();

    /// <summary>
    /// Piece inside the trigger that matched a config; m_CurrentConfig is set with it and both are
    /// cleared together.
    /// </summary>
    private Meat m_HoveringMeat;

    private MeatPlankConfig m_CurrentConfig;

    /// <summary>
    /// Registers with GameManager, which must already exist here.
    /// </summary>
    private void Start()
    {
        GameManager.instance.OnStartMission += ClearPlank;
        GameManager.instance.SetCutPlank(this);
    }

    private void OnTriggerEnter(Collider other)
    {
        Meat meat = other.GetComponent<Meat>();
        if (!meat)
        {
            return;
        }

        // The emptiness test sits inside the predicate, so while spawned meats remain no config
        // matches and the entry is ignored.
        MeatPlankConfig conf = m_Configs.Find(p => p.part == meat.parentMeat.partType && p.animal == meat.parentMeat.GetAnimalType() && m_AttachedMeats.Count == 0);

        if(conf != null)
        {
            ValidMeatEnter(conf, meat);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (!m_HoveringMeat)
        {
            return;
        }

        // Conversion happens once the hovering piece is no longer held by a hand, and only if the
        // plank is still empty.
        if (other.gameObject.Equals(m_HoveringMeat.gameObject) && m_HoveringMeat.parentMeat.AttachedHand == null && m_AttachedMeats.Count == 0)
        {
            m_HoveringMeat.parentMeat.Destroy();
            // Must run before ValidMeatExit, which clears the hovering meat and config that the
            // prefab setup reads.
            InstanciatePrefab();
            ValidMeatExit();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!m_HoveringMeat)
        {
            return;
        }

        if (other.gameObject.Equals(m_HoveringMeat.gameObject))
        {
            ValidMeatExit();
        }
    }

    /// <summary>
    /// Called at mission start; destroys leftover spawned meats, skipping any that are already
    /// gone.
    /// </summary>
    private void ClearPlank()
    {
        foreach(Meat meat in m_AttachedMeats)
        {
            if(meat && meat.gameObject)
            {
                Destroy(meat.gameObject);
            }
        }
        m_AttachedMeats.Clear();
    }

    private void ValidMeatEnter(MeatPlankConfig conf, Meat meat)
    {
        m_HoveringMeat = meat;
        m_CurrentConfig = conf;
        m_CurrentConfig.ghost.SetActive(true);
    }

    private void ValidMeatExit()
    {
        m_HoveringMeat = null;
        m_CurrentConfig.ghost.SetActive(false);
        m_CurrentConfig = null;
    }

    /// <summary>
    /// Copies the spawn slot's position, rotation and scale. With mirrorLeft on a left-side piece
    /// the X scale is negated, e.g. (1, 1, 1) becomes (-1, 1, 1).
    /// </summary>
    private void InstanciatePrefab()
    {
        Transform precut = Instantiate(m_CurrentConfig.precutPrefab);

        precut.position = m_CurrentConfig.spawnSlot.position;
        precut.rotation = m_CurrentConfig.spawnSlot.rotation;
        precut.localScale = m_CurrentConfig.spawnSlot.localScale;

        if (m_CurrentConfig.mirrorLeft && m_HoveringMeat.parentMeat.partSide == MeatPart.Side.Left)
        {
            Vector3 scale = precut.localScale;
            scale.Scale(new Vector3(-1f, 1f, 1f));
            precut.localScale = scale;
        }
        
        Meat[] firstChildMeats = precut.GetComponentsInChildren<Meat>();
        MeatPart.Side rightSide = m_HoveringMeat.parentMeat.partSide;

        // A piece that fell keeps that status: the first child meat is flagged and GameManager is
        // told the plank is contaminated.
        if (m_HoveringMeat.parentMeat.falled)
        {
            firstChildMeats[0].parentMeat.SetFalled();
            GameManager.instance.PlankContamination();
        }

        for (int i = 0; i < firstChildMeats.Length; i++)
        {
            m_AttachedMeats.Add(firstChildMeats[i]);
            firstChildMeats[i].AttachedToHand += RemoveAttachedMeat;
            firstChildMeats[i].parentMeat.SetPartSide(rightSide);
            firstChildMeats[i].parentMeat.SetParentBody(m_HoveringMeat.parentMeat.parentBody);

            // Only Drumette and CutFillet children take the hematoma material.
            if(m_HoveringMeat.parentMeat.hasHematoma)
            {
                if(firstChildMeats[i].parentMeat.partType == MeatPart.PartName.Drumette ||
                    firstChildMeats[i].parentMeat.partType == MeatPart.PartName.CutFillet)
                {
                    firstChildMeats[i].parentMeat.SetHematoma(m_HoveringMeat.parentMeat.GetHematomaMaterial());
                }
            }
        }

        // With the helper on, the prefab's joints are registered on the current animal's Body, and
        // any joint whose part is not among the next parts is disabled after init.
        if(GameManager.instance.nextMeatHelper)
        {
            MeatJoint[] joints = precut.GetComponentsInChildren<MeatJoint>();
            List<MeatPart.PartName> necessaryParts = GameManager.instance.GetNextParts();
            Body currentBody = GameManager.instance.currentAnimal?.GetComponent<Body>();
            if (currentBody)
            {
                for (int i = 0; i < joints.Length; i++)
                {
                    currentBody.AddJoint(joints[i]);
                    if (!necessaryParts.Contains(joints[i].parentPart.partType))
                    {
                        joints[i].ForceDisableAfterInit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subscribed to each spawned meat; when it is grabbed it leaves the list and is unsubscribed,
    /// and once the list is empty the plank accepts a new piece.
    /// </summary>
    private void RemoveAttachedMeat(Meat meat, object obj)
    {
        if(!meat)
        {
            return;
        }

        m_AttachedMeats.Remove(meat);
        meat.AttachedToHand -= RemoveAttachedMeat;
    }
}
