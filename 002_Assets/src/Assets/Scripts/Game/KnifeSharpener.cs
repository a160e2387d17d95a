/*
 * Marker component: a knife entering a trigger that carries it gets sharpened.
 */
using UnityEngine;

public class KnifeSharpener : MonoBehaviour {

}
