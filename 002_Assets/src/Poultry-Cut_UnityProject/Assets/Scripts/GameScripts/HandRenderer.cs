/*
 * Hand renderer with Glove, Ninja and Knife models that shows Glove on Awake.
 */
using Quarevo.SDK;
using UnityEngine;

public class HandRenderer : AHandRenderer<HandRenderer.Hands>
{

    public enum Hands
    {
        Glove,
		Ninja,
		Knife
    }

    private void Awake()
    {
        SwitchHandModel(Hands.Glove);
    }
}
