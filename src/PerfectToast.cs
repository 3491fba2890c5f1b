/*
 * Shows a pop-in text toast through one scene instance that registers itself in Awake. Show
 * restarts the tween chain in DoAnimation; static flags pick the start scale for a toast that
 * replaces a running one and, when asked, block new calls until the fade-out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PerfectToast : MonoBehaviour
{
	public static PerfectToast instance;
	public Vector3 scaleMax=new Vector3(1f, 1f, 1f);
	public Vector3 scaleRe = new Vector3(0.65f, 0.65f, 0.65f);
	public Vector3 scaleMin = new Vector3(0.5f, 0.5f, 0.5f);
	public float maxTranY = 0f;
	Text textMes;
	RectTransform textMesRectTransform;
	static bool isAnimation = false;
	static bool isWaitCurrentAnimaionDone = false;

    // Use this for initialization
    void Awake ()
	{
		instance = this;
		if (textMes == null) {
			textMes = GetComponent<Text> ();
			textMesRectTransform = textMes.GetComponent<RectTransform> ();
		}
	}	

	/// <summary>
	/// Needs Awake to have set instance first. Killing the tweens on both targets stops the running
	/// chain, so a new message restarts the toast rather than queuing behind it.
	/// </summary>
	public static void Show (string mes,float timeAutoHide=1.5f,bool waitAnimaionDone=false)
	{
		if (isWaitCurrentAnimaionDone) {
			return;
		}

		if (waitAnimaionDone) {
			isWaitCurrentAnimaionDone = waitAnimaionDone;
		}

		instance.textMes.text = mes;
		instance.textMes.DOKill();
		instance.textMesRectTransform.DOKill();

		// A fresh toast starts invisible at scaleMax; one that replaces a running toast shows at
		// once from the smaller scaleRe.
		if (!isAnimation) {			
			instance.textMes.DOFade (0, 0);
			DoAnimation (instance.scaleMax, timeAutoHide);
		} else {
			instance.textMes.DOFade (1, 0);
			DoAnimation (instance.scaleRe, timeAutoHide);
		}
	}

	public static void DoAnimation (Vector3 start, float timeAutoHide)
	{
		isAnimation = true;
		if (instance.maxTranY != 0) {
			instance.textMesRectTransform.DOAnchorPosY (0, 0);
		}
		instance.textMesRectTransform.DOScale (start, 0);
		// Timings scale with timeAutoHide as 0.25 to shrink and fade in, 0.6 to hold, and 0.15 to
		// fade out, so 1.5 gives 0.375s, 0.9s and 0.225s, ending at 1.5s.
		instance.textMes.DOFade (1, 0.25f*timeAutoHide);
		instance.textMesRectTransform.DOScale (instance.scaleMin, 0.25f*timeAutoHide)
			.OnComplete(()=> {
				//dua len
				if (instance.maxTranY != 0) {
					instance.textMesRectTransform.DOAnchorPosY (instance.maxTranY, 0.15f*timeAutoHide)
						.SetDelay (0.6f*timeAutoHide);
				}
				//an di
				instance.textMes.DOFade (0, 0.15f*timeAutoHide)
					.SetDelay (0.6f*timeAutoHide)
					.OnComplete( ()=> {
						isWaitCurrentAnimaionDone=false;
						isAnimation=false;
					});
			});
	}
}
