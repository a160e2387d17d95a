using UnityEngine;
using Quarevo.SDK;
using static Quarevo.SDK.Constants;

public class DebugUI : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnGlovesButtonClicked()
    {
        Player.current.ChangeHandModel(HandSide.Left, HandType.RubberGlove);
        Player.current.ChangeHandModel(HandSide.Right, HandType.RubberGlove);
    }

    public void OnBareHandsButtonClicked()
    {
        Player.current.ChangeHandModel(HandSide.Left, HandType.NoGlove);
        Player.current.ChangeHandModel(HandSide.Right, HandType.NoGlove);
    }
}
