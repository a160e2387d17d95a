/*
 * Builds a hidden duplicate of an object's geometry that draws with one highlight material, and
 * toggles it to act as an outline. At Start the material is loaded from Resources.
 * CreateHighlightRenderers then builds a "Highlighter" child that holds one copy per skinned
 * renderer under this object and one copy per mesh filter under the serialized outline asset.
 * UpdateHighlightRenderers syncs those copies with their sources once, and the holder is then
 * deactivated. showOutline later switches the holder on or off. Each highlight array lines up by
 * index with its source array, so entry i of one belongs to entry i of the other.
 */
using UnityEngine;

public class OutlineMesh : MonoBehaviour
{
    /// <summary>
    /// Lines up by index with existingRenderers; a slot stays null when its filter was skipped.
    /// </summary>
    protected MeshRenderer[] highlightRenderers;
    protected MeshRenderer[] existingRenderers;
    protected SkinnedMeshRenderer[] existingSkinnedRenderers;
    protected GameObject highlightHolder;
    protected SkinnedMeshRenderer[] highlightSkinnedRenderers;

    [Tooltip("An array of child gameObjects to not render a highlight for. Things like transparent parts, vfx, etc.")]
    public GameObject[] hideHighlight;

    /// <summary>
    /// Static, so every instance uses whichever material was loaded last; each Start reloads it
    /// before building copies.
    /// </summary>
    protected static Material highlightMat; //shared material for mesh and skinned renderers

    public bool OutlineActive { get; private set; } = false;

    [SerializeField]
    private GameObject m_outlineMeshAsset;

    /// <summary>
    /// When true, showOutline will not turn the outline on, but it can still turn it off.
    /// </summary>
    public bool isObjectInvisibleOrCutout = false;
    private bool blockOutlining = false;

    void Start()
    {
        //reference to outline shader
        highlightMat = (Material)Resources.Load("SteamVR_HoverHighlight", typeof(Material));
        // A missing material is only logged; copies are still built, with their material slots
        // filled with null.
        if (highlightMat == null)
        {
            Debug.LogError("<b>[SteamVR Interaction]</b> Hover Highlight Material is missing. Please create a material named 'SteamVR_HoverHighlight' and place it in a Resources folder", this);
        }

        CreateHighlightRenderers();
        UpdateHighlightRenderers();
        // The holder starts hidden; only showOutline activates it.
        highlightHolder.SetActive(false);
    }

    protected virtual bool ShouldIgnoreHighlight(Component component)
    {
        return ShouldIgnore(component.gameObject);
    }

    /// <summary>
    /// Compares by identity against the inspector list, so only the listed objects themselves are
    /// skipped, not their children.
    /// </summary>
    protected virtual bool ShouldIgnore(GameObject check)
    {
        for (int ignoreIndex = 0; ignoreIndex < hideHighlight.Length; ignoreIndex++)
        {
            if (check == hideHighlight[ignoreIndex])
                return true;
        }

        return false;
    }

    protected virtual void CreateHighlightRenderers()
    {
        existingSkinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(true);

        highlightHolder = new GameObject("Highlighter");
        // Zero local offset, identity rotation and unit scale make the holder share this object's
        // frame.
        highlightHolder.transform.SetParent(this.gameObject.transform);
        highlightHolder.transform.localPosition = Vector3.zero;
        highlightHolder.transform.localRotation = Quaternion.identity;
        highlightHolder.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Sized to the full source count so indices line up; an ignored renderer leaves a null
        // slot, which UpdateHighlightRenderers skips.
        highlightSkinnedRenderers = new SkinnedMeshRenderer[existingSkinnedRenderers.Length];
        for (int index = 0; index < existingSkinnedRenderers.Length; index++)
        {
            var existingRenderer = existingSkinnedRenderers[index];

            if (ShouldIgnoreHighlight(existingRenderer))
                continue;

            var holder = new GameObject("SkinnedHolder");
            holder.transform.parent = highlightHolder.transform;

            var renderer = holder.AddComponent<SkinnedMeshRenderer>();
            // One highlight material per source material slot, so every submesh of the shared mesh
            // draws with the outline material.
            var materials = new Material[existingRenderer.sharedMaterials.Length];
            for (int materialIndex = 0; materialIndex < materials.Length; materialIndex++)
                materials[materialIndex] = highlightMat;
            renderer.sharedMaterials = materials;
            renderer.sharedMesh = existingRenderer.sharedMesh;
            // Sharing rootBone and the bones array makes the copy deform with the source's
            // skeleton.
            renderer.rootBone = existingRenderer.rootBone;
            renderer.updateWhenOffscreen = existingRenderer.updateWhenOffscreen;
            renderer.bones = existingRenderer.bones;

            highlightSkinnedRenderers[index] = renderer;
        }

        // Mesh filters come from the serialized outline asset, including inactive children, not
        // from this object, so that asset's meshes define the outline shape.
        MeshFilter[] filters = m_outlineMeshAsset.GetComponentsInChildren<MeshFilter>(true);
        existingRenderers = new MeshRenderer[filters.Length];

        highlightRenderers = new MeshRenderer[filters.Length];
        // An empty result is only logged, and no mesh copies are made.
        if(filters == null || filters.Length == 0)
        {
            Debug.LogError("[OutlineMesh]No filters found for " + m_outlineMeshAsset.name);
        }
        for (int index = 0; index < filters.Length; index++)
        {
            var meshFilter = filters[index];
            var existingRenderer = meshFilter.GetComponent<MeshRenderer>();

            if (meshFilter == null || existingRenderer == null)
                continue;
            
            if (ShouldIgnoreHighlight(meshFilter))
                continue;

            var holder = new GameObject("FilterHolder");
            holder.transform.parent = highlightHolder.transform;
            // Only the local position is copied; rotation and scale are reset, so any local
            // rotation or scale on the source part is not reproduced.
            holder.transform.localPosition = meshFilter.transform.localPosition;
            holder.transform.localRotation = Quaternion.identity;
            holder.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            var filter = holder.AddComponent<MeshFilter>();
            filter.sharedMesh = meshFilter.sharedMesh;

            var renderer = holder.AddComponent<MeshRenderer>();
            var materials = new Material[existingRenderer.sharedMaterials.Length];
            for (int materialIndex = 0; materialIndex < materials.Length; materialIndex++)
                materials[materialIndex] = highlightMat;
            renderer.sharedMaterials = materials;

            highlightRenderers[index] = renderer;
            // Stored at the same index as its copy so UpdateHighlightRenderers can pair them.
            existingRenderers[index] = existingRenderer;
        }
    }

    /// <summary>
    /// Skinned copies get pose, bounds, visibility and blend-shape weights from their source, while
    /// mesh copies get only the enabled flag. A pair with a missing side is disabled, and nothing
    /// runs if the holder was never built.
    /// </summary>
    protected virtual void UpdateHighlightRenderers()
    {
        if (highlightHolder == null)
            return;

        for (int index = 0; index < existingSkinnedRenderers.Length; index++)
        {
            var existingRenderer = existingSkinnedRenderers[index];
            var renderer = highlightSkinnedRenderers[index];

            if (existingRenderer != null && renderer != null)
            {
                //Transform
                renderer.transform.position = existingRenderer.transform.position;
                renderer.transform.rotation = existingRenderer.transform.rotation;
                // The source's world scale is written as the copy's local scale.
                renderer.transform.localScale = existingRenderer.transform.lossyScale;

                //Bounds
                renderer.localBounds = existingRenderer.localBounds;

                //enable
                renderer.enabled = existingRenderer.enabled && existingRenderer.gameObject.activeInHierarchy;

                //BlendShapes
                int blendShapeCount = existingRenderer.sharedMesh.blendShapeCount;
                for (int blendShapeIndex = 0; blendShapeIndex < blendShapeCount; blendShapeIndex++)
                {
                    renderer.SetBlendShapeWeight(blendShapeIndex, existingRenderer.GetBlendShapeWeight(blendShapeIndex));
                }
            }
            else if (renderer != null)
            {
                renderer.enabled = false;
            }
        }

        for (int index = 0; index < highlightRenderers.Length; index++)
        {
            var existingRenderer = existingRenderers[index];
            var renderer = highlightRenderers[index];

            if (existingRenderer != null && renderer != null)
            {
                renderer.enabled = existingRenderer.enabled;
            }
            else if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }
    public void showOutline(bool pEnable)
    {
        
        // && binds tighter than ||, so turning the outline off always goes through, while turning
        // it on needs the component enabled and neither flag set. For example, with blockOutlining
        // true, showOutline(true) does nothing and showOutline(false) still hides it.
        if (enabled && !isObjectInvisibleOrCutout && !blockOutlining || !pEnable)
        {
            highlightHolder.SetActive(pEnable);
            OutlineActive = pEnable;
        }
    }

    /// <summary>
    /// This blocks only later show requests; an outline already showing stays until
    /// showOutline(false) is called.
    /// </summary>
    public void SetBlockOutlining(bool pState)
    {
        blockOutlining = pState;
    }
}
