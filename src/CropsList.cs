/*
 * Exposes an array of Crops components filled in the Unity Inspector.
 */
using UnityEngine;

public class CropsList : MonoBehaviour {

    public Crops[] cropsList;
}
