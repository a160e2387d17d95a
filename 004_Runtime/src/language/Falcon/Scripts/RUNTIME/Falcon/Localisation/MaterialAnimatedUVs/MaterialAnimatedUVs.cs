using UnityEngine;

namespace Torbebex.Falcon.RUNTIME
{
[ExecuteInEditMode]
public class AnimatedTextureUVs : MonoBehaviour
{
    public int uvAnimationTileX = 24; //Here you can place the number of columns of your sheet.
    public int uvAnimationTileY = 1; //Here you can place the number of rows of your sheet.
    public float framesPerSecond = 10.0f; //Here you can adjust the speed of the animation.
    public bool playInEditMode = false;

    void Start ()
    {
		
	}
	
    // Update is called once per frame
    void Update()
    {
        if (!Application.isPlaying && !playInEditMode) return;

        // Calculate index
        int index = (int)(Time.time * framesPerSecond) % (uvAnimationTileX * uvAnimationTileY);
        // Size of every tile
        Vector2 size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

 
        // split into horizontal and vertical index
        int uIndex = index % uvAnimationTileX; // Here you calculate the position that the UV will start from.
        int vIndex = index / uvAnimationTileX; // Here you calculate the position that the UV will start from.


        // build offset
        // v coordinate is the bottom of the image in opengl so we need to invert.
        Vector2 offset = new Vector2((uIndex * size.x), 1.0f - size.y - (vIndex * size.y));

        if (Application.isPlaying)
        {
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
            GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
        }
        else
        {
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
            GetComponent<Renderer>().sharedMaterial.SetTextureScale("_MainTex", size);
        }
    }
}

}
