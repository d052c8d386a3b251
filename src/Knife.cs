/*
 * Harvests crops: on a 2D trigger contact, a finished Crops is reset to State.Start and plays its
 * harvest effect.
 */
using UnityEngine;

public class Knife : MonoBehaviour
{
	public AudioClip[] cropsSoundList;

	public AudioSource cropSound;

	public string sname;

	private void Awake()
	{
		cropSound = GetComponent<AudioSource>();
		if (cropsSoundList != null && cropsSoundList.Length != 0)
		{
			cropSound.clip = cropsSoundList[0];
		}
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		// Only crops in State.Finish react, so touching a growing crop does nothing.
		if (collision.GetComponent<Crops>() && collision.GetComponent<Crops>().state == State.Finish)
		{
			collision.GetComponent<Crops>().state = State.Start;
			collision.GetComponent<Crops>().PlayHarvestEffect();
		}
	}
}
