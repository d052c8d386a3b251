/*
 * Holds a private GridLayoutGroup field; the class defines no methods.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutSelfAdaption : MonoBehaviour
{
    GridLayoutGroup gridLayoutGroup;
}
