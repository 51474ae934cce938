/*
 * Keeps a 100-slot fish store (the barrack) in PlayerPrefs as name_star strings under barrackInfo_
 * keys, and shows each stored fish as a UI cell in a scroll list. Init must run once the other
 * managers exist: it finds the UI transforms, builds cells from saved slots and sets up the
 * level-unlock labels. GenerateFish writes the first free slot and appends a cell.
 * CheckCellOnClick is a per-frame loop that turns a long press on a cell into a drag; on release
 * it merges, swaps, moves or cancels, rewriting both barrackInfo_ and formatInfo_ keys.
 * CheckMoveInIe shows a preview card for a fish dragged the other way.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BarrackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other objects can reach it only after this component has awoken.
    /// </summary>
    public static BarrackManager Instance => instance;

    private static BarrackManager instance;
    /// <summary>
    /// Prefab used for stored fish and for drag previews; it needs mask/target Image, star/count
    /// Text, a BarrackCell and a black child.
    /// </summary>
    public Transform barrackCell;
    private Transform cellParent;
    private Dictionary<string, Sprite> fishSpriteDic;
    /// <summary>
    /// Its local y is the canvas-space line between the barrack panel and the scene that drag code
    /// tests the pointer against.
    /// </summary>
    private Transform barrackChangePos;
    private Transform canvasPop;
    private Camera ruqinCamera;
    /// <summary>
    /// Disabled during a drag so the list does not scroll under the finger, and re-enabled on every
    /// release.
    /// </summary>
    [HideInInspector] public ScrollRect scroll;

    public Transform formatUnlockText;
    public Transform formatUnlockText2;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Every lookup goes through RuqinManager and FishBookManager, so both must be ready first;
        // cellParent and fishSpriteDic are assigned before InitFish because it reads both.
        canvasPop = RuqinManager.Instance.ruqinCanvasTrans.Find("Pop");
        cellParent = canvasPop.Find("barrackPop").Find("grid").Find("Viewport").Find("Content");
        barrackChangePos = canvasPop.Find("barrackPop").Find("barrackPos");
        scroll = canvasPop.Find("barrackPop").Find("grid").GetComponent<ScrollRect>();
        ruqinCamera = Camera.main;
        fishSpriteDic = FishBookManager.Instance.fishSpriteDic;
        InitFish();
        InitUnlockText();
        // Labels are built and their groups toggled by level, then the whole group is hidden until
        // ShowUnlockText(true).
        UpdateUnlockTextGo();
        ShowUnlockText(false);
    }

    /// <summary>
    /// Returns false, storing nothing, when all 100 slots are taken.
    /// </summary>
    public bool PutInFish(string fishInfo)
    {
        bool put = GenerateFish(fishInfo);
        RuqinManager.Instance.UpdateBarrackInfo();
        return put;
    }

    private void InitFish()
    {
        // Slots 0 to 99 map to keys barrackInfo_0 to barrackInfo_99; a missing key reads as
        // null_1, which counts as empty. For example barrackInfo_3 = X_2 yields a cell showing 2
        // with barrackIndex 3.
        for (int i = 0; i < 100; i++)
        {
            string fishInfo = PlayerPrefs.GetString("barrackInfo_" + i, "null_1");
            string[] info = fishInfo.Split('_');
            if (info[0] != "null")
            {
                string name = info[0];
                int star = int.Parse(info[1]);
                // Cells are appended in slot order, so after loading the child order matches slot
                // order; cells added later by GenerateFish go to the end whatever slot they take.
                Transform cell = Instantiate(barrackCell, cellParent);
                Image barrackFish = cell.Find("mask").Find("target").GetComponent<Image>();
                Text barrackStar = cell.Find("star").Find("count").GetComponent<Text>();
                FishBookManager.Instance.SetCellColor(cell, name);
                // The name must be a key in fishSpriteDic or the indexer throws.
                barrackFish.sprite = fishSpriteDic[name];
                barrackStar.text = star.ToString();
                cell.GetComponent<BarrackCell>().fishInfo = fishInfo;
                cell.GetComponent<BarrackCell>().barrackIndex = i;
            }
        }
    }

    public bool GenerateFish(string fishInfo)
    {
        // The slot is found before the input is parsed, so with a full barrack fishInfo is never
        // read.
        int index = GetEmptyIndex();
        if (index == -1)
        {
            TipPop.GenerateTip("空间不足", 0.5f);
            return false;
        }

        string[] info = fishInfo.Split('_');
        string name = info[0];
        int star = int.Parse(info[1]);
        Transform cell = Instantiate(barrackCell, cellParent);
        FishBookManager.Instance.SetCellColor(cell, name);
        Image barrackFish = cell.Find("mask").Find("target").GetComponent<Image>();
        Text barrackStar = cell.Find("star").Find("count").GetComponent<Text>();
        barrackFish.sprite = fishSpriteDic[name];
        barrackStar.text = star.ToString();
        // The slot is claimed in storage at once, so the next GetEmptyIndex call already sees it
        // as used.
        PlayerPrefs.SetString("barrackInfo_" + index, fishInfo);
        cell.GetComponent<BarrackCell>().barrackIndex = index;
        cell.GetComponent<BarrackCell>().fishInfo = fishInfo;
        RuqinManager.Instance.UpdateBarrackInfo();
        MoneyManager.Instance.ShowBarrackTip(name);
        return true;
    }

    private void Update()
    {
        // Pressing B stores one star-1 copy of every fish name; once the 100 slots fill, each
        // remaining call only shows the tip and returns false.
        if (Input.GetKeyDown(KeyCode.B))
        {
            for (int i = 0; i < FishBookManager.Instance.fishName.Length; i++)
            {
                GenerateFish(FishBookManager.Instance.fishName[i] + "_1");
            }
        }
    }

    /// <summary>
    /// Scans storage rather than the cell hierarchy and returns the lowest free slot, or -1 when
    /// all 100 hold a fish.
    /// </summary>
    public int GetEmptyIndex()
    {
        for (int i = 0; i < 100; i++)
        {
            string[] info = PlayerPrefs.GetString("barrackInfo_" + i, "null_1").Split('_');
            if (info[0] == "null")
                return i;
        }

        return -1;
    }

    /// <summary>
    /// Preview card and its coroutine for a fish dragged from the scene toward the barrack;
    /// StopCheckMoveIn clears both.
    /// </summary>
    private GameObject tempMoveFish;
    private Coroutine tempMoveIe;

    public void StartCheckMoveIn(string fishInfo)
    {
        tempMoveIe = StartCoroutine(CheckMoveInIe(fishInfo));
    }

    public void StopCheckMoveIn()
    {
        if (tempMoveIe != null) StopCoroutine(tempMoveIe);
        if (tempMoveFish != null) Destroy(tempMoveFish);
    }

    /// <summary>
    /// Builds a display-only copy of a cell, with BarrackCell removed so it carries no slot, then
    /// each frame shows it only while the pointer is below the barrackChangePos line. It never ends
    /// by itself; StopCheckMoveIn stops it.
    /// </summary>
    private IEnumerator CheckMoveInIe(string fishInfo)
    {
        Transform fish = Instantiate(barrackCell, canvasPop);
        Destroy(fish.GetComponent<BarrackCell>());
        string[] info = fishInfo.Split('_');
        string name = info[0];
        int star = int.Parse(info[1]);
        Image barrackFish = fish.Find("mask").Find("target").GetComponent<Image>();
        Text barrackStar = fish.Find("star").Find("count").GetComponent<Text>();
        barrackFish.sprite = fishSpriteDic[name];
        barrackStar.text = star.ToString();
        tempMoveFish = fish.gameObject;
        FishBookManager.Instance.SetCellColor(fish, name);
        Transform mergeInfo = canvasPop.Find("mergeInfo");
        while (true)
        {
            // Pointer y in canvas units on a 750-wide reference: 750 * y / Screen.width minus half
            // the scaled height. On a 1500x3000 screen a pointer at y = 1500 gives 750 - 750 = 0,
            // the canvas centre.
            if (Screen.height * 1f / Screen.width * 750
                * Input.mousePosition.y / Screen.height -
                Screen.height * 1f / Screen.width * 375 < barrackChangePos.localPosition.y)
            {
                if (!fish.gameObject.activeSelf) fish.gameObject.SetActive(true);
            }
            else
            {
                if (fish.gameObject.activeSelf) fish.gameObject.SetActive(false);
            }

            // Follows mergeInfo rather than the pointer, so whatever moves mergeInfo also moves
            // the card, 130 units lower.
            fish.localPosition = mergeInfo.localPosition + Vector3.down * 130;
            yield return null;
        }
    }

    private void SortBarrack()
    {
    }

    public void StartCheckCellOnclick()
    {
        // Started and stopped by name so StopCheckCellOnclick can end the running instance without
        // holding a Coroutine handle.
        StartCoroutine("CheckCellOnClick");
    }

    public void StopCheckCellOnclick()
    {
        StopCoroutine("CheckCellOnClick");
    }

    private IEnumerator CheckCellOnClick()
    {
        // The one-second wait runs on every start, including the restart below, so presses right
        // after a start are ignored.
        yield return new WaitForSeconds(1);
        // Per-press state: inDown marks a press that began on a barrack cell, inSelect a press
        // that became a drag, newUi the UI copy and downFish the 3D fish that follow the pointer.
        bool inDown = false;
        BarrackCell curCell = null;
        float selectTime = 0;
        bool inSelect = false;
        Vector3 downPos = Vector3.zero;
        Transform newUi = null;
        Transform downFish = null;
        Transform mergeInfo = RuqinManager.Instance.ruqinCanvasTrans.Find("Pop").Find("mergeInfo");
        Camera mainCamera = RuqinManager.Instance.mainCamera.GetComponent<Camera>();
        GameObject tempOutline = null;
        List<Transform> couldMergeList = new List<Transform>();
        List<Transform> barrackCouldMergeList = new List<Transform>();
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Only presses whose ray from the main camera hits layer 16 within 500 units start
                // tracking; curCell is still null if that collider has no BarrackCell.
                if (Physics.Raycast(ruqinCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, 1 << 16))
                {
                    curCell = hit.transform.GetComponent<BarrackCell>();
                    inDown = true;
                    selectTime = 0;
                    inSelect = false;
                    downPos = Input.mousePosition;
                }
            }

            if (Input.GetMouseButton(0) && inDown)
            {
                if (inSelect)
                {
                    Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                    // Layer 15 is the surface the 3D fish slides over; it floats 4 units above the
                    // hit point.
                    if (Physics.Raycast(ray, out RaycastHit hit, 500, 1 << 15))
                    {
                        Vector3 worldPos = hit.point;
                        downFish.position = worldPos + Vector3.up * 4;
                    }

                    // Same canvas mapping as above for both axes; on a 1500-wide screen x = 750
                    // maps to 0.5 * 750 - 375 = 0.
                    Vector3 localPos =
                        new Vector3(750 * 1.0f / Screen.width * Input.mousePosition.x - 375
                                , Screen.height * 1f / Screen.width * 750 * Input.mousePosition.y / Screen.height -
                                  Screen.height * 1f / Screen.width * 375, 0);
                    // The info panel sits 150 units above the pointer and the UI copy 0.07 world
                    // units below the panel along its up axis.
                    mergeInfo.localPosition = localPos + Vector3.up * 150;

                    newUi.position = mergeInfo.position + mergeInfo.up * -0.07f;

                    // Lights the outline of the layer-14 cell under the pointer, switching only
                    // when the hit cell changes, so at most one outline is on at a time.
                    if (Physics.Raycast(ray, out hit, 500, 1 << 14))
                    {
                        GameObject outline = hit.transform.Find("outline").gameObject;
                        if (tempOutline != null && tempOutline != outline)
                        {
                            tempOutline.SetActive(false);
                            outline.SetActive(true);
                            tempOutline = outline;
                        }
                        else if (tempOutline == null)
                        {
                            outline.SetActive(true);
                            tempOutline = outline;
                        }
                    }
                    else
                    {
                        if (tempOutline != null)
                        {
                            tempOutline.SetActive(false);
                            tempOutline = null;
                        }
                    }

                    // Below the barrackChangePos line the drag shows the UI copy over the panel,
                    // above it the 3D fish and info panel; the activeSelf checks make each switch
                    // happen once per crossing.
                    if (Screen.height * 1f / Screen.width * 750
                        * Input.mousePosition.y / Screen.height -
                        Screen.height * 1f / Screen.width * 375 < barrackChangePos.localPosition.y)
                    {
                        if (mergeInfo.gameObject.activeSelf)
                        {
                            mergeInfo.gameObject.SetActive(false);
                            downFish.gameObject.SetActive(false);
                            newUi.gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        if (!mergeInfo.gameObject.activeSelf)
                        {
                            mergeInfo.gameObject.SetActive(true);
                            downFish.gameObject.SetActive(true);
                            newUi.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    // A press becomes a drag once the pointer has stayed within 10 pixels of
                    // downPos for over 0.1 seconds; leaving that radius resets the timer, so a
                    // swipe keeps scrolling the list.
                    if (Vector3.Distance(Input.mousePosition, downPos) < 10)
                    {
                        selectTime += Time.deltaTime;
                        if (selectTime > 0.1f)
                        {
                            inSelect = true;
                            scroll.enabled = false;
                            // A press that hit layer 16 without a BarrackCell restarts the loop
                            // instead of picking, with scrolling enabled again.
                            if (curCell == null)
                            {
                                scroll.enabled = true;
                                StartCheckCellOnclick();
                                yield break;
                            }

                            // The picked cell is dimmed but kept, so a cancelled drag only has to
                            // undim it.
                            curCell.transform.Find("black").gameObject.SetActive(true);
                            // Copy of the cell without its collider and BarrackCell, so the
                            // release raycast cannot land on the copy itself.
                            newUi = Instantiate(curCell, canvasPop.Find("barrackPop")).transform;
                            newUi.Find("black").gameObject.SetActive(false);
                            Destroy(newUi.GetComponent<Collider>());
                            Destroy(newUi.GetComponent<BarrackCell>());
                            string name = curCell.fishInfo.Split('_')[0];
                            int star = int.Parse(curCell.fishInfo.Split('_')[1]);
                            // The 3D fish starts hidden; the move branch shows it once the pointer
                            // leaves the barrack area.
                            downFish = Instantiate(FishBookManager.Instance.fishTransDic[name], FormatManager.Instance.fishParent);
                            FormatManager.Instance.SetFishStar(downFish, star, true, name);
                            downFish.gameObject.SetActive(false);
                            mergeInfo.Find("name").GetComponent<Text>().text = name;
                            Transform starParent = mergeInfo.Find("star");
                            for (int i = 0; i < starParent.childCount; i++)
                            {
                                starParent.GetChild(i).gameObject.SetActive(i < star);
                            }

                            Vector3 localPos =
                                new Vector3(750 * 1.0f / Screen.width * Input.mousePosition.x - 375
                                        , Screen.height * 1f / Screen.width * 750 *
                                          Input.mousePosition.y / Screen.height -
                                          Screen.height * 1f / Screen.width * 375, 0);
                            mergeInfo.localPosition = localPos + Vector3.up * 150;

                            newUi.position = mergeInfo.position + mergeInfo.up * -0.07f;

                            // Flags targets with the same name and star: formation fish via
                            // FormatManager and barrack cells via CheckCouldMerge, skipping the
                            // picked cell, which always matches itself.
                            couldMergeList = FormatManager.Instance.CheckCouldMerge(curCell.fishInfo);
                            foreach (var item in couldMergeList)
                            {
                                item.Find("upAnima").gameObject.SetActive(true);
                            }

                            barrackCouldMergeList = CheckCouldMerge(curCell.fishInfo);
                            foreach (var item in barrackCouldMergeList)
                            {
                                if (item != curCell.transform)
                                {
                                    item.Find("upgrade").gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        selectTime = 0;
                    }
                }
            }

            // The outcome depends on what is under the pointer: a formation cell on layer 14,
            // another barrack cell on layer 16, or neither, which cancels.
            if (Input.GetMouseButtonUp(0) && inDown)
            {
                if (inSelect)
                {
                    Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out RaycastHit hit, 500, 1 << 14))
                    {
                        FormatCell cell = hit.transform.GetComponent<FormatCell>();
                        Transform fish = cell.fish;
                        int formatIndex = cell.formatIndex;
                        string fishInfoA = curCell.fishInfo;
                        // The format slot's stored info, null_1 when unset, is compared with the
                        // dragged info as a whole string, so name and star must both match.
                        string fishInfoB = PlayerPrefs.GetString("formatInfo_" + formatIndex, "null_1");
                        if (fish != null)
                        {
                            if (fishInfoA == fishInfoB)
                            {
                                var infoArr = fishInfoA.Split('_');
                                int star = int.Parse(infoArr[1]);
                                // Below 5 stars the pair merges: the barrack slot is freed and the
                                // format slot saved at star + 1 at once, while the visual update
                                // waits for the 0.3 second tween. Two X_3 fish leave the format
                                // slot as X_4. inMerge stays true during the flight.
                                if (star < 5)
                                {
                                    Destroy(newUi.gameObject);
                                    // Destroy takes effect at the end of the frame, so
                                    // curCell.barrackIndex is still readable on the next line.
                                    Destroy(curCell.gameObject);
                                    PlayerPrefs.SetString("barrackInfo_" + curCell.barrackIndex, "null_1");
                                    PlayerPrefs.SetString("formatInfo_" + cell.formatIndex,
                                        infoArr[0] + "_" + (star + 1));
                                    cell.inMerge = true;
                                    downFish.DOMove(fish.position, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                                    {
                                        Destroy(downFish.gameObject);
                                        cell.inMerge = false;
                                        FormatManager.Instance.SetFishStar(fish, star + 1, true, infoArr[0]);
                                        var mergePs =
                                            Instantiate(FormatManager.Instance.mergePs).transform;
                                        mergePs.position = cell.transform.position + Vector3.up;
                                        Destroy(mergePs.gameObject, 3);
                                        HapticManager.Instance.MergeHaptic();
                                        AudioManager.Instance.PlayAudio("合成");
                                        RuqinManager.Instance.UpdateBarrackInfo();
                                    });
                                }
                                else
                                {
                                    // Both fish are already at 5 stars, so nothing is stored and
                                    // the cell is only undimmed.
                                    curCell.transform.Find("black").gameObject.SetActive(false);
                                    Destroy(newUi.gameObject);
                                    Destroy(downFish.gameObject);
                                }
                            }
                            else
                            {
                                // Different fish swap places: the barrack cell is redrawn as the
                                // formation fish and stores its info, the old formation fish is
                                // destroyed and the dragged 3D fish takes its cell.
                                Destroy(newUi.gameObject);
                                var infoArr = fishInfoB.Split('_');
                                string name = infoArr[0];
                                int star = int.Parse(infoArr[1]);
                                FishBookManager.Instance.SetCellColor(curCell.transform, name);
                                Image barrackFish = curCell.transform.Find("mask").Find("target").GetComponent<Image>();
                                Text barrackStar = curCell.transform.Find("star").Find("count").GetComponent<Text>();
                                barrackFish.sprite = fishSpriteDic[name];
                                barrackStar.text = star.ToString();
                                PlayerPrefs.SetString("barrackInfo_" + curCell.barrackIndex, fishInfoB);
                                // Holds the dragged info before curCell.fishInfo is overwritten,
                                // so it can be written to the format slot below.
                                string newBarrackInfo = curCell.fishInfo;
                                curCell.fishInfo = fishInfoB;
                                Destroy(fish.gameObject);
                                cell.fish = downFish;
                                downFish.position = hit.transform.position;
                                PlayerPrefs.SetString("formatInfo_" + formatIndex, newBarrackInfo);
                            }
                        }
                        else
                        {
                            // Empty formation cell: the fish moves out of the barrack, its slot is
                            // freed and the 3D fish is placed on the cell.
                            Destroy(newUi.gameObject);
                            Destroy(curCell.gameObject);
                            PlayerPrefs.SetString("barrackInfo_" + curCell.barrackIndex, "null_1");
                            downFish.position = hit.transform.position;
                            PlayerPrefs.SetString("formatInfo_" + formatIndex, curCell.fishInfo);
                            cell.fish = downFish;
                            RuqinManager.Instance.UpdateBarrackInfo();
                        }
                    }
                    else if (Physics.Raycast(ray, out hit, 500, 1 << 16))
                    {
                        string fishInfoA = curCell.fishInfo;
                        BarrackCell nextCell = hit.transform.GetComponent<BarrackCell>();
                        string fishInfoB = nextCell.fishInfo;
                        var infoArr = fishInfoB.Split('_');
                        int star = int.Parse(infoArr[1]);
                        // Cancels when dropped on itself, on a fish with a different name or star,
                        // or when already at 5 stars.
                        if (nextCell == curCell || fishInfoA != fishInfoB || star >= 5)
                        {
                            Destroy(newUi.gameObject);
                            Destroy(downFish.gameObject);
                        }
                        else
                        {
                            // Storage changes immediately; the target cell's star text and
                            // fishInfo change only when the copy's 0.3 second flight ends.
                            PlayerPrefs.SetString("barrackInfo_" + curCell.barrackIndex, "null_1");
                            PlayerPrefs.SetString("barrackInfo_" + nextCell.barrackIndex,
                                infoArr[0] + "_" + (star + 1));
                            Destroy(curCell.gameObject);
                            Destroy(downFish.gameObject);
                            newUi.SetParent(nextCell.transform);
                            newUi.DOLocalMove(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
                            {
                                Destroy(newUi.gameObject);
                                nextCell.transform.Find("star").Find("count").GetComponent<Text>().text =
                                    (star + 1).ToString();
                                nextCell.fishInfo = infoArr[0] + "_" + (star + 1);
                                RuqinManager.Instance.UpdateBarrackInfo();
                            });
                        }
                    }
                    else
                    {
                        Destroy(newUi.gameObject);
                        Destroy(downFish.gameObject);
                    }

                    // Runs after every drop outcome to clear highlights; curCell may already be
                    // queued for destruction at this point.
                    if (curCell != null)
                    {
                        curCell.transform.Find("black").gameObject.SetActive(false);
                    }

                    mergeInfo.gameObject.SetActive(false);
                    if (tempOutline != null)
                    {
                        tempOutline.SetActive(false);
                    }

                    tempOutline = null;
                    foreach (var item in couldMergeList)
                    {
                        item.Find("upAnima").gameObject.SetActive(false);
                    }

                    foreach (var item in barrackCouldMergeList)
                    {
                        item.Find("upgrade").gameObject.SetActive(false);
                    }
                }

                // Reset on every release of a tracked press, drag or not, so the next press starts
                // clean.
                scroll.enabled = true;
                inDown = false;
                inSelect = false;
                selectTime = 0;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Matches by exact info string across cellParent children, so the result includes the dragged
    /// cell itself; every child must carry a BarrackCell.
    /// </summary>
    private List<Transform> CheckCouldMerge(string fishInfo)
    {
        List<Transform> tempList = new List<Transform>();
        for (int i = 0; i < cellParent.childCount; i++)
        {
            BarrackCell cell = cellParent.GetChild(i).GetComponent<BarrackCell>();
            if (cell.fishInfo == fishInfo) tempList.Add(cell.transform);
        }

        return tempList;
    }

    private void InitUnlockText()
    {
        // Child i of FormatUnlockText belongs to unlockLevel[i]; each of its children gets a level
        // label, showing that level plus a suffix, and one copy of the second prefab. The group
        // needs at least as many children as unlockLevel has entries.
        Transform formatUnlockTextParent = GameObject.Find("Ruqin").transform.Find("Scene").Find("FormatUnlockText");
        int[] unlockLevel = FormatManager.Instance.unlockFormatLevel;
        for (int i = 0; i < unlockLevel.Length; i++)
        {
            Transform sideParent = formatUnlockTextParent.GetChild(i);
            for (int j = 0; j < sideParent.childCount; j++)
            {
                Instantiate(formatUnlockText, sideParent.GetChild(j)).GetComponent<TextMesh>().text =
                    unlockLevel[i] + "关";
                Instantiate(formatUnlockText2, sideParent.GetChild(j));
            }
        }
    }

    public void UpdateUnlockTextGo()
    {
        int ruqinLevel = PlayerPrefs.GetInt("ruqinLevel", 1);
        int[] unlockLevel = FormatManager.Instance.unlockFormatLevel;
        Transform formatUnlockTextParent = GameObject.Find("Ruqin").transform.Find("Scene").Find("FormatUnlockText");
        for (int i = 0; i < formatUnlockTextParent.childCount; i++)
        {
            formatUnlockTextParent.GetChild(i).gameObject.SetActive(false);
        }
        // Hides every group, then shows group i + 1 where unlockLevel[i] < level <= unlockLevel[i
        // + 1]. With levels {1, 5, 10} and level 7 only group 2 shows; at level 10 or above none
        // do. On the last index the first test fails, so unlockLevel[i + 1] is never read there.
        if (ruqinLevel < unlockLevel[unlockLevel.Length - 1])
        {
            for (int i = 0; i < unlockLevel.Length; i++)
            {
                if (ruqinLevel > unlockLevel[i] && ruqinLevel <= unlockLevel[i + 1])
                {
                    formatUnlockTextParent.GetChild(i + 1).gameObject.SetActive(true);
                }
            }
        }
    }

    public void ShowUnlockText(bool show)
    {
        // Toggles the whole label group, while UpdateUnlockTextGo toggles only its children.
        GameObject.Find("Ruqin").transform.Find("Scene").Find("FormatUnlockText").gameObject.SetActive(show);
    }
}
