/*
 * Component with no members of its own, so it adds no behavior.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
}
