/*
 * Controls outline display on a list of renderers. Show, Hide and Toggle switch the renderers on
 * or off. Changing the colour or width only marks the outline as dirty, and the next Update
 * rebuilds the renderers' materials with the new shader values. Reset fills the list with every
 * renderer among the children when the component is reset in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quarevo.SDK
{
    public class Outliner : MonoBehaviour
    {
        [SerializeField]
        private List<Renderer> m_Renderers = new List<Renderer>();

        Color m_outlineColor = Constants.C_XR_CAN_GRAB_COLOR;
        /// <summary>
        /// Setting either property only raises the flag, so several changes in one frame are
        /// applied once.
        /// </summary>
        public Color OutlineColor { get { return m_outlineColor; } set { m_outlineColor = value; m_needsUpdate = true; } }

        float m_outlineWidth = 1f;
        public float OutlineWidth { get { return m_outlineWidth; } set { m_outlineWidth = value; m_needsUpdate = true; } }

        bool m_needsUpdate = false;

        void Reset()
        {
            m_Renderers.Clear();
            foreach (Renderer childRenderer in GetComponentsInChildren<Renderer>())
            {
                m_Renderers.Add(childRenderer);
            }
        }

        void Awake()
        {
        }

        public void Hide()
        {
            foreach (var item in m_Renderers)
            {
                item.enabled = false;
            }
        }

        public void Show()
        {
            foreach (var item in m_Renderers)
            {
                item.enabled = true;
            }
        }

        public void Toggle()
        {
            foreach (var item in m_Renderers)
            {
                item.enabled = !item.enabled;
            }
        }

        public void AddRendererToList(Renderer pRenderer)
        {
            m_Renderers.Add(pRenderer);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_needsUpdate)
            {
                m_needsUpdate = false;
                UpdateColorAndWidth();
            }
        }

        /// <summary>
        /// Each shared material is replaced by a new copy that carries the outline colour and
        /// width, and the copies are assigned back. The width is scaled by 0.001, so a width of 1
        /// becomes 0.001 in the shader.
        /// </summary>
        void UpdateColorAndWidth()
        {
            foreach (Renderer ren in m_Renderers)
            {
                Material[] materials = new Material[ren.sharedMaterials.Length];
                for (int mat = 0; mat < ren.sharedMaterials.Length; mat++)
                {
                    materials[mat] = new Material(ren.sharedMaterials[mat]);
                    materials[mat].SetColor("g_vOutlineColor", m_outlineColor);
                    materials[mat].SetFloat("g_flOutlineWidth", m_outlineWidth * 0.001f);
                }
                ren.sharedMaterials = materials;
            }

        }
    }
}
