/*
 * Inventory item whose animated lid and floating inventory UI are shown together. Start calls the
 * base Start, instantiates the UI from the prefab, binds it to this object's Inventory and applies
 * the default state. The open property, Open and Close all drive the Animator's "Open" bool and
 * the UI's active state, so they need Start to have run first.
 */
using UnityEngine;
using Quarevo;

public class Toolbox : InventoryItem
{
    Animator m_Animator;
    InventoryUI m_UI;
    Inventory m_Inventory;
    bool m_Open = false;

    [SerializeField] InventoryUI m_UIPrefab;
    [SerializeField] Vector3 m_UIPosition;
    [SerializeField] bool m_DefaultOpen;

    public bool open 
    { 
        get => m_Open; 
        set { if(value) Open(); else Close(); } 
    }

    protected override void Start()
    {
        base.Start();
        m_Animator = GetComponent<Animator>();
        m_Inventory = GetComponent<Inventory>();
        m_UI = Instantiate(m_UIPrefab);
        m_UI.SetInventoryTarget(m_Inventory);
        if(m_DefaultOpen) Open();
        else Close();
    }

    public void Open()
    {
        m_Animator.SetBool("Open", true);
        // The UI is moved on every open to the box's current position plus a world-space offset.
        m_UI.transform.position = transform.position + m_UIPosition;
        m_UI.gameObject.SetActive(true);
        m_Open = true;
    }

    public void Close()
    {
        m_Animator.SetBool("Open", false);
        m_UI.gameObject.SetActive(false);
        m_Open = false;
    }
}
