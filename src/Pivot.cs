using UnityEngine;

/// <summary>
/// Marks the hero's child whose AudioSource plays the death sound.
/// </summary>
public class Pivot : MonoBehaviour
{
}
