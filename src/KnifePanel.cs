/*
 * Shows and hides a panel using DOTween animations. Both button handlers pulse the clicked button,
 * keep it non-interactable until the pulse ends, then toggle this object's active state. Closing
 * resets the panel's first child to zero scale, and opening grows it back from zero.
 * KnifePanelClickClose hides the panel at once, with no sound or animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class KnifePanel : MonoBehaviour
{
    public void CloseDialogPanel(Transform target)
	{
		target.GetComponent<Button>().interactable = false;
        SoundManager.Instance.PlaySound(MusicSounds.Button);

		Sequence mySequence = DOTween.Sequence();
        // Two yoyo loops of 0.2s scale the button out and back, so the callback runs after 0.4s
        // with the button at its original size.
        mySequence.Append(target
                    .DOScale(1.1f, 0.2f)
                    .SetEase(Ease.Linear)
                    .SetLoops(2, LoopType.Yoyo));
        mySequence.AppendCallback(() =>
        {
            transform.gameObject.SetActive(false);
            // Zero scale here lets the next open start its grow animation from nothing.
            transform.GetChild(0).localScale = Vector3.zero;
            target.GetComponent<Button>().interactable = true;
        });
    }

	public void OpenKnifePanel(Transform target)
	{
		SoundManager.Instance.PlaySound(MusicSounds.Button);
		target.GetComponent<Button>().interactable = false;
		// Zeroed before activation so the panel never appears at full size before the OutBack
		// grow, which overshoots slightly past 1.
		transform.GetChild(0).localScale = Vector3.zero;

		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(target
					.DOScale(1.1f, 0.2f)
					.SetEase(Ease.Linear)
					.SetLoops(2, LoopType.Yoyo));
		mySequence.AppendCallback(() =>
		{
			transform.gameObject.SetActive(true);
			transform.GetChild(0).DOScale(1, 0.3f).SetEase(Ease.OutBack);
			target.GetComponent<Button>().interactable = true;
		});

	}

    public void KnifePanelClickClose()
	{
		transform.gameObject.SetActive(false);
		transform.GetChild(0).localScale = Vector3.zero;
	}
}
