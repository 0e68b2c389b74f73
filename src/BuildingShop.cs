/*
 * Runs a shop panel that shows one building at a time from one of three sorted lists: the locked
 * list, the unlocked list and the orig list. Each entry has a spinning 3D preview the player can
 * drag, and the player can spend bux to unlock the focused entry. InitCategory builds the lists,
 * sets up the tabs and focuses an entry through SetDSO. SetDSO rebuilds the preview and then calls
 * UpdateLotInfo, which sets focusCost, before the button text and enabled state read that value.
 * Tab taps destroy this panel and ask Hud to open a fresh one for the chosen tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Linq;

public class BuildingShop : MonoBehaviour
{
    public GameObject modelPos;

    public TextMeshProUGUI buildingNameText;
    public TextMeshProUGUI buildingLevelText;
    public TextMeshProUGUI buildingStatsText;
    public TextMeshProUGUI keyCountText;
    public TextMeshProUGUI totalEarnBoostText;
    public Button upgradeButton;

    public Button UnlockedTabBtn;
    public Button LockedTabBtn;
    public Button OrigTabBtn;

    public Button LeftButton;
    public Button RightButton;
    public TextMeshProUGUI upgradeBtnText;
    public TextMeshProUGUI upgradeBtnTitle;

    /// <summary>
    /// Preview instance parented under modelPos. It stays null until the first SetDSO, and Update
    /// does nothing while it is null.
    /// </summary>
    private GameObject bmodel;
    /// <summary>
    /// focusDSO and focusCost are shared state: UpdateLotInfo sets focusCost, and the button text,
    /// the enabled check and UpgradeTapped all read it.
    /// </summary>
    private DSO focusDSO;
    private double focusCost;
    /// <summary>
    /// Chooses between the locked and unlocked lists. The orig tab is detected separately, by
    /// OrigTabBtn not being interactable.
    /// </summary>
    private bool lockedCat;
    /// <summary>
    /// Auto-spin flag. A grab on the model turns it off, and the next SetDSO turns it back on.
    /// </summary>
    private bool rotateModel = true;
    private List<DSO> lockedInfos;
    private List<DSO> unlockedInfos;
    private List<DSO> origInfos;

    private bool draggingModel;
    private Vector3 lastDragPoint;


	// Use this for initialization
	void Start ()
    {
        // UpdateLotInfo returns at once while focusDSO is null, so this only refreshes text if
        // InitCategory already ran.
        UpdateLotInfo();
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (bmodel == null)
        {
            return;
        }

        // On press, a drag starts only if the raycast hits a collider under bmodel. A raycast that
        // hits nothing leaves draggingModel as it was.
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.transform.gameObject != null)
                {
                    Debug.Log("GameObject tapped: " + hit.transform.gameObject.name);
                    if (hit.transform.IsChildOf(bmodel.transform))
                    {
                        Debug.Log("BMODEL TAPPED!");
                        rotateModel = false;
                        draggingModel = true;
                        lastDragPoint = Input.mousePosition;
                    }
                    else
                    {
                        draggingModel = false;
                    }
                }
                else
                {
                    draggingModel = false;
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (draggingModel)
            {
                // Horizontal pointer movement maps one pixel to one degree. Dragging 20 pixels
                // right turns the model 20 degrees the other way about the up axis.
                var delta = Input.mousePosition - lastDragPoint;
                bmodel.transform.Rotate(Vector3.up, -delta.x);
                lastDragPoint = Input.mousePosition;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            draggingModel = false;
        }

        // Idle spin of 3 degrees per second.
        if (rotateModel)
        {
            bmodel.transform.Rotate(Vector3.up, Time.deltaTime * 3f);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseTapped();
        }
    }

    public void InitCategory(bool locked, bool orig = false, DSO startInfo = null)
    {
        lockedInfos = BuildingDefs.BuildingInfoList(true);
        unlockedInfos = BuildingDefs.BuildingInfoList(false);
        origInfos = BuildingDefs.BuildingInfoList(false, true);

        // Sorted by ascending unlock cost, then by descending type. Entries without a "boost" key
        // cost 0 and so sort first.
        lockedInfos = lockedInfos.OrderBy(dict => UnlockCost(dict)).ThenByDescending(dict => dict["type"]).ToList();
        unlockedInfos = unlockedInfos.OrderBy(dict => UnlockCost(dict)).ThenByDescending(dict => dict["type"]).ToList();

        // The orig list sorts by the number before the first '-' in "lvl", so "3-7" sorts as 3.
        origInfos = origInfos.OrderBy(dict => int.Parse(dict["lvl"].ToString().Split('-')[0])).ThenByDescending(dict => dict["type"]).ToList();

        // If one list is empty, the other tab is forced, so that the [0] lookup below has an entry
        // to focus.
        if (lockedInfos.Count == 0)
        {
            locked = false;
        }
        else if (unlockedInfos.Count == 0)
        {
            locked = true;
        }

        upgradeButton.gameObject.SetActive(locked && !orig);
        // The active tab's label gets an underline tag and is made non-interactable. Every label
        // shows its list's count.
        UnlockedTabBtn.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = (!locked && !orig ? "<u>" : string.Empty) + "解锁（" + unlockedInfos.Count.ToString() + ")";
        LockedTabBtn.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = (!locked || orig ? string.Empty : "<u>") + "锁定（" + lockedInfos.Count.ToString() + ")";
        OrigTabBtn.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = (!orig ? string.Empty : "<u>") + "通常（" + origInfos.Count.ToString() + ")";
        UnlockedTabBtn.interactable = locked || orig;
        LockedTabBtn.interactable = !locked || orig;
        OrigTabBtn.interactable = !orig;

        lockedCat = locked;

        Color activeColor = RXColor.GetColorFromHex(0x333333 - 0);
        Color inactiveColor = RXColor.GetColorFromHex(0xAAAAAA - 0);
        LockedTabBtn.gameObject.GetComponentInChildren<Image>().color = (!locked || orig) ? inactiveColor : activeColor;
        UnlockedTabBtn.gameObject.GetComponentInChildren<Image>().color = (locked || orig) ? inactiveColor : activeColor;
        OrigTabBtn.gameObject.GetComponentInChildren<Image>().color = (!orig) ? inactiveColor : activeColor;

        // The first entry of the chosen list is focused first. If startInfo is given, SetDSO runs
        // a second time and replaces it.
        if (orig)
        {
            SetDSO(origInfos[0]);
        }
        else
        {
            SetDSO((!locked ? unlockedInfos : lockedInfos)[0]);
        }

        if (startInfo != null)
        {
            SetDSO(startInfo);
        }
    }

    /// <summary>
    /// A null entry is ignored and leaves the current focus and preview unchanged.
    /// </summary>
    public void SetDSO(DSO dso)
    {
        if (dso != null)
        {
            rotateModel = true;
            draggingModel = false;

            focusDSO = dso;
            Debug.Log("SetDSO: " + dso["name"]?.ToString());

            Color color = ZoneColors.TypeColor((ZoneType)dso["type"]);
            buildingNameText.transform.parent.gameObject.GetComponent<Image>().color = color;

            // Destroys the game object holding the first MeshRenderer under modelPos immediately,
            // rather than at frame end, before the new prefab is attached there.
            MeshRenderer mesh = modelPos.GetComponentInChildren<MeshRenderer>();
            if (mesh != null)
            {
                DestroyImmediate(mesh.gameObject);
            }

            string bfab = dso["fab"] as string;
            Debug.Log("bfabname: " + bfab);

            bmodel = Instantiate(Resources.Load("Prefabs/" + bfab)) as GameObject;

            // A BoxCollider is added on the first mesh and doubled in each axis, widening the area
            // that Update's raycast treats as the model.
            var box = bmodel.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<BoxCollider>();
            box.size = new Vector3(box.size.x * 2, box.size.y * 2, box.size.z * 2);

            // Moves every descendant, inactive ones included, to the UI layer.
            foreach (var t in bmodel.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = LayerMask.NameToLayer("UI");
            }

            bmodel.transform.SetParent(modelPos.transform, worldPositionStays: false);
            bmodel.transform.localPosition = Vector3.zero;
            bmodel.transform.Rotate(Vector3.up, -45f);
            // Scale is 32 divided by size: size 32 gives 1 and size 64 gives 0.5.
            int bsize = int.Parse(dso["size"].ToString());
            float scale = 32f / bsize;
            bmodel.transform.localScale = new Vector3(scale, scale, scale);
            bmodel.GetComponentInChildren<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            buildingNameText.text =  "<b>" + dso["name"]?.ToString();

            // A fab matching the "sbsalefab" preference gets a label suffix here. UpdateLotInfo
            // applies the matching 25% price cut.
            if ((string)focusDSO["fab"] == PlayerPrefs.GetString("sbsalefab", string.Empty))
            {
                buildingNameText.text += "（折扣25%！）";
            }

            List<DSO> bi = (!lockedCat ? unlockedInfos : lockedInfos);
            if (!OrigTabBtn.interactable)
            {
                bi = origInfos;
            }

            // Shows the entry's 1-based position in the list being browsed, e.g. "3 / 12".
            buildingLevelText.text = (bi.IndexOf(dso) + 1).ToString() + " / " + bi.Count.ToString();

            // UpdateLotInfo must run first, because it sets the focusCost that the next two calls
            // read.
            UpdateLotInfo();
            SetUpgradeBtnText();
            CheckUpgradeBtnEnabled();
        }
    }

    /// <summary>
    /// Only entries with "boost" cost anything. The cost is boost^1.25 truncated, times 4 when size
    /// exceeds 32, then rounded down to a multiple of 25. Boost 100 gives 316 (300 after rounding)
    /// at size 32, and 1264 (1250 after rounding) at size 64.
    /// </summary>
    public int UnlockCost(DSO specialInfo)
    {
        int cost = 0;
        if (specialInfo.ContainsKey("boost"))
        {
            int size = (int)specialInfo["size"] <= 32 ? 1 : 4;
            cost = (int)Mathf.Pow((int)specialInfo["boost"], 1.25f) * size;
            cost -= cost % 25;
        }

        return cost;
    }

    void UpdateLotInfo()
    {
        if (focusDSO == null)
        {
            return;
        }

        // Takes the text before '-' in "lvl", e.g. "4" from "4-9".
        string minLvl = (focusDSO["lvl"] as string).Split('-')[0];

        string desc = "<color=#555555>区块:</color> " + ZoneTypeDesc.get((ZoneType)focusDSO["type"]);
        if (focusDSO.ContainsKey("boost"))
        {
            int boost = (int)focusDSO["boost"];
            // The sale price is the truncated cost times 0.75, so 300 becomes 225.
            focusCost = UnlockCost(focusDSO);
            if ((string)focusDSO["fab"] == PlayerPrefs.GetString("sbsalefab", string.Empty))
            {
                focusCost = (int)focusCost * 0.75;
            }

            desc += "\n<color=#555555>区块收入加成：</color><color=#008331FF> +" + boost.ToString("n0") + "%</color>\n<size=-8><color=#555555>特殊建筑独一无二收入比普通建筑更多。 自动锁定为历史建筑。";
        }

        // An explicit "cost" overrides the boost-based price, including a sale price. With neither
        // "cost" nor "boost", the cost is the minimum level times 10, so "4-9" costs 40.
        if (focusDSO.ContainsKey("cost"))
        {
            focusCost = (int)focusDSO["cost"];
        }
        else if (!focusDSO.ContainsKey("boost"))
        {
            focusCost = (double.Parse(minLvl) * 5d) * 2;
        }

        buildingStatsText.text = desc;

        keyCountText.text = "<sprite=5>" + Player.keys.ToString("n0");
        // The earnings boost shown is keysSpent rounded to a whole percent.
        int boostPct = Mathf.RoundToInt((float)Player.keysSpent);
        totalEarnBoostText.text = "游戏收入\n加成： <b><color=#008331FF>+" + boostPct.ToString() + "%";
    }

    /// <summary>
    /// Steps through the list being browsed and wraps at both ends. With 5 entries, index 4 plus 1
    /// goes to 0, and index 0 minus 1 goes to 4. If the focus is not in the list, IndexOf gives -1,
    /// so right goes to 0 and left wraps to the last entry.
    /// </summary>
    void NextBuilding(int dir)
    {
        List<DSO> bi = (!lockedCat ? unlockedInfos : lockedInfos);
        if (!OrigTabBtn.interactable)
        {
            bi = origInfos;
        }

        int i = bi.IndexOf(focusDSO) + dir;
        if (i < 0)
        {
            i = bi.Count - 1;
        }
        else if (i > bi.Count - 1)
        {
            i = 0;
        }
        NBSoundManager.PlaySound("woosh");
        SetDSO(bi[i]);
    }

    public void LeftTapped()
    {
        NextBuilding(-1);
    }

    public void RightTapped()
    {
        NextBuilding(1);
    }

    /// <summary>
    /// Each tab closes this panel without the main menu and reopens the shop with the (locked,
    /// orig) flags for that tab.
    /// </summary>
    public void UnlockedTabTapped()
    {
        Debug.Log("UnlockedTabTapped");
        CloseTapped(showMainMenu: false);
        Hud.ShowBuildingShop(false, false, null);
    }

    public void LockedTabTapped()
    {
        Debug.Log("LockedTabTapped");
        CloseTapped(showMainMenu: false);
        Hud.ShowBuildingShop(true, false, null);
    }

    public void OrigTabTapped()
    {
        Debug.Log("OrigTabTapped");
        CloseTapped(showMainMenu: false);
        Hud.ShowBuildingShop(false, true, null);
    }

    void SetUpgradeBtnText()
    {
        // The title depends only on whether the player already owns this fab.
        upgradeBtnTitle.text = !Player.buildings.ContainsKey(focusDSO["fab"] as string) ? "解锁" : "已解锁！";
        upgradeBtnText.text = "<sprite=2>" + focusCost.ToString("n0");
    }

    void CheckUpgradeBtnEnabled()
    {
        // Enabled only when the fab is unowned and rounded bux is at least rounded cost. Bux of
        // 224.6 rounds to 225, which matches a cost of 225.
        upgradeButton.interactable = !Player.buildings.ContainsKey(focusDSO["fab"] as string) && System.Math.Round(Player.bux) >= System.Math.Round(focusCost);
    }

    /// <summary>
    /// The ownership check prevents charging twice. The display refresh and the save run even when
    /// nothing was bought.
    /// </summary>
    public void UpgradeTapped()
    {
        if (!Player.buildings.ContainsKey(focusDSO["fab"] as string))
        {
            Player.buildings.Add(focusDSO["fab"] as string, 1);
            Player.bux -= focusCost;
        }
        NBSoundManager.PlaySound("建筑");
        UpdateLotInfo();
        SetUpgradeBtnText();
        CheckUpgradeBtnEnabled();
        Player.Save();
    }

    public void CloseTapped()
    {
        CloseTapped(true);
    }

    /// <summary>
    /// Clears Hud's current menu, shows its buttons again and destroys this panel.
    /// </summary>
    public void CloseTapped(bool showMainMenu)
    {
        Debug.Log("CloseTapped()");
        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);
        GameObject.Destroy(gameObject);
    }
}
