/*
 * Drives the in-app purchase popup. Show fills localized texts, turns the VIP, discount and
 * remove-ads buttons on or off from saved user data, then plays the UIAnimation. IsTimeOfDiscount
 * works out a weekly discount window that ends at 23:59:59 on a configured weekday and starts
 * discountInHours earlier. While that window is open, a coroutine refreshes the countdown text.
 * Music beats pulse buttons through a static instance set in Awake, and purchases and restores
 * both go through OnPurchased, which saves the change and calls Show again.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System;
using System.Collections;
using DG.Tweening;

public class PopupIAP : MonoBehaviour {

	private string discountTitleFormat = "<color=#FFFFFF><size=20>[ONLY for YOU]</size></color>";
	private string discountTimeFormat = "end in";

	public Text titleText;

	public Text watchAdLifeTitle;
	public Text watchAdLifePrice;

	public GameObject buttonRemoveAds;
	public GameObject buttonInfinity;

	[Header("V.I.P")]

	public GameObject vipGroup;
	public GameObject isVip;
	public GameObject buttonVip;
	public GameObject buttonVipDisCount;
	public int discountInHours = 72;
	public Transform buttonVipDisCountTransform;
	public ParticleSystem particleStars;
	public Transform[] transformOnBeat;

	public Text discountTimeText;
	public DayOfWeek discountEndDayOfWeek = DayOfWeek.Sunday;
	DateTime discountEndTime;
	DateTime discountStartTime;
	UIAnimation anim;
	Coroutine discountCountDown;

	void Awake() {
		instance = this;
		// The beat argument is ignored, so every beat pulses at the default scale of 1.1.
		MusicController.OnBeatHandle += beat => OnBeat();
		anim = GetComponent<UIAnimation>();
		// Restored products take the same path as new purchases.
		FindObjectOfType<UIButtonRestore>().OnRestore = OnPurchased;
	}

	public void Show(string title = "") {
		if (titleText) {
			if (!string.IsNullOrEmpty(title)) {
				titleText.text = title;
			} else {
				titleText.text = LocalizationHelper.Key("ThankYouForPlayingOurGame");
			}
		}

		watchAdLifeTitle.text = LocalizationHelper.Key("Get") + " " + GameUIManager.GameConfig.lifeEachWatchAds + " " + LocalizationHelper.Key("lives");
		watchAdLifePrice.text = LocalizationHelper.Key("FreeWatchAVideo");
		discountTitleFormat = "<color=#FFFFFF><size=20>"+LocalizationHelper.Key("discountTitle")+"</size></color>";
		discountTimeFormat = LocalizationHelper.Key("discountEndIn");

		if (GameUIManager.UserData.vip) {
			isVip.SetActive(true);
			buttonRemoveAds.SetActive(false);
			buttonVip.SetActive(false);
			buttonVipDisCount.SetActive(false);
			vipGroup.SetActive(true);
		} else {
			// This getter also sets discountEndTime and discountStartTime, which UpdateStatus
			// reads later.
			if (IsTimeOfDiscount) {
				AnalyticsHelper.IAP("com.evvezo.db.vip_discount", "show");
				buttonVip.SetActive(true);
				buttonVipDisCount.SetActive(true);
				vipGroup.SetActive(true);
			} else {
				AnalyticsHelper.IAP("com.evvezo.db.vip", "show");
				vipGroup.SetActive(false);
				buttonVip.SetActive(true);
				buttonVipDisCount.SetActive(false);
			}

			isVip.SetActive(false);
			buttonRemoveAds.SetActive(true);
			if (GameUIManager.UserData.removedAds) {
				buttonRemoveAds.SetActive(false);
			} else {
				buttonRemoveAds.SetActive(true);
			}
		}

		anim.Show();
	}

	void OnEnable() {
		if (IsTimeOfDiscount) {
			// The countdown starts only if the window is open when the popup is enabled.
			discountCountDown = StartCoroutine(DiscountCountDown());
		}
	}

	void OnDisable() {
		if (discountCountDown != null) StopCoroutine(discountCountDown);
	}

	IEnumerator DiscountCountDown() {
		// The loop ends once the discount button is hidden or destroyed, and OnDisable also stops
		// it.
		while (buttonVipDisCount != null && buttonVipDisCount.activeSelf) {
			UpdateStatus();
			yield return new WaitForSeconds(0.33f);
		}
	}

	public bool IsTimeOfDiscount {
		get {
			if (GameUIManager.UserData != null && GameUIManager.GameConfig != null && !GameUIManager.UserData.vip) {
				discountInHours = GameUIManager.GameConfig.discountInHours;

				discountEndDayOfWeek = (DayOfWeek)GameUIManager.GameConfig.discountEndDayOfWeek;
				DateTime today = DateTime.Today;
				int currentDay = (int)today.DayOfWeek;
				int targetDay = (int)discountEndDayOfWeek;
				// Pushes a weekday at or before today into next week unless it is today. For
				// example, if today is Wednesday (3) and the target is Sunday (0), the target
				// becomes 7 and the end falls 4 days ahead. If today is Sunday, the window ends
				// tonight.
				if (targetDay <= currentDay && today.DayOfWeek != discountEndDayOfWeek) {
					targetDay += 7;
				}
				discountEndTime = today.AddDays(targetDay - currentDay).AddHours(23).AddMinutes(59).AddSeconds(59);
				// With 72 hours and a Sunday 23:59:59 end, the window opens Thursday at 23:59:59.
				discountStartTime = discountEndTime.AddHours(-discountInHours);

				UpdateStatus();
				if (discountStartTime < DateTime.Now && DateTime.Now < discountEndTime) {
					return true;
				}
			}
			return false;
		}
	}

	private void UpdateStatus() {
		if (discountTimeText) {

			// Hours are not capped at 24. For example, 25h 3m 4.5s left gives hours 25, mins 1503
			// − 1500 = 3 and seconds 90184 − 90000 − 180 = 4, shown as 25:03:04.
			int hours = (int)(discountEndTime - DateTime.Now).TotalHours;
			int mins = (int)(discountEndTime - DateTime.Now).TotalMinutes - (hours * 60);
			int seconds = (int)(discountEndTime - DateTime.Now).TotalSeconds - (hours * 60 * 60) - (mins * 60);

			discountTimeText.text = (discountTitleFormat + "\n" + discountTimeFormat + " -" + string.Format("{0}:{1}:{2}", hours.ToString("#00"), mins.ToString("#00"), seconds.ToString("#00")));
		} else {
			UILog.LogError("[Discount Helper]: DiscountTimeText NOT FOUND");
		}
	}

	static PopupIAP instance;

	public void ScaleOnBeat() {
		OnBeat(1.1f);
	}

	public static void OnBeat(float scale = 1.1f) {
		// Does nothing before Awake has set instance or while the popup is inactive.
		if (instance == null || instance.gameObject.activeSelf == false) return;

		if (instance.buttonVipDisCount.activeSelf || instance.isVip.activeSelf) {
			// Killing earlier tweens first stops beats from stacking. The button scales up over
			// 0.1s, then back to 1 over 0.25s.
			instance.buttonVipDisCountTransform.transform.DOKill();
			instance.buttonVipDisCountTransform.transform.DOScale(scale, 0.1f).SetEase(Ease.InCubic);
			instance.buttonVipDisCountTransform.transform.DOScale(1, 0.25f).SetDelay(0.1f).SetEase(Ease.OutCubic);

			instance.particleStars.Emit(1);
		}

		if (instance.transformOnBeat != null && instance.transformOnBeat.Length > 0) {

			// The integer Range excludes its maximum, so one existing transform is picked.
			int index = UnityEngine.Random.Range(0, instance.transformOnBeat.Length);
			instance.transformOnBeat[index].transform.DOKill();
			instance.transformOnBeat[index].DOScale(scale, 0.1f).SetEase(Ease.InCubic);
			instance.transformOnBeat[index].DOScale(1, 0.25f).SetDelay(0.1f).SetEase(Ease.OutCubic);
		}
	}

	public void ShowAdsToGetLives() {
		if (GameUIManager.AdsRewarded) {
			AnalyticsHelper.instance.ShowAd_ToGetLifes("Click");
			// Only on a finished reward does the popup hide and grant lives.
			GameUIManager.AdsRewarded.Show(delegate() {
				anim.Hide();
				GameUIManager.instance.GetLivesByAds();
				AnalyticsHelper.instance.ShowAd_ToGetLifes("Finish");
			}, "OnGetLifes");
		}
	}

	/// <summary>
	/// Grants a finished purchase or a restored one by product id, saves it and shows the popup
	/// again so its buttons follow.
	/// </summary>
	public void OnPurchased(string productId) {
		switch (productId) {
			case "com.evvezo.db.vip":
			case "com.evvezo.db.vip_discount":
				GameUIManager.UserData.vip = true;
				break;
			case "com.evvezo.db.remove_ads":
				GameUIManager.UserData.removedAds = true;
				break;
			case "com.evvezo.db.infinity_life":
				// Infinite life is stored as the expiry time in ticks.
				GameUIManager.UserData.infinityLifeCountDown = DateTime.Now.AddHours(GameUIManager.GameConfig.lifeInfinityInHour).Ticks;
				break;
		}
		// Analytics and save run even for an unmatched product id.
		AnalyticsHelper.IAP(productId, "purchased");
		GameUIManager.SaveUserData();
		Show();
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		UILog.LogError("[PopupIAP]: " + product.definition.id + " " + reason);
	}
}
