/*
 * Runs the three production buildings (index 0, 1, 2), the jiagong building's food pile and the
 * unlock and upgrade popups around them. Init copies level tables from GameData, finds scene
 * transforms by name, and restores saved stock. It then starts one BuildWork coroutine per
 * unlocked building. Each building keeps input in translateCur and output in translateNext.
 * BuildWork moves input to output through ChangeTranslate, and outside callers add input with
 * ChangeTranslate(isAdd: true) or take output with OnBanyunPackage. Levels live in PlayerPrefs,
 * counts are saved to ES3 after each change, and ChangePackage and UpdateTranslate redraw the
 * stock. Every popup here raises MainManager.Instance.popCount when it opens and lowers it 0.1 s
 * after a close button hides it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene singleton set in Awake. Init must run before any other public member, because the tables,
/// transforms, translateCur and translateNext are only filled there.
/// </summary>
public class BuildManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so if several instances exist the one that woke last is returned by
	/// Instance.
	/// </summary>
	private static BuildManager instance;

	private Transform building;

	[HideInInspector]
	public Transform build_house;

	[HideInInspector]
	public Transform build_jiagong;

	[HideInInspector]
	public Transform build_cishen;

	[HideInInspector]
	public Transform build_shaoyu;

	[HideInInspector]
	public Transform build_zhuyu;

	[HideInInspector]
	public Transform build_matou;

	[HideInInspector]
	public Transform build_ruqinShop;

	[HideInInspector]
	public Transform build_ruqinBook;

	[HideInInspector]
	public Transform build_ruqinUnlock;

	/// <summary>
	/// Prefab instantiated at build_ruqinUnlock's "pos" child when ruqin is unlocked; each clone is
	/// destroyed after 3 s.
	/// </summary>
	public GameObject unlockPs;

	/// <summary>
	/// Prefab cloned for the five flyers in ChangeFishFood; each clone destroys itself when its
	/// rotate tween completes.
	/// </summary>
	public GameObject fishFoodGo;

	/// <summary>
	/// Active only during the middle part of OpenJiagongIe, from its start until the 3 s mark.
	/// </summary>
	private GameObject xiruPs;

	private Transform flockLeader;

	private Transform jiagongRotate;

	/// <summary>
	/// Captured once in Init. Both the slow idle swing and the fast busy swing oscillate between
	/// this angle and this angle with -45 degrees added on z.
	/// </summary>
	private Vector3 jiagongRotateInitAngle;

	private int fishFoodCount;

	/// <summary>
	/// Vertical spacing between rows of flyers stacked at jiagong_left and jiagong_right.
	/// </summary>
	private float fishFoodDistance;

	[HideInInspector]
	public Transform jiagong_left;

	private Transform jiagong_right;

	private Transform foodInitPos;

	/// <summary>
	/// Guards OpenJiagong so only one OpenJiagongIe runs at a time.
	/// </summary>
	private bool inJiagong;

	/// <summary>
	/// Created empty in Init; SetFoodToParent reparents whatever it holds.
	/// </summary>
	private List<Transform> foodList;

	private Transform buildUnlockPop;

	private Transform buildUpgradePop;

	private Transform personUpgradePop;

	public Sprite[] liaoliSprites;

	/// <summary>
	/// Per-level tables copied from GameData in Init. Entry level - 1 belongs to the current level,
	/// and a table's length is the highest level, at which the popups show MAX.
	/// </summary>
	private double[] cishenXiaolv;

	private double[] cishenMax;

	private double[] cishenUpgradePrice;

	private double[] kaoyuXiaolv;

	private double[] kaoyuMax;

	private double[] kaoyuUpgradePrice;

	private double[] zhuyuXiaolv;

	private double[] zhuyuMax;

	private double[] zhuyuUpgradePrice;

	private double[] banzhuanCount;

	private double[] banzhuanUpgradePrice;

	private double[] jiagongMax;

	private double[] chuanfuCount;

	private double[] chuanfuUpgradePrice;

	/// <summary>
	/// Cycle length in seconds, shared by all buildings. BuildWork sets it to 2.5 while the "ice"
	/// buff is active and 5 otherwise. UpdateTranslate and GetTotalReward divide by it, so their
	/// per-minute figures follow the most recent cycle start of any building.
	/// </summary>
	private float translateTime = 5f;

	/// <summary>
	/// Input stock per building, in the same 0/1/2 order as the cishen, kaoyu and zhuyu tables.
	/// Loaded from ES3 in InitBuildTranslate and saved after every change.
	/// </summary>
	private double[] translateCur;

	/// <summary>
	/// Output stock per building. ChangeTranslate keeps it at or below the current level's max, and
	/// OnBanyunPackage drains it.
	/// </summary>
	private double[] translateNext;

	public static BuildManager Instance => instance;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The order of steps matters. The tables must be copied before InitBuildTranslate, because
	/// UpdateTranslate and ChangePackage index them by level. jiagong_left must be found before
	/// InitBuildTranslate, because ChangePackage reads its angles. InitBuildTranslate must fill
	/// translateCur before InitBuild starts the BuildWork loops that read it.
	/// </summary>
	public void Init()
	{
		cishenXiaolv = GameData.Instance.cishenXiaolv;
		cishenMax = GameData.Instance.cishenMax;
		cishenUpgradePrice = GameData.Instance.cishenUpgradePrice;
		kaoyuXiaolv = GameData.Instance.kaoyuXiaolv;
		kaoyuMax = GameData.Instance.kaoyuMax;
		kaoyuUpgradePrice = GameData.Instance.kaoyuUpgradePrice;
		zhuyuXiaolv = GameData.Instance.zhuyuXiaolv;
		zhuyuMax = GameData.Instance.zhuyuMax;
		zhuyuUpgradePrice = GameData.Instance.zhuyuUpgradePrice;
		banzhuanCount = GameData.Instance.banzhuanCount;
		banzhuanUpgradePrice = GameData.Instance.banzhuanUpgradePrice;
		jiagongMax = GameData.Instance.jiagongMax;
		chuanfuCount = GameData.Instance.chuanfuCount;
		chuanfuUpgradePrice = GameData.Instance.chuanfuUpgradePrice;
		// GameObject.Find only returns active objects, so "Canvas" and "Building" must be active
		// at Init. Transform.Find also reaches inactive children, so the hidden popups are still
		// found.
		buildUnlockPop = GameObject.Find("Canvas").transform.Find("Pop").Find("buildUnlock");
		buildUpgradePop = GameObject.Find("Canvas").transform.Find("Pop").Find("buildUpgrade");
		personUpgradePop = GameObject.Find("Canvas").transform.Find("Pop").Find("personUpgrade");
		foodList = new List<Transform>();
		building = GameObject.Find("Building").transform;
		build_house = building.Find("管理");
		build_jiagong = building.Find("初始加工");
		build_cishen = building.Find("刺身");
		build_shaoyu = building.Find("烤鱼");
		build_zhuyu = building.Find("水煮鱼");
		build_matou = building.Find("码头");
		build_ruqinShop = building.Find("入侵商店");
		build_ruqinBook = building.Find("入侵图鉴");
		build_ruqinUnlock = building.Find("解锁入侵");
		xiruPs = build_jiagong.Find("xiruPs").gameObject;
		jiagongRotate = build_jiagong.Find("rotate").transform;
		// The angle is read before JiagongRotateAnima starts tweening, so it holds the resting
		// pose.
		jiagongRotateInitAngle = jiagongRotate.localEulerAngles;
		JiagongRotateAnima();
		fishFoodCount = 0;
		fishFoodDistance = 0.5f;
		inJiagong = false;
		jiagong_left = build_jiagong.Find("FoodPos").Find("left");
		jiagong_right = build_jiagong.Find("FoodPos").Find("right");
		foodInitPos = build_jiagong.Find("FoodInitPos");
		flockLeader = MainManager.Instance.flockLeader;
		InitBuildTranslate();
		InitBuild();
		InitFishFood();
	}

	/// <summary>
	/// Calls made while a run is in progress are ignored; the flag clears 5 s after the run starts
	/// (1 + 2 + 2 s of waits).
	/// </summary>
	public void OpenJiagong()
	{
		if (!inJiagong)
		{
			StartCoroutine("OpenJiagongIe");
		}
	}

	private IEnumerator OpenJiagongIe()
	{
		inJiagong = true;
		xiruPs.SetActive(true);
		AudioManager.Instance.PlayAudio("魔法");
		// The value read before JiagongFish and the value read one second later become the from
		// and to counts passed to ChangeFishFood.
		double curFishFood = ES3.Load("foodCount", 0.0);
		FishManager.Instance.JiagongFish();
		// DOKill stops the endless idle loop first; otherwise both tweens would fight over the
		// same rotation. The arm then returns to rest and switches to a 0.1 s yoyo.
		jiagongRotate.DOKill();
		jiagongRotate.DOLocalRotate(jiagongRotateInitAngle, 0.5f).OnComplete(delegate
		{
			jiagongRotate.DOLocalRotate(jiagongRotateInitAngle + new Vector3(0f, 0f, -45f), 0.1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		});
		yield return new WaitForSeconds(1f);
		double nextFishFood = ES3.Load("foodCount", 0.0);
		StartCoroutine(ChangeFishFood(curFishFood, nextFishFood));
		yield return new WaitForSeconds(2f);
		xiruPs.SetActive(false);
		// Stops the fast loop and eases back to rest before restarting the 2 s idle swing, so the
		// swing always starts from the initial angle.
		jiagongRotate.DOKill();
		jiagongRotate.DOLocalRotate(jiagongRotateInitAngle, 0.5f).OnComplete(delegate
		{
			JiagongRotateAnima();
		});
		yield return new WaitForSeconds(2f);
		inJiagong = false;
	}

	/// <summary>
	/// Passing the same count twice makes ChangeFishFood take its show/hide branch: the pile is
	/// redrawn without any jump animation. This is also used after a banzhuan upgrade, to re-bucket
	/// the pile against the new capacity.
	/// </summary>
	private void InitFishFood()
	{
		double count = ES3.Load("foodCount", 0.0);
		StartCoroutine(ChangeFishFood(count, count));
	}

	public void OnBanYunFishFood(double curCount, double nextCount)
	{
		StartCoroutine(ChangeFishFood(curCount, nextCount));
	}

	/// <summary>
	/// Maps a food count onto up to 14 child slots of "FishFood", with capacity
	/// jiagongMax[banzhuanLevel - 1]. Example with capacity 100: cur 30 gives floor(4.2) = 4 and
	/// next 60 gives floor(8.4) = 8, so children 4 to 7 jump in. It also saves nextCount to ES3,
	/// unclamped.
	/// </summary>
	private IEnumerator ChangeFishFood(double curCount, double nextCount)
	{
		// The work starts one frame after the call, so the ES3 save of "foodCount" also happens on
		// the next frame.
		yield return null;
		Transform fishFood = build_jiagong.Find("FishFood");
		Transform foodInitPos = build_jiagong.Find("FoodInitPos");
		// The capacity level comes from "banzhuanLevel", the same key the matou popup upgrades.
		// Its default of 1 selects the first table entry.
		int jiagongLevel = PlayerPrefs.GetInt("banzhuanLevel", 1);
		double jiagongMax = this.jiagongMax[jiagongLevel - 1];
		int curFoodCount = Mathf.FloorToInt((float)(curCount / jiagongMax * 14.0));
		int nextFoodCount = Mathf.FloorToInt((float)(nextCount / jiagongMax * 14.0));
		ES3.Save("foodCount", nextCount);
		// Clamped after saving, so the stored count may exceed capacity while the pile stops at
		// 14. FishFood needs at least as many children as the largest index used.
		if (nextFoodCount > 14)
		{
			nextFoodCount = 14;
		}
		// A shrink or no change only toggles visibility: children below nextFoodCount stay on and
		// the rest are hidden.
		if (nextFoodCount <= curFoodCount)
		{
			for (int i = 0; i < fishFood.childCount; i++)
			{
				fishFood.GetChild(i).gameObject.SetActive((i < nextFoodCount));
			}
			yield break;
		}
		for (int j = curFoodCount; j < nextFoodCount; j++)
		{
			Transform fish = fishFood.GetChild(j);
			// Each child's placed position is captured first, because the child is then moved to
			// FoodInitPos and jumps back to that captured spot.
			Vector3 pos = fish.position;
			fish.gameObject.SetActive(value: true);
			fish.localScale = Vector3.zero;
			fish.position = foodInitPos.position;
			fish.eulerAngles = new Vector3((float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360));
			fish.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear);
			fish.DOJump(pos, 10f, 1, 1.5f).SetEase(Ease.Linear);
			fish.DORotate(jiagong_left.eulerAngles, 1.4f).SetEase(Ease.Linear);
		}
		// Execution only continues past this point when the pile grew and reached 14. A rise that
		// stays below 14 stops here, so this point is only reached with next at 14 and above cur,
		// and the first test below sets five flyers.
		if (nextFoodCount < 14 && nextFoodCount != curFoodCount)
		{
			yield break;
		}
		int flyerCount = 2;
		if (nextFoodCount >= 14 && nextFoodCount > curFoodCount)
		{
			flyerCount = 5;
		}
		else if (nextFoodCount > 2 && nextFoodCount == curFoodCount)
		{
			flyerCount = 2;
		}
		// Flyers leave 0.2 s apart and alternate sides. k % 2 picks left or right, and k / 2 picks
		// the row raised by fishFoodDistance. For k = 0 to 4 this gives left row 0, right row 0,
		// left row 1 (0.5 up), right row 1, and left row 2 (1.0 up).
		for (int k = 0; k < flyerCount; k++)
		{
			yield return new WaitForSeconds(0.2f);
			int index = k / 2;
			Vector3 endPos = Vector3.zero;
			endPos = ((k % 2 != 0) ? (jiagong_right.position + (float)index * fishFoodDistance * Vector3.up) : (jiagong_left.position + (float)index * fishFoodDistance * Vector3.up));
			Transform food = UnityEngine.Object.Instantiate(fishFoodGo).transform;
			food.localScale = Vector3.zero;
			food.position = foodInitPos.position;
			food.eulerAngles = new Vector3((float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360));
			food.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear);
			food.DOJump(endPos, 10f, 1, 1.5f).SetEase(Ease.Linear);
			food.DORotate(jiagong_left.eulerAngles, 1.4f).SetEase(Ease.Linear).OnComplete(delegate
			{
				UnityEngine.Object.Destroy(food.gameObject);
			});
		}
	}

	/// <summary>
	/// The idle swing uses 2 s per half-cycle and loops forever. Anyone tweening jiagongRotate must
	/// DOKill it first.
	/// </summary>
	private void JiagongRotateAnima()
	{
		jiagongRotate.DOLocalRotate(jiagongRotateInitAngle + new Vector3(0f, 0f, -45f), 2f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// A level of 0 (the default) means locked. Index 0 selects the cishen entry in every table
	/// used by the popups.
	/// </summary>
	public void OpenCishen()
	{
		int cishenLevel = PlayerPrefs.GetInt("cishenLevel", 0);
		if (cishenLevel <= 0)
		{
			OpenUnlockPop(0);
		}
		else
		{
			OpenUpgradePop(0);
		}
	}

	/// <summary>
	/// Same flow as OpenCishen, for index 1 and "kaoyuLevel".
	/// </summary>
	public void OpenKaoyu()
	{
		int kaoyuLevel = PlayerPrefs.GetInt("kaoyuLevel", 0);
		if (kaoyuLevel <= 0)
		{
			OpenUnlockPop(1);
		}
		else
		{
			OpenUpgradePop(1);
		}
	}

	/// <summary>
	/// Same flow as OpenCishen, for index 2 and "zhuyuLevel".
	/// </summary>
	public void OpenZhuyu()
	{
		int zhuyuLevel = PlayerPrefs.GetInt("zhuyuLevel", 0);
		if (zhuyuLevel <= 0)
		{
			OpenUnlockPop(2);
		}
		else
		{
			OpenUpgradePop(2);
		}
	}

	/// <summary>
	/// The popup objects are reused, so each open removes the old listeners before adding new ones
	/// that capture this index. Prices are fixed per building here, not taken from GameData.
	/// </summary>
	private void OpenUnlockPop(int index)
	{
		int[] unlockPrice = new int[3] { 50, 1800, 11440 };
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		string[] translateCurType = new string[3] { "cishenCurCount", "kaoyuCurCount", "zhuyuCurCount" };
		Transform[] build = new Transform[3] { build_cishen, build_shaoyu, build_zhuyu };
		string[] name = new string[3] { "大锤刺身", "炭烤烧鱼", "水壶煮鱼" };
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		MainManager.Instance.popCount++;
		buildUnlockPop.gameObject.SetActive(value: true);
		Transform content = buildUnlockPop.Find("content");
		// From() animates the scale from 0 up to its current value, producing a pop-in.
		content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
		Image image = content.Find("content").GetComponent<Image>();
		Button btn_unlock = content.Find("unlockBtn").GetComponent<Button>();
		Text text_price = content.Find("unlockBtn").Find("price").GetComponent<Text>();
		Button btn_back = content.Find("backBtn").GetComponent<Button>();
		text_price.text = Conversion.StringUnit(unlockPrice[index]);
		image.sprite = liaoliSprites[index];
		// Listeners are removed before being added; without this, clicks would also run the
		// closures from earlier openings, possibly for another index.
		btn_unlock.onClick.RemoveAllListeners();
		btn_unlock.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			// When UseMoney refuses, only a tip is shown; the popup stays open and popCount stays
			// raised.
			if (MoneyManager.Instance.UseMoney(unlockPrice[index]))
			{
				// The level is written before UpdateTranslate and BuildWork run, because both
				// return or fail for level 0.
				PlayerPrefs.SetInt(type[index], 1);
				buildUnlockPop.gameObject.SetActive(value: false);
				build[index].Find("Go").gameObject.SetActive(value: true);
				build[index].Find("Go").DOScale(0f, 0.5f).From()
					.SetEase(Ease.InOutBack);
				build[index].Find("Not_Unlock").gameObject.SetActive(value: false);
				// A new building starts with five cycles' worth of input. For example, a level-1
				// rate of 2 seeds 10.
				translateCur[index] = xiaolvList[index][0] * 5.0;
				ES3.Save(translateCurType[index], translateCur[index]);
				UpdateTranslate(index);
				TopManager.Instance.UpdateReward();
				StartCoroutine(BuildWork(index));
				StartCoroutine(Delay(0.1f, delegate
				{
					MainManager.Instance.popCount--;
				}));
				WalkManManager.Instance.ResetPath();
				BoatManManager.Instance.ResetPath();
				TaskManager.Instance.UpdateTask();
				if (PlayerPrefs.GetInt("guideIndex", 0) == 6)
				{
					PlayerPrefs.SetInt("guideIndex", 7);
					GuideManager.Instance.HideGuide();
					TaskManager.Instance.ShowTask();
				}
				if (index == 1 || index == 2)
				{
					AppraterScript.ShowRaterPopup();
				}
				// cishenGuide steps: 1 is set here. It becomes 2 on the first cishen upgrade, 3
				// when the upgrade popup closes, 4 after a chuanfu upgrade in OpenMatou, and 5
				// when that popup closes.
				if (index == 0)
				{
					GuideManager.Instance.ShowCishenGuide1();
					PlayerPrefs.SetInt("cishenGuide", 1);
				}
				TTADManager.Instance.BuildingUpgrade(name[index], 1);
			}
			else
			{
				TipPop.GenerateTip("金币不足!", 0.5f);
			}
		});
		btn_back.onClick.RemoveAllListeners();
		btn_back.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			buildUnlockPop.gameObject.SetActive(value: false);
			StartCoroutine(Delay(0.1f, delegate
			{
				MainManager.Instance.popCount--;
			}));
		});
	}

	/// <summary>
	/// The tables are picked by index. UpdateInfo reads the level from PlayerPrefs on every call,
	/// so the same popup instance shows fresh values after each purchase.
	/// </summary>
	private void OpenUpgradePop(int index)
	{
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		string[] name = new string[3] { "大锤刺身", "炭烤烧鱼", "水壶煮鱼" };
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		List<double[]> maxList = new List<double[]> { cishenMax, kaoyuMax, zhuyuMax };
		List<double[]> priceList = new List<double[]> { cishenUpgradePrice, kaoyuUpgradePrice, zhuyuUpgradePrice };
		MainManager.Instance.popCount++;
		buildUpgradePop.gameObject.SetActive(value: true);
		Transform content = buildUpgradePop.Find("content");
		content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
		Text titleText = content.Find("title").Find("title").GetComponent<Text>();
		Image image = content.Find("bg1").Find("content").GetComponent<Image>();
		Text curXiaolvText = content.Find("bg1").Find("cur").GetComponent<Text>();
		Text nextXiaolvText = content.Find("bg1").Find("next").GetComponent<Text>();
		Text xiaolvLevelText = content.Find("bg1").Find("level").GetComponent<Text>();
		Text curMaxText = content.Find("bg2").Find("cur").GetComponent<Text>();
		Text nextMaxText = content.Find("bg2").Find("next").GetComponent<Text>();
		Text maxLevelText = content.Find("bg2").Find("level").GetComponent<Text>();
		Button btn_back = content.Find("backBtn").GetComponent<Button>();
		Button upgradeBtn = content.Find("upgradeBtn").GetComponent<Button>();
		Text priceText = content.Find("upgradeBtn").Find("price").GetComponent<Text>();
		if (PlayerPrefs.GetInt("cishenGuide", 0) == 1)
		{
			content.Find("finger").gameObject.SetActive(value: true);
		}
		UpdateInfo();
		upgradeBtn.onClick.RemoveAllListeners();
		upgradeBtn.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			// No default is given, so a missing key reads as 0. The popup is only opened for
			// levels above 0, so level - 1 is a valid index.
			int curLevel = PlayerPrefs.GetInt(type[index]);
			// The entry at level - 1 is the cost of going from the current level to the next.
			double price = priceList[index][curLevel - 1];
			if (MoneyManager.Instance.UseMoney(price))
			{
				PlayerPrefs.SetInt(type[index], curLevel + 1);
				UpdateInfo();
				// Passing the same value twice re-buckets the existing output against the new,
				// larger max. For example, output 50 shows 4 of 9 items at max 100 and 2 items at
				// max 200.
				ChangePackage(translateNext[index], translateNext[index], index);
				TopManager.Instance.UpdateReward();
				TaskManager.Instance.UpdateTask();
				TTADManager.Instance.BuildingUpgrade(name[index], curLevel + 1);
				// The value 2 is tested before 1, so a click that moves the guide from 1 to 2 does
				// not also run the step-2 block in the same click.
				if (index == 0)
				{
					if (PlayerPrefs.GetInt("cishenGuide", 0) == 2)
					{
						content.Find("finger").gameObject.SetActive(value: false);
						content.Find("finger2").gameObject.SetActive(value: true);
						GuideManager.Instance.HideCishenGuide();
						GuideManager.Instance.ShowChuanfuGuide1();
					}
					if (PlayerPrefs.GetInt("cishenGuide", 0) == 1)
					{
						PlayerPrefs.SetInt("cishenGuide", 2);
						GuideManager.Instance.ShowCishenGuide2();
					}
				}
			}
			else
			{
				TipPop.GenerateTip("金币不足!", 0.5f);
				BuffManager.Instance.OpenMoneyPop();
			}
		});
		btn_back.onClick.RemoveAllListeners();
		btn_back.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			buildUpgradePop.gameObject.SetActive(value: false);
			StartCoroutine(Delay(0.1f, delegate
			{
				MainManager.Instance.popCount--;
			}));
			if (PlayerPrefs.GetInt("cishenGuide", 0) == 2)
			{
				PlayerPrefs.SetInt("cishenGuide", 3);
				content.Find("finger2").gameObject.SetActive(value: false);
			}
		});
		// Shows the current and next values of both tables. The upgrade button is hidden once the
		// max table has no next entry. The price entry at level - 1 is still read at that level.
		void UpdateInfo()
		{
			int level = PlayerPrefs.GetInt(type[index]);
			titleText.text = name[index];
			image.sprite = liaoliSprites[index];
			curXiaolvText.text = Conversion.StringUnit(xiaolvList[index][level - 1]);
			if (level < xiaolvList[index].Length)
			{
				nextXiaolvText.text = Conversion.StringUnit(xiaolvList[index][level]);
			}
			else
			{
				nextXiaolvText.text = "MAX";
			}
			xiaolvLevelText.text = "lv." + level;
			curMaxText.text = Conversion.StringUnit(maxList[index][level - 1]);
			if (level < maxList[index].Length)
			{
				nextMaxText.text = Conversion.StringUnit(maxList[index][level]);
				upgradeBtn.gameObject.SetActive(value: true);
			}
			else
			{
				nextMaxText.text = "MAX";
				upgradeBtn.gameObject.SetActive(value: false);
			}
			maxLevelText.text = "lv." + level;
			double price = priceList[index][level - 1];
			priceText.text = Conversion.StringUnit(price);
		}
	}

	/// <summary>
	/// Two rows, banzhuan and chuanfu. Each refresh function re-registers its own upgrade listener,
	/// capturing that moment's level and price, so the next click pays the updated price.
	/// </summary>
	public void OpenMatou()
	{
		MainManager.Instance.popCount++;
		personUpgradePop.gameObject.SetActive(value: true);
		Transform content = personUpgradePop.Find("content");
		content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
		Button btn_back = content.Find("backBtn").GetComponent<Button>();
		Text banzhuanLevelText = content.Find("bg1").Find("level").GetComponent<Text>();
		Text banzhuanCurText = content.Find("bg1").Find("cur").GetComponent<Text>();
		Text banzhuanNextText = content.Find("bg1").Find("next").GetComponent<Text>();
		Text chuanfuLevelText = content.Find("bg2").Find("level").GetComponent<Text>();
		Text chuanfuCurText = content.Find("bg2").Find("cur").GetComponent<Text>();
		Text chuanfuNextText = content.Find("bg2").Find("next").GetComponent<Text>();
		Button banzhuanUpgradeBtn = content.Find("bg1").Find("upgradeBtn").GetComponent<Button>();
		Button chuanfuUpgradeBtn = content.Find("bg2").Find("upgradeBtn").GetComponent<Button>();
		Text banzhuanPriceText = banzhuanUpgradeBtn.transform.Find("price").GetComponent<Text>();
		Text chuanfuPriceText = chuanfuUpgradeBtn.transform.Find("price").GetComponent<Text>();
		btn_back.onClick.RemoveAllListeners();
		btn_back.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			personUpgradePop.gameObject.SetActive(value: false);
			StartCoroutine(Delay(0.1f, delegate
			{
				MainManager.Instance.popCount--;
			}));
			// Guide step 4 (set after a chuanfu upgrade) becomes 5 when this popup closes.
			if (PlayerPrefs.GetInt("cishenGuide", 0) == 4)
			{
				PlayerPrefs.SetInt("cishenGuide", 5);
				GuideManager.Instance.ShowChuanfuGuide2();
				GuideManager.Instance.HideChuanfuGuide();
				content.Find("finger2").gameObject.SetActive(value: false);
			}
		});
		if (PlayerPrefs.GetInt("cishenGuide", 0) == 3)
		{
			content.Find("finger").gameObject.SetActive(value: true);
		}
		UpdateBanzhuanInfo();
		UpdateChuanfuInfo();
		// At max level the upgrade button is hidden, but the price lookup at level - 1 still runs.
		// banzhuanUpgradePrice therefore needs as many entries as banzhuanCount.
		void UpdateBanzhuanInfo()
		{
			int banzhuanLevel = PlayerPrefs.GetInt("banzhuanLevel", 1);
			banzhuanLevelText.text = "lv." + banzhuanLevel;
			banzhuanCurText.text = Conversion.StringUnit(banzhuanCount[banzhuanLevel - 1]);
			if (banzhuanLevel < banzhuanCount.Length)
			{
				banzhuanNextText.text = Conversion.StringUnit(banzhuanCount[banzhuanLevel]);
			}
			else
			{
				banzhuanNextText.text = "MAX";
				banzhuanUpgradeBtn.gameObject.SetActive(value: false);
			}
			double price = banzhuanUpgradePrice[banzhuanLevel - 1];
			banzhuanPriceText.text = Conversion.StringUnit(price);
			banzhuanUpgradeBtn.onClick.RemoveAllListeners();
			banzhuanUpgradeBtn.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				// While the guide is at step 3, banzhuan upgrades are refused; that step advances
				// through the chuanfu button below.
				if (PlayerPrefs.GetInt("cishenGuide", 0) == 3)
				{
					TipPop.GenerateTip("请先完成引导!", 0.5f);
				}
				else if (MoneyManager.Instance.UseMoney(price))
				{
					PlayerPrefs.SetInt("banzhuanLevel", banzhuanLevel + 1);
					UpdateBanzhuanInfo();
					// banzhuanLevel also selects the jiagong capacity in ChangeFishFood, so the
					// pile is redrawn against the new capacity.
					InitFishFood();
					TaskManager.Instance.UpdateTask();
					TTADManager.Instance.BuildingUpgrade("搬砖工人", banzhuanLevel + 1);
					WalkManManager.Instance.UpdateBanzhuanLevel();
				}
				else
				{
					TipPop.GenerateTip("金币不足!", 0.5f);
					BuffManager.Instance.OpenMoneyPop();
				}
			});
		}
		void UpdateChuanfuInfo()
		{
			int chuanfuLevel = PlayerPrefs.GetInt("chuanfuLevel", 1);
			chuanfuLevelText.text = "lv." + chuanfuLevel;
			chuanfuCurText.text = Conversion.StringUnit(chuanfuCount[chuanfuLevel - 1]);
			if (chuanfuLevel < chuanfuCount.Length)
			{
				chuanfuNextText.text = Conversion.StringUnit(chuanfuCount[chuanfuLevel]);
			}
			else
			{
				chuanfuNextText.text = "MAX";
				chuanfuUpgradeBtn.gameObject.SetActive(value: false);
			}
			double price = chuanfuUpgradePrice[chuanfuLevel - 1];
			chuanfuPriceText.text = Conversion.StringUnit(price);
			chuanfuUpgradeBtn.onClick.RemoveAllListeners();
			chuanfuUpgradeBtn.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				if (MoneyManager.Instance.UseMoney(price))
				{
					PlayerPrefs.SetInt("chuanfuLevel", chuanfuLevel + 1);
					UpdateChuanfuInfo();
					TaskManager.Instance.UpdateTask();
					TTADManager.Instance.BuildingUpgrade("船夫", chuanfuLevel + 1);
					BoatManManager.Instance.UpdateChuanfuLevel();
					// The first chuanfu purchase during step 3 moves the guide to 4 and swaps the
					// finger hints.
					if (PlayerPrefs.GetInt("cishenGuide", 0) == 3)
					{
						PlayerPrefs.SetInt("cishenGuide", 4);
						content.Find("finger").gameObject.SetActive(value: false);
						content.Find("finger2").gameObject.SetActive(value: true);
					}
				}
				else
				{
					TipPop.GenerateTip("金币不足!", 0.5f);
					BuffManager.Instance.OpenMoneyPop();
				}
			});
		}
	}

	public void OpenGuanli()
	{
		GuanliManager.Instance.OpenPop();
	}

	public void OpenRuqin()
	{
		PlayerControl.Instance.EnterRuqin();
	}

	/// <summary>
	/// The shop opens directly once "unlockRuqinShop" is 1; otherwise the unlock popup is shown.
	/// </summary>
	public void OpenRuqinShop()
	{
		if (PlayerPrefs.GetInt("unlockRuqinShop", 0) != 1)
		{
			OpenUnlock();
		}
		else
		{
			OpenShop();
		}
		void OpenShop()
		{
			ShopManager.Instance.OpenShop();
			GuideManager.Instance.HideShopGuide();
		}
		void OpenUnlock()
		{
			MainManager.Instance.popCount++;
			Transform unlockTrans = GameObject.Find("Canvas").transform.Find("Pop").Find("ruqinShopUnlock");
			unlockTrans.gameObject.SetActive(value: true);
			Transform content = unlockTrans.Find("content");
			content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
			Button btn_back = content.Find("backBtn").GetComponent<Button>();
			Button btn_unlock = content.Find("unlockBtn").GetComponent<Button>();
			btn_unlock.onClick.RemoveAllListeners();
			// Below ruqinLevel 21 the button only shows a tip. From 21 on it unlocks for free:
			// there is no money check in this path.
			if (PlayerPrefs.GetInt("ruqinLevel", 1) < 21)
			{
				btn_unlock.transform.Find("lock").gameObject.SetActive(value: true);
				btn_unlock.transform.Find("unlock").gameObject.SetActive(value: false);
				btn_unlock.onClick.AddListener(delegate
				{
					HapticManager.Instance.ButtonHaptic();
					TipPop.GenerateTip("通过关卡20后可以解锁", 0.5f);
				});
			}
			else
			{
				btn_unlock.transform.Find("lock").gameObject.SetActive(value: false);
				btn_unlock.transform.Find("unlock").gameObject.SetActive(value: true);
				btn_unlock.onClick.AddListener(delegate
				{
					HapticManager.Instance.ButtonHaptic();
					unlockTrans.gameObject.SetActive(value: false);
					PlayerPrefs.SetInt("unlockRuqinShop", 1);
					build_ruqinShop.Find("Go").gameObject.SetActive(value: true);
					// Only the first child of Go is scaled in from zero.
					build_ruqinShop.Find("Go").GetChild(0).DOScale(0f, 0.5f).From();
					build_ruqinShop.Find("Not_Unlock").gameObject.SetActive(value: false);
					StartCoroutine(Delay(0.1f, delegate
					{
						MainManager.Instance.popCount--;
					}));
					TaskManager.Instance.UpdateTask();
					GuideManager.Instance.ShowShopGuide();
				});
			}
			btn_back.onClick.RemoveAllListeners();
			btn_back.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				unlockTrans.gameObject.SetActive(value: false);
				StartCoroutine(Delay(0.1f, delegate
				{
					MainManager.Instance.popCount--;
				}));
			});
		}
	}

	public void OpenRuqinBook()
	{
		if (PlayerPrefs.GetInt("unlockRuqinBook", 0) != 1)
		{
			OpenUnlock();
		}
		else
		{
			OpenBook();
		}
		void OpenUnlock()
		{
			MainManager.Instance.popCount++;
			Transform unlockTrans = GameObject.Find("Canvas").transform.Find("Pop").Find("ruqinBookUnlock");
			unlockTrans.gameObject.SetActive(value: true);
			Transform content = unlockTrans.Find("content");
			content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
			Button btn_back = content.Find("backBtn").GetComponent<Button>();
			Button btn_unlock = content.Find("unlockBtn").GetComponent<Button>();
			btn_unlock.onClick.RemoveAllListeners();
			// Same gate as the shop, with the threshold at ruqinLevel 11.
			if (PlayerPrefs.GetInt("ruqinLevel", 1) < 11)
			{
				btn_unlock.transform.Find("lock").gameObject.SetActive(value: true);
				btn_unlock.transform.Find("unlock").gameObject.SetActive(value: false);
				btn_unlock.onClick.AddListener(delegate
				{
					HapticManager.Instance.ButtonHaptic();
					TipPop.GenerateTip("通过关卡10后可以解锁", 0.5f);
				});
			}
			else
			{
				btn_unlock.transform.Find("lock").gameObject.SetActive(value: false);
				btn_unlock.transform.Find("unlock").gameObject.SetActive(value: true);
				btn_unlock.onClick.AddListener(delegate
				{
					HapticManager.Instance.ButtonHaptic();
					unlockTrans.gameObject.SetActive(value: false);
					PlayerPrefs.SetInt("unlockRuqinBook", 1);
					build_ruqinBook.Find("Go").gameObject.SetActive(value: true);
					build_ruqinBook.Find("Not_Unlock").gameObject.SetActive(value: false);
					StartCoroutine(Delay(0.1f, delegate
					{
						MainManager.Instance.popCount--;
					}));
					TaskManager.Instance.UpdateTask();
				});
			}
			btn_back.onClick.RemoveAllListeners();
			btn_back.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				unlockTrans.gameObject.SetActive(value: false);
				StartCoroutine(Delay(0.1f, delegate
				{
					MainManager.Instance.popCount--;
				}));
			});
		}
		void OpenBook()
		{
			FishBookManager.Instance.OpenFishBook();
		}
	}

	public void OpenRuqinUnlock()
	{
		MainManager.Instance.popCount++;
		Transform unlockTrans = GameObject.Find("Canvas").transform.Find("Pop").Find("ruqinUnlock");
		unlockTrans.gameObject.SetActive(value: true);
		Transform content = unlockTrans.Find("content");
		content.DOScale(0f, 0.5f).From().SetEase(Ease.InOutBack);
		Button btn_back = content.Find("backBtn").GetComponent<Button>();
		Button btn_unlock = content.Find("unlockBtn").GetComponent<Button>();
		btn_unlock.onClick.RemoveAllListeners();
		// Gated on "yutangLevel" reaching 2. That key is not written in this class.
		if (PlayerPrefs.GetInt("yutangLevel", 1) < 2)
		{
			btn_unlock.transform.Find("lock").gameObject.SetActive(value: true);
			btn_unlock.transform.Find("unlock").gameObject.SetActive(value: false);
			btn_unlock.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				TipPop.GenerateTip("鱼塘等级达到2级后开放", 0.5f);
			});
		}
		else
		{
			btn_unlock.transform.Find("lock").gameObject.SetActive(value: false);
			btn_unlock.transform.Find("unlock").gameObject.SetActive(value: true);
			btn_unlock.onClick.AddListener(delegate
			{
				HapticManager.Instance.ButtonHaptic();
				unlockTrans.gameObject.SetActive(value: false);
				// Unlocking sets "unlockRuqin", swaps which ruqin buildings are visible, and
				// resets "ruqinLevel" to 1. The shop and book gates above read that level.
				PlayerPrefs.SetInt("unlockRuqin", 1);
				ShowRuqin(show: true);
				PlayerPrefs.SetInt("ruqinLevel", 1);
				RuqinGuideManager.Instance.ShowGuide1();
				StartCoroutine(Delay(0.1f, delegate
				{
					MainManager.Instance.popCount--;
				}));
				TTADManager.Instance.UnlockBattle();
				TaskManager.Instance.UpdateTask();
				GameObject.Find("Canvas").transform.Find("Top").Find("boneBg").gameObject.SetActive(value: true);
				MoneyManager.Instance.UpdateBone();
				Transform ps = UnityEngine.Object.Instantiate(unlockPs).transform;
				ps.position = build_ruqinUnlock.Find("pos").position;
				UnityEngine.Object.Destroy(ps.gameObject, 3f);
			});
		}
		btn_back.onClick.RemoveAllListeners();
		btn_back.onClick.AddListener(delegate
		{
			HapticManager.Instance.ButtonHaptic();
			unlockTrans.gameObject.SetActive(value: false);
			StartCoroutine(Delay(0.1f, delegate
			{
				MainManager.Instance.popCount--;
			}));
		});
	}

	/// <summary>
	/// Midpoint of the two pile anchors. For example, left at x 0 and right at x 4 give x 2.
	/// </summary>
	public Vector3 GetFoodMidPos()
	{
		return (jiagong_left.position + jiagong_right.position) / 2f;
	}

	/// <summary>
	/// Reparents every transform in foodList to the given parent. Does nothing when the list is
	/// empty.
	/// </summary>
	public void SetFoodToParent(Transform trans)
	{
		foreach (Transform food in foodList)
		{
			food.SetParent(trans);
		}
	}

	/// <summary>
	/// Restores building visibility from the saved flags and starts one BuildWork loop per unlocked
	/// production building. It must run after InitBuildTranslate, because the loops read
	/// translateCur at once.
	/// </summary>
	private void InitBuild()
	{
		int cishenLevel = PlayerPrefs.GetInt("cishenLevel", 0);
		int kaoyuLevel = PlayerPrefs.GetInt("kaoyuLevel", 0);
		int zhuyuLevel = PlayerPrefs.GetInt("zhuyuLevel", 0);
		bool unlockShop = PlayerPrefs.GetInt("unlockRuqinShop", 0) == 1;
		bool unlockBook = PlayerPrefs.GetInt("unlockRuqinBook", 0) == 1;
		bool unlockRuqin = PlayerPrefs.GetInt("unlockRuqin", 0) == 1;
		if (cishenLevel > 0)
		{
			build_cishen.Find("Go").gameObject.SetActive(value: true);
			build_cishen.Find("Not_Unlock").gameObject.SetActive(value: false);
			StartCoroutine(BuildWork(0));
		}
		if (kaoyuLevel > 0)
		{
			build_shaoyu.Find("Go").gameObject.SetActive(value: true);
			build_shaoyu.Find("Not_Unlock").gameObject.SetActive(value: false);
			StartCoroutine(BuildWork(1));
		}
		if (zhuyuLevel > 0)
		{
			build_zhuyu.Find("Go").gameObject.SetActive(value: true);
			build_zhuyu.Find("Not_Unlock").gameObject.SetActive(value: false);
			StartCoroutine(BuildWork(2));
		}
		if (unlockShop)
		{
			build_ruqinShop.Find("Go").gameObject.SetActive(value: true);
			build_ruqinShop.Find("Not_Unlock").gameObject.SetActive(value: false);
		}
		if (unlockBook)
		{
			build_ruqinBook.Find("Go").gameObject.SetActive(value: true);
			build_ruqinBook.Find("Not_Unlock").gameObject.SetActive(value: false);
		}
		ShowRuqin(unlockRuqin);
	}

	/// <summary>
	/// Book and shop are always shown together, with the unlock building as their opposite.
	/// </summary>
	private void ShowRuqin(bool show)
	{
		build_ruqinBook.gameObject.SetActive(show);
		build_ruqinShop.gameObject.SetActive(show);
		build_ruqinUnlock.gameObject.SetActive(!show);
	}

	/// <summary>
	/// Endless loop for one building, running as long as this MonoBehaviour's coroutines run. The
	/// level is read once, when the loop starts. Each cycle slides the bar from x -5.1 to 0 over
	/// translateTime and then moves one batch. With no input it polls every 0.1 s.
	/// </summary>
	private IEnumerator BuildWork(int index)
	{
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		Transform[] build = new Transform[3]
		{
			build_cishen.Find("Go").Find("translate"),
			build_shaoyu.Find("Go").Find("translate"),
			build_zhuyu.Find("Go").Find("translate")
		};
		int curLevel = PlayerPrefs.GetInt(type[index], 0);
		Transform trans = build[index];
		float left = -5.1f;
		Transform fill = trans.Find("fillBg").Find("fill");
		Transform tipGo = trans.Find("tip");
		TextMesh curText = trans.Find("titleBg").Find("cur").GetComponent<TextMesh>();
		TextMesh nextText = trans.Find("titleBg").Find("next").GetComponent<TextMesh>();
		tipGo.gameObject.SetActive(value: false);
		while (true)
		{
			if (translateCur[index] > 0.0)
			{
				// The buff is sampled only at the start of a cycle, so a change takes effect from
				// the next cycle.
				translateTime = ((!BuffManager.Instance.isInBuffDic["ice"]) ? 5f : 2.5f);
				fill.localPosition = new Vector3(left, 0f, -0.12f);
				fill.DOLocalMove(new Vector3(0f, 0f, -0.12f), translateTime).SetEase(Ease.Linear);
				yield return new WaitForSeconds(translateTime);
				// With isAdd false, ChangeTranslate takes the rate from its own level lookup, so
				// the second argument has no effect on the amount moved.
				double count = ChangeTranslate(isAdd: false, xiaolvList[index][curLevel - 1], index);
				curText.text = "-" + Conversion.StringUnit(count);
				nextText.text = "+" + Conversion.StringUnit(count);
				curText.gameObject.SetActive(value: true);
				nextText.gameObject.SetActive(value: true);
				curText.transform.DOPunchScale(curText.transform.localScale, 0.5f, 10).OnComplete(delegate
				{
					StartCoroutine(Delay(0.5f, delegate
					{
						curText.gameObject.SetActive(value: false);
					}));
				});
				nextText.transform.DOPunchScale(nextText.transform.localScale, 0.5f, 10).OnComplete(delegate
				{
					StartCoroutine(Delay(0.5f, delegate
					{
						nextText.gameObject.SetActive(value: false);
					}));
				});
				// Input was positive to reach here, so a zero result means output was already at
				// max.
				if (count == 0.0)
				{
					tipGo.gameObject.SetActive(value: true);
					tipGo.Find("name").GetComponent<TextMesh>().text = "仓库容量不足!";
				}
				else
				{
					tipGo.gameObject.SetActive(value: false);
				}
			}
			else
			{
				tipGo.gameObject.SetActive(value: true);
				tipGo.Find("name").GetComponent<TextMesh>().text = "原料不足!";
				yield return new WaitForSeconds(0.1f);
			}
		}
	}

	/// <summary>
	/// isAdd true adds input up to the current level's max and returns what did not fit. With max
	/// 100, input 90 and 25 added, input becomes 100 and 15 is returned. isAdd false moves one
	/// rate's worth from input to output and returns the amount moved. Precondition: the building
	/// is unlocked, since level 0 makes index level - 1 invalid.
	/// </summary>
	public double ChangeTranslate(bool isAdd, double addCount, int index)
	{
		string[] translateCurType = new string[3] { "cishenCurCount", "kaoyuCurCount", "zhuyuCurCount" };
		string[] translateNextType = new string[3] { "cishenNextCount", "kaoyuNextCount", "zhuyuNextCount" };
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		Transform[] build = new Transform[3]
		{
			build_cishen.Find("Go").Find("translate"),
			build_shaoyu.Find("Go").Find("translate"),
			build_zhuyu.Find("Go").Find("translate")
		};
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		List<double[]> maxList = new List<double[]> { cishenMax, kaoyuMax, zhuyuMax };
		int level = PlayerPrefs.GetInt(type[index], 0);
		double curMax = maxList[index][level - 1];
		Transform tip = build[index].Find("tip");
		if (isAdd)
		{
			// The input-shortage tip set by BuildWork is cleared here as soon as any input
			// arrives.
			if (addCount > 0.0 && tip.gameObject.activeSelf && tip.Find("name").GetComponent<TextMesh>().text == "原料不足!")
			{
				tip.gameObject.SetActive(value: false);
			}
			double addDelta = addCount;
			double addOverFlow = addDelta + translateCur[index] - curMax;
			if (addOverFlow > 0.0)
			{
				addDelta -= addOverFlow;
				translateCur[index] += addDelta;
				UpdateTranslate(index);
				ES3.Save(translateCurType[index], translateCur[index]);
				return addOverFlow;
			}
			translateCur[index] += addDelta;
			ES3.Save(translateCurType[index], translateCur[index]);
			UpdateTranslate(index);
			return 0.0;
		}
		// The old output is kept so ChangePackage animates only the newly added items.
		double nextCount = translateNext[index];
		double delta = xiaolvList[index][level - 1];
		double remain = translateCur[index] - delta;
		// Finished-stock overflow is checked before input shortage. With output rate 10, next 95
		// and max 100, overflow is 5, so 5 moves and cur drops by 5 (with cur 3, only 3 moves). If
		// next already sits at max, delta becomes 0 and nothing moves, which BuildWork shows as the
		// storage-full tip.
		double overFlow = delta + translateNext[index] - curMax;
		if (overFlow > 0.0)
		{
			delta = Math.Min(delta - overFlow, translateCur[index]);
			translateCur[index] -= delta;
			translateNext[index] += delta;
		}
		else if (remain < 0.0)
		{
			delta = translateCur[index];
			translateCur[index] -= delta;
			translateNext[index] += delta;
		}
		else
		{
			translateCur[index] -= delta;
			translateNext[index] += delta;
		}
		double newNextCount = translateNext[index];
		ChangePackage(nextCount, newNextCount, index);
		UpdateTranslate(index);
		ES3.Save(translateCurType[index], translateCur[index]);
		ES3.Save(translateNextType[index], translateNext[index]);
		return delta;
	}

	/// <summary>
	/// Takes up to remain from a building's output and returns the amount taken. It reads the ES3
	/// copy, which every change here saves alongside translateNext. With remain 30 and 20 stored,
	/// output empties and 20 is returned; with 50 stored, 20 stays and 30 is returned.
	/// </summary>
	public double OnBanyunPackage(double remain, int index)
	{
		string[] type = new string[3] { "cishenNextCount", "kaoyuNextCount", "zhuyuNextCount" };
		double count = ES3.Load(type[index], 0.0);
		double left = remain - count;
		if (left > 0.0)
		{
			translateNext[index] = 0.0;
			ES3.Save(type[index], 0.0);
			// Equal zero counts take ChangePackage's show/hide branch, hiding every item.
			ChangePackage(0.0, 0.0, index);
			UpdateTranslate(index);
			return count;
		}
		translateNext[index] = 0.0 - left;
		ES3.Save(type[index], 0.0 - left);
		ChangePackage(translateNext[index], translateNext[index], index);
		UpdateTranslate(index);
		return remain;
	}

	/// <summary>
	/// Maps output onto up to 9 child slots, truncating toward zero. With max 100, cur 30 gives 2
	/// and next 60 gives 5, so children 2 to 4 jump from the building's "pos" to their placed
	/// spots. Locked buildings (level 0) are skipped.
	/// </summary>
	public void ChangePackage(double curCount, double nextCount, int index)
	{
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		Transform[] package = new Transform[3]
		{
			build_cishen.Find("Go").Find("package"),
			build_shaoyu.Find("Go").Find("package"),
			build_zhuyu.Find("Go").Find("package")
		};
		Transform[] initPos = new Transform[3]
		{
			build_cishen.Find("pos"),
			build_shaoyu.Find("pos"),
			build_zhuyu.Find("pos")
		};
		List<double[]> maxList = new List<double[]> { cishenMax, kaoyuMax, zhuyuMax };
		int level = PlayerPrefs.GetInt(type[index], 0);
		if (level != 0)
		{
			Transform trans = package[index];
			int curFoodCount = (int)(curCount / maxList[index][level - 1] * 9.0);
			int nextFoodCount = (int)(nextCount / maxList[index][level - 1] * 9.0);
			if (nextFoodCount <= curFoodCount)
			{
				for (int j = 0; j < trans.childCount; j++)
				{
					trans.GetChild(j).gameObject.SetActive((j < nextFoodCount));
				}
				return;
			}
			// Children are taken by index, so the package object must have at least 9 children for
			// a full store.
			for (int k = curFoodCount; k < nextFoodCount; k++)
			{
				Transform food = trans.GetChild(k);
				Vector3 pos = food.position;
				food.gameObject.SetActive(value: true);
				food.position = initPos[index].position;
				food.eulerAngles = new Vector3((float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360), (float)UnityEngine.Random.Range(0, 360));
				food.DOJump(pos, 10f, 1, 1.5f).SetEase(Ease.Linear);
				food.DORotate(jiagong_left.eulerAngles, 1.4f).SetEase(Ease.Linear);
			}
		}
	}

	/// <summary>
	/// Loads both stocks for all three buildings, with missing keys reading as 0. UpdateTranslate
	/// and ChangePackage then draw them; both skip locked buildings.
	/// </summary>
	private void InitBuildTranslate()
	{
		double cishenCurCount = ES3.Load("cishenCurCount", 0.0);
		double kaoyuCurCount = ES3.Load("kaoyuCurCount", 0.0);
		double zhuyuCurCount = ES3.Load("zhuyuCurCount", 0.0);
		double cishenNextCount = ES3.Load("cishenNextCount", 0.0);
		double kaoyuNextCount = ES3.Load("kaoyuNextCount", 0.0);
		double zhuyuNextCount = ES3.Load("zhuyuNextCount", 0.0);
		translateCur = new double[3] { cishenCurCount, kaoyuCurCount, zhuyuCurCount };
		translateNext = new double[3] { cishenNextCount, kaoyuNextCount, zhuyuNextCount };
		UpdateTranslate(0);
		UpdateTranslate(1);
		UpdateTranslate(2);
		ChangePackage(translateNext[0], translateNext[0], 0);
		ChangePackage(translateNext[1], translateNext[1], 1);
		ChangePackage(translateNext[2], translateNext[2], 2);
	}

	/// <summary>
	/// Redraws one building's counters and its per-minute reward, rate * 60 / translateTime * 15.
	/// With rate 2 this gives 360 at 5 s and 720 at 2.5 s. Returns early for locked buildings,
	/// whose Go children may be absent.
	/// </summary>
	private void UpdateTranslate(int index)
	{
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		List<double[]> maxList = new List<double[]> { cishenMax, kaoyuMax, zhuyuMax };
		Transform[] build = new Transform[3]
		{
			build_cishen.Find("Go").Find("translate"),
			build_shaoyu.Find("Go").Find("translate"),
			build_zhuyu.Find("Go").Find("translate")
		};
		Transform[] info = new Transform[3]
		{
			build_cishen.Find("Go").Find("info"),
			build_shaoyu.Find("Go").Find("info"),
			build_zhuyu.Find("Go").Find("info")
		};
		int level = PlayerPrefs.GetInt(type[index], 0);
		if (level == 0)
		{
			return;
		}
		Transform trans = build[index];
		Transform infotrans = info[index];
		TextMesh curCount = trans.Find("cur").GetComponentInChildren<TextMesh>();
		TextMesh nextCount = trans.Find("next").GetComponentInChildren<TextMesh>();
		TextMesh maxCount = infotrans.Find("count").GetComponent<TextMesh>();
		TextMesh rewardCount = infotrans.Find("reward").GetComponent<TextMesh>();
		curCount.text = Conversion.StringUnit(translateCur[index]);
		nextCount.text = Conversion.StringUnit(translateNext[index]);
		maxCount.text = Conversion.StringUnit(translateNext[index]) + "/" + Conversion.StringUnit(maxList[index][level - 1]);
		rewardCount.text = Conversion.StringUnit(xiaolvList[index][level - 1] * 60.0 / (double)translateTime * 15.0) + "/分";
		Transform tip = build[index].Find("tip");
		// The storage-full tip is cleared once output drops below max, for example after
		// OnBanyunPackage.
		if (tip.gameObject.activeSelf && translateNext[index] < maxList[index][level - 1] && tip.Find("name").GetComponent<TextMesh>().text == "仓库容量不足!")
		{
			tip.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Sums the same per-minute formula as UpdateTranslate over unlocked buildings only; with none
	/// unlocked it returns 0.
	/// </summary>
	public double GetTotalReward()
	{
		List<double[]> xiaolvList = new List<double[]> { cishenXiaolv, kaoyuXiaolv, zhuyuXiaolv };
		string[] type = new string[3] { "cishenLevel", "kaoyuLevel", "zhuyuLevel" };
		double sum = 0.0;
		for (int i = 0; i < xiaolvList.Count; i++)
		{
			int curLevel = PlayerPrefs.GetInt(type[i], 0);
			if (curLevel > 0)
			{
				sum += xiaolvList[i][curLevel - 1] * 60.0 / (double)translateTime * 15.0;
			}
		}
		return sum;
	}

	/// <summary>
	/// Shows the saved jiagong food count, and turns the tip on when the count is 0 or below.
	/// </summary>
	public void UpdateYurou()
	{
		double curFishFood = ES3.Load("foodCount", 0.0);
		Transform trans = build_jiagong.Find("translate");
		trans.Find("cur").Find("count").GetComponent<TextMesh>().text = Conversion.StringUnit(curFishFood);
		trans.Find("tip").gameObject.SetActive((curFishFood <= 0.0));
	}

	/// <summary>
	/// Applied after 0.1 s. The "speed" objects sit under each building's Go, so they only appear
	/// for buildings whose Go is active.
	/// </summary>
	public void ShowAddSpeedPs(bool show)
	{
		StartCoroutine(Delay(0.1f, delegate
		{
			build_cishen.Find("Go").Find("speed").gameObject.SetActive(show);
			build_shaoyu.Find("Go").Find("speed").gameObject.SetActive(show);
			build_zhuyu.Find("Go").Find("speed").gameObject.SetActive(show);
			BoatManManager.Instance.transform.Find("trail").gameObject.SetActive(show);
			WalkManManager.Instance.transform.Find("trail").gameObject.SetActive(show);
		}));
	}

	/// <summary>
	/// Runs the action after the delay on this MonoBehaviour; the action is skipped if the object
	/// is disabled or destroyed first.
	/// </summary>
	private IEnumerator Delay(float time, Action action)
	{
		yield return new WaitForSeconds(time);
		action();
	}
}
