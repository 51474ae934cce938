/*
 * Runs the shop popup of a Unity UI. Init caches three popups under the scene's Canvas and resumes
 * two saved cooldowns, and OpenShop shows the shop and rebinds its buttons on every open. Rewarded
 * ads or a diamond payment lead to card-reveal animations that pick fish through FishBookManager.
 * Claiming a card calls GetFish, which may chain into UnlockFish. Claim counters, the
 * guaranteed-pull countdown, guide flags and cooldowns are stored in PlayerPrefs, so they survive
 * restarts and are reread on each rebuild. Init must run after Awake and before OpenShop, since
 * every popup lookup starts from the cached transforms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance is null until this component has awoken; a later-awakened copy
	/// replaces the earlier one.
	/// </summary>
	private static ShopManager instance;
	/// <summary>
	/// The three popups are resolved once in Init and reused by every later lookup, so the child
	/// names passed to Find must match the scene hierarchy.
	/// </summary>
	private Transform shopPop;
	private Transform getFishPop;
	private Transform unlockFishPop;

	public static ShopManager Instance
	{
		get
		{
			return ShopManager.instance;
		}
	}

	private void Awake()
	{
		ShopManager.instance = this;
	}

	/// <summary>
	/// Requires an active object named "Canvas" with a "Pop" child. Both cooldown restores run here
	/// because they need shopPop and must start their countdowns even if the shop is never opened.
	/// </summary>
	public void Init()
	{
		Transform canvasTrans = GameObject.Find("Canvas").transform;
		this.shopPop = canvasTrans.Find("Pop").Find("ShopPop");
		this.getFishPop = canvasTrans.Find("Pop").Find("GetFishPop");
		this.unlockFishPop = canvasTrans.Find("Pop").Find("UnlockFishPop");
		this.ReFreeBuyTimeCd();
		this.ReDailyTimeCd();
	}	

	public void OpenShop()
	{
		HapticManager.Instance.ButtonHaptic();
		// popCount counts open popups for MainManager. It goes up on open and down 0.1 s after the
		// back button closes the shop, so the click that closes the shop still sees it as open.
		MainManager.Instance.popCount++;
		this.shopPop.gameObject.SetActive(true);
		Transform content = this.shopPop.Find("content");
		// From makes the content grow from scale 0 to its current scale with an overshoot, giving
		// a pop-in effect on each open.
		content.DOScale(0f, 0.5f).From<Tweener>().SetEase(Ease.OutBack);
		Button backBtn = content.Find("backBtn").GetComponent<Button>();
		// Listeners are cleared before being added because OpenShop runs on every open. Without
		// this, one click would run the close handler once per earlier open and drive popCount
		// below zero.
		backBtn.onClick.RemoveAllListeners();
		backBtn.onClick.AddListener(delegate()
		{
			HapticManager.Instance.ButtonHaptic();
			this.shopPop.gameObject.SetActive(false);
			base.StartCoroutine(this.Delay(0.1f, delegate
			{
				MainManager.Instance.popCount--;
			}));
		});
		// Rebinding on each open rereads the PlayerPrefs counters, so the captured counts in the
		// listeners match what is stored.
		this.UpdateShopInfo();
	}

	private void UpdateShopInfo()
	{
		Transform newbieTrans = this.shopPop.Find("content").Find("新手礼包");
		Transform dailyTrans = this.shopPop.Find("content").Find("每日超值");
		Transform cardPackTrans = this.shopPop.Find("content").Find("卡包");
		Transform boneTrans = this.shopPop.Find("content").Find("鱼骨");
		// Both local functions capture PlayerPrefs values when they run. Their reward callbacks
		// call them again so that the texts and the captured counts refresh after a claim.
		UpdatePackageInfo();
		UpdateDailyInfo();
		void UpdatePackageInfo()
		{
			Button gaojiAdBtn = cardPackTrans.Find("高级卡包").Find("adBtn").GetComponent<Button>();
			Text remainText = cardPackTrans.Find("高级卡包").Find("remain").GetComponent<Text>();
			Text remainBaodiCountText = cardPackTrans.Find("史诗卡包").Find("remain").GetComponent<Text>();
			Button shishiBtn = cardPackTrans.Find("史诗卡包").Find("Btn").GetComponent<Button>();
			Button freeBtn = cardPackTrans.Find("史诗卡包").Find("free").GetComponent<Button>();
			// Defaults apply only before a key is first written: 5 free pack claims and a
			// guaranteed pull after 10 draws.
			int remainCount = PlayerPrefs.GetInt("freePackageCount", 5);
			int remainBaodiCount = PlayerPrefs.GetInt("remainBaodiCount", 10);
			remainText.text = "今日剩余可领取次数:" + remainCount;
			remainBaodiCountText.text = "再抽" + remainBaodiCount + "次必出橙色士兵";
			// This free button is shown only until the diamond guide has been completed once.
			// OnDiamondBuy sets that flag on its first reveal.
			freeBtn.gameObject.SetActive(PlayerPrefs.GetInt("shopDiamondGuide", 0) == 0);
			freeBtn.onClick.RemoveAllListeners();
			// The diamond button also calls this listener through Invoke, so it is the common path
			// for every diamond draw, whether or not the button is visible.
			freeBtn.onClick.AddListener(delegate()
			{
				// The decremented value is saved before any reset. A saved value of 0 or less is
				// how OnDiamondBuy knows to give a guaranteed pull. For example, if 1 is stored, 0
				// is saved and OnDiamondBuy chooses state 2, while the label here already shows
				// 10.
				remainBaodiCount--;
				PlayerPrefs.SetInt("remainBaodiCount", remainBaodiCount);
				if (remainBaodiCount <= 0)
				{
					remainBaodiCount = 10;
				}
				this.OnDiamondBuy();
				remainBaodiCountText.text = "再抽" + remainBaodiCount + "次必出橙色士兵";
				freeBtn.gameObject.SetActive(false);
			});
			gaojiAdBtn.onClick.RemoveAllListeners();
			gaojiAdBtn.onClick.AddListener(delegate()
			{
				HapticManager.Instance.ButtonHaptic();
				// remainCount is the value captured when the listeners were last built, not a
				// fresh read.
				if (remainCount > 0)
				{
					// CheckAllEmpty returning false is treated as "storage full", so no ad is
					// offered when the reward could not be placed.
					if (!FormatManager.Instance.CheckAllEmpty())
					{
						TipPop.GenerateTip("仓库已满", 0.5f);
						return;
					}
					TTADManager.Instance.AdButtonClick(1, "高级卡包", "获得道具");
					if (TTADManager.Instance.couldShow)
					{
						TTADManager.Instance.AdShow(1, "高级卡包", "获得道具");
						TTADManager.Instance.AutoShowReward();
						TTADManager.Instance.CheckRewardEvent();
						// The subscription runs each time the button passes the checks. The
						// handler stores one fewer claim, rebuilds this section with the new
						// count, starts the card reveal and locks the pack behind a 300-second
						// cooldown.
						TTADManager.Instance.RewardFinish += delegate()
						{
							PlayerPrefs.SetInt("freePackageCount", remainCount - 1);
							UpdatePackageInfo();
							this.OnFreeBuy();
							this.FreeBuyTimeCd(300);
						};
						return;
					}
					TipPop.GenerateTip("广告未加载好", 0.5f);
					return;
				}
				else
				{
					TipPop.GenerateTip("免费次数不足", 0.5f);
				}
			});
			shishiBtn.onClick.RemoveAllListeners();
			shishiBtn.onClick.AddListener(delegate()
			{
				HapticManager.Instance.ButtonHaptic();
				if (!FormatManager.Instance.CheckAllEmpty())
				{
					TipPop.GenerateTip("仓库已满", 0.5f);
					return;
				}
				// UseDiamond is expected to return false without charging when the player is
				// short. On success, the free-button listener does the draw and the pity
				// bookkeeping.
				if (MoneyManager.Instance.UseDiamond(100f))
				{
					freeBtn.onClick.Invoke();
					return;
				}
				TipPop.GenerateTip("钻石不足", 0.5f);
			});
		}
		void UpdateDailyInfo()
		{
			Text dailyRemainText = dailyTrans.Find("remain").GetComponent<Text>();
			Button dailyAdBtn = dailyTrans.Find("adBtn").GetComponent<Button>();
			int dailyDiamondRemainCount = PlayerPrefs.GetInt("dailyDiamondRemainCount", 5);
			dailyRemainText.text = "今日剩余可领取次数:" + dailyDiamondRemainCount;
			dailyAdBtn.onClick.RemoveAllListeners();
			dailyAdBtn.onClick.AddListener(delegate()
			{
				// The count check uses the captured value, and the reward handler rebuilds the
				// section so that the next click sees the decremented count.
				if (dailyDiamondRemainCount > 0)
				{
					TTADManager.Instance.AdButtonClick(1, "每日钻石", "获得道具");
					if (TTADManager.Instance.couldShow)
					{
						TTADManager.Instance.AdShow(1, "每日钻石", "获得道具");
						TTADManager.Instance.AutoShowReward();
						TTADManager.Instance.CheckRewardEvent();
						TTADManager.Instance.RewardFinish += delegate()
						{
							TTADManager.Instance.AdShowEnd(1, "每日钻石", "获得道具", "success");
							PlayerPrefs.SetInt("dailyDiamondRemainCount", dailyDiamondRemainCount - 1);
							UpdateDailyInfo();
							// A daily claim grants 30 diamonds directly, with no card reveal, and
							// starts a 300-second cooldown.
							MoneyManager.Instance.GetDiamond(30f);
							this.DailyTimeCd(300);
						};
						return;
					}
					TipPop.GenerateTip("广告未加载好", 0.5f);
					return;
				}
				else
				{
					TipPop.GenerateTip("次数不足,明日再来!", 0.5f);
				}
			});
		}
	}

	/// <summary>
	/// Subtracts the offline time from the saved remaining seconds and clamps the result at zero.
	/// For example, 120 saved and 50 offline resume at 70, while 200 offline gives 0 and only hides
	/// the timer button.
	/// </summary>
	private void ReDailyTimeCd()
	{
		int time = PlayerPrefs.GetInt("dailyTimeCd", 0);
		int offlineSeconds = TimeManager.Instance.GetOfflineSeconds();
		time -= offlineSeconds;
		if (time <= 0)
		{
			time = 0;
		}
		this.DailyTimeCd(time);
	}

	/// <summary>
	/// A time of 0 hides the timer and starts no coroutine. Any positive value shows the timer and
	/// counts down once per second.
	/// </summary>
	private void DailyTimeCd(int time)
	{
		Transform dailyTrans = this.shopPop.Find("content").Find("每日超值");
		Button timeBtn = dailyTrans.Find("timeBtn").GetComponent<Button>();
		Text timeText = timeBtn.transform.Find("price").GetComponent<Text>();
		if (time == 0)
		{
			timeBtn.gameObject.SetActive(false);
			return;
		}
		timeBtn.gameObject.SetActive(true);
		timeText.text = TimeManager.Instance.FormatTime(time, 3);
		int index = 0;
		base.StartCoroutine(CountDown());
		IEnumerator CountDown()
		{
			// A do-while loop always waits at least one second before the first decrement. The
			// loop ends exactly at 0 because every caller passes zero or a positive whole number.
			do
			{
				yield return new WaitForSeconds(1f);
				time--;
				index++;
				// The remaining time is saved only every fifth tick, so after a restart up to
				// about four seconds of progress may be counted again.
				if (index >= 5)
				{
					PlayerPrefs.SetInt("dailyTimeCd", time);
					index = 0;
				}
				timeText.text = TimeManager.Instance.FormatTime(time, 3);
			}
			while (time > 0);
			// Zero is written at the end so that ReDailyTimeCd on the next start shows no timer.
			PlayerPrefs.SetInt("dailyTimeCd", 0);
			timeBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same offline catch-up as ReDailyTimeCd, applied to the pack cooldown key.
	/// </summary>
	private void ReFreeBuyTimeCd()
	{
		int time = PlayerPrefs.GetInt("freeBuyTimeCd", 0);
		int offlineSeconds = TimeManager.Instance.GetOfflineSeconds();
		time -= offlineSeconds;
		if (time <= 0)
		{
			time = 0;
		}
		this.FreeBuyTimeCd(time);
	}

	/// <summary>
	/// Mirrors DailyTimeCd for the pack's timer button, saving to its own key every fifth second.
	/// </summary>
	private void FreeBuyTimeCd(int time)
	{
		Button timeBtn = this.shopPop.Find("content").Find("卡包").Find("高级卡包").Find("timeBtn").GetComponent<Button>();
		Text timeText = timeBtn.transform.Find("price").GetComponent<Text>();
		if (time == 0)
		{
			timeBtn.gameObject.SetActive(false);
			return;
		}
		timeBtn.gameObject.SetActive(true);
		timeText.text = TimeManager.Instance.FormatTime(time, 3);
		int index = 0;
		base.StartCoroutine(CountDown());
		IEnumerator CountDown()
		{
			do
			{
				yield return new WaitForSeconds(1f);
				time--;
				index++;
				if (index >= 5)
				{
					PlayerPrefs.SetInt("freeBuyTimeCd", time);
					index = 0;
				}
				timeText.text = TimeManager.Instance.FormatTime(time, 3);
			}
			while (time > 0);
			PlayerPrefs.SetInt("freeBuyTimeCd", 0);
			timeBtn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Plays the free-pack reveal: card1 for 0.6 s, card2 for 0.4 s, then one face-down cell that
	/// the player taps to flip. Claiming the flipped card passes "name_stars" to GetFish.
	/// </summary>
	private void OnFreeBuy()
	{
		Transform pop = this.shopPop.Find("content").Find("adPop");
		Transform content = pop.Find("content");
		GameObject card1 = pop.Find("card1").gameObject;
		GameObject card2 = pop.Find("card2").gameObject;
		Transform cell1 = content.Find("cell").GetChild(0);
		Color psColor1 = new Color(1f, 1f, 1f, 1f);
		Color psColor2 = new Color(0f, 0.12941177f, 1f, 1f);
		Color psColor3 = new Color(0.7176471f, 0f, 1f, 1f);
		Color psColor4 = new Color(1f, 0.09411765f, 0f, 1f);
		// Indexed by the fish's rate from FishBookManager, so rates must lie between 0 and 3. The
		// same index selects the background sprite from fishRateSprite.
		Color[] psColor = new Color[]
		{
			psColor1,
			psColor2,
			psColor3,
			psColor4
		};
		Text title = content.Find("Text").GetComponent<Text>();
		Button claimBtn = content.Find("claimBtn").GetComponent<Button>();
		Sprite[] rateSprite = FishBookManager.Instance.fishRateSprite;
		title.gameObject.SetActive(false);
		claimBtn.gameObject.SetActive(false);
		cell1.gameObject.SetActive(false);
		pop.gameObject.SetActive(true);
		card1.SetActive(true);
		base.StartCoroutine(this.Delay(0.6f, delegate
		{
			card1.SetActive(false);
			card2.SetActive(true);
			base.StartCoroutine(this.Delay(0.4f, delegate
			{
				card2.SetActive(false);
				// The first free pack ever opened gives a fixed fish with 2 stars (state 1). All
				// later packs draw through GetGaojiName.
				if (PlayerPrefs.GetInt("firstFreeBuy", 0) == 0)
				{
					GetFishCell(cell1, 1);
					PlayerPrefs.SetInt("firstFreeBuy", 1);
					return;
				}
				GetFishCell(cell1, 0);
			}));
		}));
		// Resets the cell to its face-down look and flies it in from the local origin. It picks
		// the fish and star count now, before the flip, so the result is fixed when the cell
		// appears.
		void GetFishCell(Transform cell, int state)
		{
			cell.gameObject.SetActive(true);
			cell.DOScale(0f, 0.5f).From<Tweener>().SetEase(Ease.OutBack);
			cell.DOLocalMove(Vector3.zero, 0.5f, false).From<Tweener>();
			Transform star = cell.Find("star");
			Transform select = cell.Find("select");
			Transform image = cell.Find("Image");
			Image fishImage = cell.Find("target").GetComponent<Image>();
			Text fishNameText = cell.Find("nameBg").Find("Text").GetComponent<Text>();
			Image fishBg = cell.Find("bg").GetComponent<Image>();
			star.gameObject.SetActive(false);
			select.gameObject.SetActive(false);
			image.gameObject.SetActive(true);
			ParticleSystem.MainModule main = cell.Find("ps").GetComponent<ParticleSystem>().main;
			int starCount;
			// Random.Range with integers excludes the upper bound, so 0 to 19 out of 0 to 99 gives
			// a 20% chance of 2 stars.
			if (UnityEngine.Random.Range(0, 100) < 20)
			{
				starCount = 2;
			}
			else
			{
				starCount = 1;
			}
			string fishName;
			if (state == 0)
			{
				fishName = FishBookManager.Instance.GetGaojiName();
			}
			else if (state == 1)
			{
				fishName = "鱼刺客";
				starCount = 2;
			}
			else
			{
				fishName = FishBookManager.Instance.GetGaojiName();
			}
			Sprite fishSprite = FishBookManager.Instance.fishSpriteDic[fishName];
			int fishRate = FishBookManager.Instance.fishRate[FishBookManager.Instance.fishIndexDic[fishName]];
			main.startColor = psColor[fishRate];
			Button btn = cell.Find("btn").GetComponent<Button>();
			btn.interactable = true;
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(delegate()
			{
				HapticManager.Instance.ButtonHaptic();
				title.gameObject.SetActive(true);
				title.color = Color.white;
				title.DOFade(0f, 0.5f).From<Tweener>();
				// The flip turns the card to -90° edge-on, swaps the back image for the star view
				// while it is invisible, jumps to +90° and turns back to 0°, so the new face seems
				// to rotate into view.
				cell.DOLocalRotate(new Vector3(0f, -90f, 0f), 0.35f, RotateMode.Fast).OnComplete(delegate
				{
					star.gameObject.SetActive(true);
					image.gameObject.SetActive(false);
					// A single-card pack is revealed once; the button stays disabled afterwards.
					btn.interactable = false;
					cell.localEulerAngles = new Vector3(0f, 90f, 0f);
					cell.DOLocalRotate(Vector3.zero, 0.35f, RotateMode.Fast).SetEase(Ease.Linear);
					ShopManager.SetStar(star, starCount);
					fishImage.sprite = fishSprite;
					fishNameText.text = fishName;
					fishBg.sprite = rateSprite[fishRate];
					claimBtn.gameObject.SetActive(true);
					claimBtn.onClick.RemoveAllListeners();
					claimBtn.onClick.AddListener(delegate()
					{
						HapticManager.Instance.ButtonHaptic();
						pop.gameObject.SetActive(false);
						// GetFish runs before the unlock flag is written, so it still sees the
						// fish as locked and queues the unlock popup.
						this.GetFish(fishName + "_" + starCount);
						if (fishName == "鱼骑士")
						{
							PlayerPrefs.SetInt(fishName + "_unlock", 1);
							FishBookManager.Instance.UpdateWavePs();
						}
					});
				}).SetEase(Ease.Linear);
			});
		}
	}

	/// <summary>
	/// Shows the first count children and hides the rest. A count of 0 hides all of them, and a
	/// count larger than childCount shows all of them.
	/// </summary>
	internal static void SetStar(Transform parent, int count)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			parent.GetChild(i).gameObject.SetActive(i < count);
		}
	}

	/// <summary>
	/// Plays a three-card reveal after the same card1/card2 timing. The player may flip all three
	/// cards but claims only the one last selected.
	/// </summary>
	private void OnDiamondBuy()
	{
		Transform pop = this.shopPop.Find("content").Find("diamondPop");
		Transform content = pop.Find("content");
		GameObject card1 = pop.Find("card1").gameObject;
		GameObject card2 = pop.Find("card2").gameObject;
		Transform cell1 = content.Find("cell").GetChild(0);
		Transform cell2 = content.Find("cell").GetChild(1);
		Transform cell3 = content.Find("cell").GetChild(2);
		Color psColor1 = new Color(1f, 1f, 1f, 1f);
		Color psColor2 = new Color(0f, 0.12941177f, 1f, 1f);
		Color psColor3 = new Color(0.7176471f, 0f, 1f, 1f);
		Color psColor4 = new Color(1f, 0.09411765f, 0f, 1f);
		Color[] psColor = new Color[]
		{
			psColor1,
			psColor2,
			psColor3,
			psColor4
		};
		// openCount, curSelect and claimBtn are shared by the three cells' closures; that sharing
		// is what keeps a single selection and a single claim target.
		int openCount = 0;
		Text title = content.Find("Text").GetComponent<Text>();
		Button claimBtn = content.Find("claimBtn").GetComponent<Button>();
		Sprite[] rateSprite = FishBookManager.Instance.fishRateSprite;
		GameObject curSelect = null;
		title.gameObject.SetActive(false);
		claimBtn.gameObject.SetActive(false);
		cell1.gameObject.SetActive(false);
		cell2.gameObject.SetActive(false);
		cell3.gameObject.SetActive(false);
		pop.gameObject.SetActive(true);
		card1.SetActive(true);
		base.StartCoroutine(this.Delay(0.6f, delegate
		{
			card1.SetActive(false);
			card2.SetActive(true);
			base.StartCoroutine(this.Delay(0.4f, delegate
			{
				card2.SetActive(false);
				// Only cell1 can be special. On the first diamond draw ever it is the fixed guide
				// fish (state 1). When the stored pity count has reached 0 it becomes a guaranteed
				// rate-3 fish (state 2). Cells 2 and 3 always use state 0.
				if (PlayerPrefs.GetInt("shopDiamondGuide", 0) == 0)
				{
					GetFishCell(cell1, 1);
					PlayerPrefs.SetInt("shopDiamondGuide", 1);
				}
				else if (PlayerPrefs.GetInt("remainBaodiCount", 10) <= 0)
				{
					GetFishCell(cell1, 2);
				}
				else
				{
					GetFishCell(cell1, 0);
				}
				GetFishCell(cell2, 0);
				GetFishCell(cell3, 0);
			}));
		}));
		void GetFishCell(Transform cell, int state)
		{
			cell.gameObject.SetActive(true);
			cell.DOScale(0f, 0.5f).From<Tweener>().SetEase(Ease.OutBack);
			cell.DOLocalMove(Vector3.zero, 0.5f, false).From<Tweener>();
			Transform star = cell.Find("star");
			Transform select = cell.Find("select");
			Transform image = cell.Find("Image");
			Image fishImage = cell.Find("target").GetComponent<Image>();
			Text fishNameText = cell.Find("nameBg").Find("Text").GetComponent<Text>();
			Image fishBg = cell.Find("bg").GetComponent<Image>();
			star.gameObject.SetActive(false);
			select.gameObject.SetActive(false);
			image.gameObject.SetActive(true);
			ParticleSystem.MainModule main = cell.Find("ps").GetComponent<ParticleSystem>().main;
			string fishName;
			if (state == 0)
			{
				fishName = FishBookManager.Instance.GetShishiName();
			}
			else if (state == 1)
			{
				fishName = "鱼骑士";
			}
			else if (state == 2)
			{
				// The pity count is reset to 10 only when the guaranteed fish is actually
				// produced.
				fishName = FishBookManager.Instance.GetRateFishName(3);
				PlayerPrefs.SetInt("remainBaodiCount", 10);
			}
			else
			{
				fishName = FishBookManager.Instance.GetShishiName();
			}
			Sprite fishSprite = FishBookManager.Instance.fishSpriteDic[fishName];
			int fishRate = FishBookManager.Instance.fishRate[FishBookManager.Instance.fishIndexDic[fishName]];
			main.startColor = psColor[fishRate];
			int starCount;
			// 15 of 100 possible integers gives 2 stars, a lower chance than the free pack's 20%.
			if (UnityEngine.Random.Range(0, 100) < 15)
			{
				starCount = 2;
			}
			else
			{
				starCount = 1;
			}
			Button btn = cell.Find("btn").GetComponent<Button>();
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(delegate()
			{
				HapticManager.Instance.ButtonHaptic();
				// openCount rises only on a cell's first click: the button takes no click while it
				// turns, and its listener is replaced halfway. The title appears once all three
				// cells are revealed.
				btn.interactable = false;
				openCount++;
				if (openCount >= 3)
				{
					title.gameObject.SetActive(true);
					title.color = Color.white;
					title.DOFade(0f, 0.5f).From<Tweener>();
				}
				cell.DOLocalRotate(new Vector3(0f, -90f, 0f), 0.35f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(delegate
				{
					star.gameObject.SetActive(true);
					image.gameObject.SetActive(false);
					// Input is blocked during the second half of the flip and enabled again on
					// completion. The listener swapped in below then turns later clicks into
					// selections.
					btn.interactable = false;
					cell.localEulerAngles = new Vector3(0f, 90f, 0f);
					cell.DOLocalRotate(Vector3.zero, 0.35f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(delegate
					{
						btn.interactable = true;
					});
					ShopManager.SetStar(star, starCount);
					fishImage.sprite = fishSprite;
					fishNameText.text = fishName;
					fishBg.sprite = rateSprite[fishRate];
					btn.onClick.RemoveAllListeners();
					btn.onClick.AddListener(delegate()
					{
						HapticManager.Instance.ButtonHaptic();
						// Only one cell's highlight is visible at a time. The claim button is
						// rebound to the most recently selected cell's fish.
						if (curSelect != null)
						{
							curSelect.SetActive(false);
						}
						select.gameObject.SetActive(true);
						curSelect = select.gameObject;
						claimBtn.gameObject.SetActive(true);
						claimBtn.onClick.RemoveAllListeners();
						claimBtn.onClick.AddListener(delegate()
						{
							HapticManager.Instance.ButtonHaptic();
							pop.gameObject.SetActive(false);
							GetFish(fishName + "_" + starCount);
							if (fishName == "鱼骑士" || fishName == "寒冰鱼")
							{
								PlayerPrefs.SetInt(fishName + "_unlock", 1);
								FishBookManager.Instance.UpdateWavePs();
							}
						});
					});
				});
			});
		}
	}

	/// <summary>
	/// fishInfo must be "name_stars" with no other underscore and an integer after it, because the
	/// name is split on '_' and the stars are parsed with int.Parse, which throws on non-numeric
	/// text. The grant goes to FormatManager first, then the popup shows the fish.
	/// </summary>
	public void GetFish(string fishInfo)
	{
		FormatManager.Instance.OnGiftClaim(fishInfo);
		this.getFishPop.gameObject.SetActive(true);
		Transform content = this.getFishPop.Find("content");
		content.DOScale(0f, 0.5f).From<Tweener>().SetEase(Ease.OutBack);
		Text nameText = content.Find("title").Find("Text").GetComponent<Text>();
		Image img = content.Find("barrackCell").Find("mask").Find("target").GetComponent<Image>();
		Transform star = content.Find("barrackCell").Find("star");
		Text fromText = content.Find("from").GetComponent<Text>();
		Button claimBtn = content.Find("claimBtn").GetComponent<Button>();
		string[] infoParts = fishInfo.Split(new char[] { '_' });
		string fishName = infoParts[0];
		int starCount = int.Parse(infoParts[1]);
		Action action = null;
		// The unlock popup is queued only if this fish was still locked at this moment. It opens
		// after the player closes the result popup, so the two popups appear one after the other.
		if (PlayerPrefs.GetInt(fishName + "_unlock", 0) == 0)
		{
			action += delegate()
			{
				this.UnlockFish(fishName);
			};
		}
		FishBookManager.Instance.SetCellColor(content.Find("barrackCell"), fishName);
		nameText.text = fishName;
		img.sprite = FishBookManager.Instance.fishSpriteDic[fishName];
		for (int i = 0; i < star.childCount; i++)
		{
			star.GetChild(i).gameObject.SetActive(i < starCount);
		}
		fromText.text = FishBookManager.Instance.fishContent[fishName];
		claimBtn.onClick.RemoveAllListeners();
		claimBtn.onClick.AddListener(delegate()
		{
			this.getFishPop.gameObject.SetActive(false);
			if (action == null)
			{
				return;
			}
			action();
		});
	}

	/// <summary>
	/// Shows the unlock popup with its source text and starts a spinning effect that keeps going
	/// until the claim button stops it.
	/// </summary>
	public void UnlockFish(string name)
	{
		this.unlockFishPop.gameObject.SetActive(true);
		Transform content = this.unlockFishPop.Find("content");
		content.DOScale(0f, 0.5f).From<Tweener>().SetEase(Ease.OutBack);
		Image img = content.Find("barrackCell").Find("mask").Find("target").GetComponent<Image>();
		Transform rotate = content.Find("rotate");
		Text nameText = content.Find("name").GetComponent<Text>();
		Button claimBtn = content.Find("claimBtn").GetComponent<Button>();
		content.Find("from").GetComponent<Text>().text = this.CheckFishFrom(name);
		FishBookManager.Instance.SetCellColor(content.Find("barrackCell"), name);
		nameText.text = name;
		img.sprite = FishBookManager.Instance.fishSpriteDic[name];
		rotate.localEulerAngles = Vector3.zero;
		// With infinite Incremental loops, each 0.75-second pass adds another 45°, so the ray
		// image spins without stopping.
		rotate.DOLocalRotate(rotate.localEulerAngles + new Vector3(0f, 0f, 45f), 0.75f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		claimBtn.onClick.RemoveAllListeners();
		claimBtn.onClick.AddListener(delegate()
		{
			this.unlockFishPop.gameObject.SetActive(false);
			// The tween is killed and the angle is reset on close, so the next UnlockFish call
			// starts from zero without a second tween stacked on it.
			rotate.DOKill(false);
			rotate.localEulerAngles = Vector3.zero;
		});
		TrainManager.Instance.UpdateTrainPop();
		if (name == "咸鱼弓兵")
		{
			TrainManager.Instance.ShowTrainGuide();
		}
	}

	/// <summary>
	/// Names in this list get the first source text and every other name gets the second. The list
	/// is rebuilt on every call.
	/// </summary>
	private string CheckFishFrom(string name)
	{
		List<string> list = new List<string>();
		list.Add("死灵法师");
		list.Add("鱼骑士");
		list.Add("鱼奶妈");
		list.Add("寒冰鱼");
		list.Add("剑圣鱼");
		list.Add("烈焰鱼");
		if (list.Contains(name))
		{
			return "(可以通过兵种商店获得)";
		}
		return "(可以通过鱼骨购买获得)";
	}
	

	/// <summary>
	/// Waits in scaled time and then runs the action. It runs on this component, so the action
	/// never fires if the component's GameObject is deactivated or destroyed first.
	/// </summary>
	private IEnumerator Delay(float time, Action action)
	{
		yield return new WaitForSeconds(time);
		action();
		yield break;
	}
}
