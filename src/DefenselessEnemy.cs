using UnityEngine;

/// <summary>
/// An enemy that only takes up its cell; tiles find it by its type.
/// </summary>
public class DefenselessEnemy : MonoBehaviour
{
}
