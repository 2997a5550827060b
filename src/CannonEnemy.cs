using UnityEngine;

/// <summary>
/// A cannon enemy; tiles find it by its type as an occupant.
/// </summary>
public class CannonEnemy : MonoBehaviour
{
}
