/*
 * Button handler: the game analyzes the current cut, then spawns the configured animal.
 */
using UnityEngine;

public class NewChickenButton : MonoBehaviour
{
    [SerializeField]
    Animal m_Animal;
    public void ButtonPressed()
    {
        GameManager.GetInstance().AnalyzeCut();
        GameManager.GetInstance().SpawnAnimal(m_Animal, true);
    }
}
