/*
 * Fills a scrolling list with upgrade rows from UpgradeDefs.items, in either the normal or the
 * epic mode. Populate creates item and spacer prefabs under ContentGO and sizes ContentGO to their
 * total height. Update refreshes the currency and count labels and the attention effects every
 * frame. Buttons and tabs hand off to Hud, and closing moves the tutorial on from step 3 once
 * upgradeMade is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class UpgradeList : MonoBehaviour {

    public GameObject ContentGO;
    public TextMeshProUGUI PigLbl, specialLbl, gameTabLbl;
    public Image pigImage, specialImage;
    private int fcount = 0;
    private bool isEpic = false;
    /// <summary>
    /// Static, so it is shared by every list and is read when the list closes.
    /// </summary>
    public static bool upgradeMade = false;
        
	// Use this for initialization
	void Start () {
        
	}

     public void Populate(bool epic = false)
    {
        
        isEpic = epic;
        bool inEpic = false;
        // Removes only the first UListItem found under ContentGO.
        DestroyImmediate(ContentGO.GetComponentInChildren<UListItem>().gameObject);
        Object ufab = Resources.Load("Prefabs/UListItemFab");
        Object spacefab = Resources.Load("Prefabs/UListSpacerFab");
        GameObject row = null;
        float hght = 0;
        int lastT = 0;
        for (int i = 0; i < UpgradeDefs.items.Count; i++)
        {
            DSO upd = UpgradeDefs.items[i];
            // Skips the item with id "edtamt" while Player.infinite is set.
            if (!upd.ContainsKey("id") || (string)upd["id"] != "edtamt" || !Player.infinite)
            {
                // first see if this is an item where t == 0
                if (upd.ContainsKey("t") && (int)upd["t"] == 0)
                {
                    // Stays true from the first item with t == 0 onward, splitting the items into
                    // a normal section before it and an epic section from it.
                    inEpic = true;
                }
                // In normal mode the loop stops at the first t == 0 item. In epic mode every item
                // before it is skipped.
                if ((isEpic == false) || inEpic)
                {
                    if (isEpic == false && inEpic)
                    {
                        break;
                    }
                    // only look at epic or global items
                    if (upd.ContainsKey("id"))
                    {
                        // Entries with an id become upgrade rows. Entries without one become
                        // spacers labelled by the tier of the row before them.
                        row = Instantiate(ufab) as GameObject;
                        row.GetComponent<UListItem>().Populate(upd);
                        lastT = (int)upd["t"];
                    }
                    else
                    {
                        row = Instantiate(spacefab) as GameObject;
                        TextMeshProUGUI txt = row.GetComponentInChildren<TextMeshProUGUI>();
                        // Reads the previous item, so a spacer must never come first.
                        int t = (int)UpgradeDefs.items[i - 1]["t"];
                        int popLimit = (int)City.popLimits[t];
                        if (lastT == 0)
                        {
                            txt.text = "";
                        } else if (lastT + 1 > ((Player.cityLvl - 1 ) % 8 ) + 1) // is this item for a different world
                        {
                            txt.text = " <b>需要进入第" + (((City.WorldNum() * 8) + lastT + 1).ToString()) + "个城市</b>";
                        }
                        else
                        {
                            txt.text = "<b>完成上一级的2/4后开启第" + (lastT + 1).ToString() + "级</b>";
                        }
                    }
                    row.transform.SetParent(ContentGO.transform, false);
                    // Each row adds its height plus one spacing.
                    hght += row.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;
                }
            }
        }

        // One spacing is taken off because n rows have only n-1 gaps. Three 100-high rows with
        // spacing 10 give 330-10=320.
        ContentGO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, hght - ContentGO.GetComponent<VerticalLayoutGroup>().spacing);
    }

    public void HandlePigButton()
    {
        CloseTapped();
        Hud.ShowIAPShop();
    }

    public void HandleSpecialBldButton()
    {
        CloseTapped();
        Hud.ShowBuildingShop(true, false);

    }

    // Update is called once per frame
    void Update () {
        PigLbl.text = "<sprite=2>" + Hud.PreSufStr(Player.pig) + Hud.NumSuffix(Player.pig);
        specialLbl.text = "特殊的: " + Player.buildings.Count.ToString();
        // The epic count is refreshed on the first frame and then every 30th frame.
        if (fcount == 0 || (fcount % 30) == 0)
        {
            gameTabLbl.text = "<sprite=2>游戏 (" + UpgradeDefs.RemainEpicCount() + ")";
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseTapped();
        }
        NBUtils.Attract(specialImage.gameObject, false, 1);
        // The pig image is highlighted only at 2000 pig or more.
        if (Player.pig >= 2000)
        {
            NBUtils.Attract(pigImage.gameObject, false, 0);
        }
        else {
            NBUtils.UnAttract(pigImage.gameObject);
        }
        fcount++;
    }

    public void HandleEpicTab()
    {
        Debug.Log("HandleEpicTab!");
        // Only reloads as epic when the list is not already in epic mode. HandleCityTab does the
        // opposite.
        if (!isEpic)
        {
            Hud.ShowEpicUpgradeList();
        }
    }

    public void HandleCityTab()
    {
        Debug.Log("HandleCityTab!");
        if (isEpic)
        {
            Hud.ShowUpgradeList(true);
        }
    }

    public void CloseTapped()
    {

        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);
        gameObject.SetActive(false);
        // The tutorial moves past step 3 only if an upgrade was bought while the list was open.
        if (Player.tutStep == 3 && upgradeMade)
        {
            Player.tutStep++;
            Hud.ShowCurrentTutStep();
        }
    }
    
}
