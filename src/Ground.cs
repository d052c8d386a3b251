using UnityEngine;

/// <summary>
/// 种植地, its first child is the crop planted on it.
/// </summary>
public class Ground : MonoBehaviour
{
    public GroundState groundState;
}
