/*
 * Drives a popup that shows one city lot. SetLot loads the lot's building prefab into the modelPos
 * slot, sizes and tints it, and fills the name, level and stats labels; it must run before Start,
 * which already reads the focused lot. Each frame, Update handles drag-to-rotate on the model,
 * refreshes the earnings and demand text, and re-checks whether the buy or upgrade buttons are
 * affordable. Empty lots show three zone purchase buttons that lead to BuildNewZone, while built
 * lots show the bux upgrade and the historical toggle. Closing goes through CloseTapped, which is
 * also reached from Escape and after a zone purchase.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class BuildingFocus : MonoBehaviour
{
    public GameObject modelPos;
    public TextMeshProUGUI buildingNameText;
    public TextMeshProUGUI buildingLevelText;
    public TextMeshProUGUI buildingStatsText;

    public Button residentialButton;
    public Button serviceButton;
    public Button businessButton;
    public Button buxUpgradeButton;
    public TextMeshProUGUI businessBtnText;
    public TextMeshProUGUI businessBtnTitle;
    public TextMeshProUGUI histBtnTxt;
    public TextMeshProUGUI residentialBtnText;
    public TextMeshProUGUI serviceBtnText;
    public TextMeshProUGUI buxUpgradePrice;
    public TextMeshProUGUI resPercentText;
    public TextMeshProUGUI busPercentText;
    public TextMeshProUGUI servPercentText;
    public Image investImage;

    public GameObject shareButtonGO;

    /// <summary>
    /// Building prefab instance shown in the popup; created by SetLot and destroyed first by
    /// BuxUpgradeTapped before SetLot makes a new one.
    /// </summary>
    GameObject bmodel;
    Lot focusLot;    
    /// <summary>
    /// Auto-spin flag; the first tap on the model clears it and nothing sets it back, so spin stays
    /// off for the rest of this popup.
    /// </summary>
    bool rotateModel = true;
    bool draggingModel;
    Vector3 lastDragPoint;

    int buxUpgradeCost = 1;

    Texture2D pendingScreenshot;

    void Start()
    {
        UpdateLotInfo();
    }

    void Update()
    {
        // Special lots get neither tap-drag rotation nor auto-spin, matching the check on the
        // auto-spin branch below.
        if (!focusLot.IsSpecial())
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject != null)
                    {
                        Debug.Log("GameObject tapped: " + hit.transform.gameObject.name);
                        // Only a hit on the model, through the enlarged BoxCollider that SetLot
                        // adds, starts a drag; a hit anywhere else ends one.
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
                    // Horizontal pointer movement maps one pixel to one degree around the vertical
                    // axis, negated: moving 15 pixels right gives Rotate(up, -15).
                    Vector3 dragDiff = (Input.mousePosition - lastDragPoint);
                    float rot = -dragDiff.x;
                    bmodel.transform.Rotate(Vector3.up, rot);

                    lastDragPoint = Input.mousePosition;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                draggingModel = false;
            }

        }

        if (rotateModel && bmodel != null && !focusLot.IsSpecial())
        {
            // Auto-spin runs at 3 degrees per second of frame time.
            bmodel.transform.Rotate(Vector3.up, Time.deltaTime * 3f);
        }

        // Labels and button states are rebuilt every frame, so earnings, demand and affordability
        // follow live values.
        UpdateLotInfo();
        CheckUpgradeBtnEnabled();

        if (Input.GetKeyDown(KeyCode.Escape))
            CloseTapped();
    }

    public void SetLot(Lot lot)
    {
        focusLot = lot;

        Debug.Log("rawLotLvl: " + lot.rawLotLvl);

        // Upgrade
        {
            // Lots of size 32 or less pay 1 bux per tier and larger lots pay 4, and integer
            // division adds a tier every 10 levels: size 32 at level 25 costs 1 × (2 + 1) = 3, and
            // size 64 at level 9 costs 4 × (0 + 1) = 4.
            buxUpgradeCost = (focusLot.lotSize <= 32 ? 1 : 4) * (((focusLot.lotLvl) / 10) + 1);            
        }

        // Type                                          
        Color lotColor = lot.IsEmpty() ? RXUtils.GetColorFromHex(0x333333) : ZoneColors.TypeColor(lot.type);
        // Tints the panel behind the name label with the zone colour, or with a fixed colour when
        // the lot is empty.
        buildingNameText.transform.parent.gameObject.GetComponent<Image>().color = lotColor;
        
        string bfabname = lot.IsEmpty() ? "Empty" : lot.buildingInfo["fab"] as string;
        Debug.Log("bfabname: " + bfabname);

        // Model
        string fabPath;

        if (lot.IsEmpty())
        {
            // Every empty lot uses one shared prefab and cannot be shared, so the share button is
            // hidden.
            fabPath = "Prefabs/32xempty";           
            bmodel = Instantiate(Resources.Load(fabPath)) as GameObject;

            shareButtonGO.SetActive(false);
        }
        else
        {
            fabPath = "Prefabs/" + bfabname;            
            bmodel = Instantiate(Resources.Load(fabPath)) as GameObject;
        }
        bmodel.GetComponentInChildren<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        // The collider goes on the first mesh's object so the raycast in Update can detect taps on
        // the model. Its height is read before the size is doubled, so doubling only enlarges the
        // tap target and leaves the scale below unchanged.
        BoxCollider boxy = bmodel.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<BoxCollider>();
        float bsizeY = boxy.size.y;
        boxy.size = new Vector3(boxy.size.x * 2f, boxy.size.y * 2f, boxy.size.z * 2f);

        foreach (Transform trans in bmodel.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("UI");            
        }

        bmodel.transform.SetParent(modelPos.transform, false);
        bmodel.transform.localPosition = Vector3.zero;
        bmodel.transform.Rotate(Vector3.up, -45f);
        // 32 is our "standard" lot size for viewing model
        float bscale = 32f / (bsizeY > lot.lotSize ? lot.lotSize : bsizeY);

        // bscale divides 32 by the smaller of the unscaled collider height and the lot size, so a
        // height of 16 on a size-32 lot gives 2. Empty lots larger than 32 keep their prefab's own
        // scale instead.
        if (focusLot.IsEmpty() && focusLot.lotSize > 32)
        {
            bscale = 1f;
        }

        bmodel.transform.localScale = new Vector3(bscale, bscale, bscale);                

        // Text
        string bname = lot.IsEmpty() ? (lot.lotSize <= 32 ? "空闲小型" : "空闲大型") + "Lot" : lot.buildingInfo["name"] as string;
        // A building whose prefab key is in Player.buildings gets a marker appended to its name.
        if (!lot.IsEmpty() && Player.buildings.ContainsKey((string)lot.buildingInfo["fab"]))
            bname += "（特殊）";

        buildingNameText.text = bname;
        buildingLevelText.text = lot.IsEmpty() ? "特价" : "等级" + lot.lotLvl.ToString("n0");

        if (!lot.IsEmpty())
        {
            if (lot.type == ZoneType.Residential)
                NBSoundManager.PlaySound("居住");
            else if (lot.type == ZoneType.Business)
                NBSoundManager.PlaySound("商业");
            else if (lot.type == ZoneType.Service)
                NBSoundManager.PlaySound("服务");
            else if (lot.type == ZoneType.Bank)
                NBSoundManager.PlaySound("银行");
            else if (lot.type == ZoneType.Power)
                NBSoundManager.PlaySound("电力");
        }

        // Fills the stats and button labels at once instead of waiting for the next Update.
        UpdateLotInfo();

        if (lot.type == ZoneType.Residential)
        {
            Debug.Log("居住区加成：" + UpgradeDefs.GetVar(UpgradeVar.ResEarnMult));
        }
        else if (lot.type == ZoneType.Business)
        {
            Debug.Log("商业区加成：" + UpgradeDefs.GetVar(UpgradeVar.BusEarnMult));
        }
        else if (lot.type == ZoneType.Service)
        {
            Debug.Log("服务区加成：" + UpgradeDefs.GetVar(UpgradeVar.ServEarnMult));
        }
    }

    /// <summary>
    /// Empty lots show the three zone buttons and hide the upgrade and historical controls. Built
    /// lots get a readout of earnings, demand, boost and points. Both cases end by refreshing the
    /// button captions.
    /// </summary>
    void UpdateLotInfo()
    {
        if (focusLot.IsEmpty())
        {
            buildingStatsText.text = "购买此区块发展你的城市！";

            businessButton.gameObject.SetActive(true);
            residentialButton.gameObject.SetActive(true);
            serviceButton.gameObject.SetActive(true);

            histBtnTxt.transform.parent.gameObject.SetActive(false);
            buxUpgradeButton.gameObject.SetActive(false);

            CheckUpgradeBtnEnabled();
        }
        else
        {
            // Per-second earnings are multiplied by Time.timeScale so the figure follows the
            // current game speed.
            string revStr = "<color=#555555>利润:</color> " + Hud.PreSufStr ((focusLot.EarningsForSeconds(1f)) * Time.timeScale) + "<color=#555555>" + Hud.NumSuffix((focusLot.EarningsForSeconds(1f)) * Time.timeScale, false) + "/秒</color>";
            // The demand category is scaled by -10 into an income percentage: category -2 shows
            // (+20% …), category 1 shows (-10% …) with the minus sign coming from ToString, and 0
            // adds nothing.
            int demPercent = -10 * City.DemandCatForZone(focusLot.type);
            revStr += "\n<color=#555555>需求:</color> " + City.DemandStringForZone(focusLot.type);
            if (demPercent != 0)
                revStr += " (" + (demPercent <= 0 ? string.Empty : "+") + demPercent.ToString() + "% 收入)";
            if (focusLot.buildingInfo.ContainsKey("boost"))
                revStr += "\n<color=#555555>特别加成：</color><color=#008331FF> +" + ((int)focusLot.buildingInfo["boost"]).ToString("n0") + "%</color>";
            if (focusLot.buildingInfo.ContainsKey("dp"))
            {
                // A tick is 100 ns, so the long integer division by 1,000,000 gives whole tenths
                // of a second since construction. For example, 100 s gives 1000, times level 5
                // gives 5000, and dividing by 1000 gives 5 points.
                double points = (DateTime.Now.Ticks - focusLot.constructTime.Ticks) / 1000000;
                points *= focusLot.lotLvl;
                points /= 1000.0;
                revStr += "\n<color=#555555>" + focusLot.buildingInfo["dp"] + ":</color> " + Hud.PreSufStr(points) + Hud.NumSuffix(points, true);
            }
            buildingStatsText.text = revStr;

            RefreshHistorical();
        }

        SetUpgradeBtnText();        
    }

    /// <summary>
    /// For empty lots this writes the purchase price, the demand caption for each zone and each
    /// zone's share of city buildings, floored to a whole percent (0.337 shows 33%). For built lots
    /// it writes only the bux upgrade price.
    /// </summary>
    void SetUpgradeBtnText()
    {
        if (focusLot.IsEmpty())
        {
            double cost = City.LotPurchasePrice(focusLot);
            businessBtnTitle.text = "购买 & 规划区块\n<sprite=1><color=#000000>" + Hud.PreSufStr(cost) + Hud.NumSuffix(cost, false);

            residentialBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Residential) + ">" + City.DemandStringForZone(ZoneType.Residential) + " 需求";
            businessBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Business) + ">" + City.DemandStringForZone(ZoneType.Business) + " 需求";
            serviceBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Service) + ">" + City.DemandStringForZone(ZoneType.Service) + " 需求";

            resPercentText.text = "<b>居住</b>\n" + Mathf.FloorToInt(City.instance.percentRes * 100f).ToString() + "% 城市建筑";
            busPercentText.text = "<b>商业</b>\n" + Mathf.FloorToInt(City.instance.percentBus * 100f).ToString() + "% 城市建筑";
            servPercentText.text = "<b>服务</b>\n" + Mathf.FloorToInt(City.instance.percentServ * 100f).ToString() + "% 城市建筑";
        }
        else
        {            
            buxUpgradePrice.text = "<sprite=2>" + buxUpgradeCost.ToString("n0");
        }
    }

    /// <summary>
    /// All three zone buttons share one purchase price, so they enable together, and their captions
    /// drop to half alpha when the price is out of reach.
    /// </summary>
    void CheckUpgradeBtnEnabled()
    {
        if (focusLot.IsEmpty())
        {
            businessButton.interactable = Player.coins >= City.LotPurchasePrice(focusLot);
            residentialButton.interactable = serviceButton.interactable = businessButton.interactable;
            float alpha = businessButton.interactable ? 1 : 0.5f;
            serviceBtnText.alpha = residentialBtnText.alpha = businessBtnText.alpha = alpha;
        }
        else
        {
            // The balance is rounded before the comparison, so 2.6 bux enables a cost of 3.
            // Math.Round's default midpoint-to-even rule sends 2.5 to 2.
            buxUpgradeButton.interactable = Math.Round(Player.bux) >= buxUpgradeCost;            
        }
    }

    /// <summary>
    /// Charges the bux, upgrades the lot, then rebuilds the view. The old model is destroyed
    /// immediately, so the new instance from SetLot and the cost recomputed at the new level
    /// replace it within the same frame.
    /// </summary>
    public void BuxUpgradeTapped()
    {        
        Player.bux -= buxUpgradeCost;

        City.instance.DoBuildingUpgrade(true, focusLot, true);
        DestroyImmediate(bmodel);
        SetLot(focusLot);
    }

    void RefreshHistorical()
    {
        if (focusLot.IsEmpty())
        {
            histBtnTxt.transform.parent.gameObject.SetActive(false);
            return;
        }

        // Sprite 3 marks a lot that is not historical and sprite 4 a lot that is.
        histBtnTxt.text = "  <sprite=" + (!focusLot.historical ? "3" : "4") + "><b>历史建筑</b>\n<size=-10><color=#666666>锁定为当前建筑";
    }

    public void HistoricalTapped()
    {
        Debug.Log("HistoricalTapped()");

        focusLot.historical = !focusLot.historical;

        RefreshHistorical();
    }

    public void BuildResidentialTapped()
    {
        if (CheckPower())
            BuildNewZone(ZoneType.Residential);
    }

    public void BuildServiceTapped()
    {
        if (CheckPower())
            BuildNewZone(ZoneType.Service);
    }

    public void BuildBusinessTapped()
    {
        if (CheckPower())
            BuildNewZone(ZoneType.Business);
    }

    bool CheckPower()
    {
        return true;
    }

    void BuildNewZone(ZoneType ztype)
    {
        // The price is charged before the lot is rezoned, so LotPurchasePrice gets the lot as it
        // was when the buttons were enabled.
        Player.coins -= City.LotPurchasePrice(focusLot);

        focusLot.type = ztype;
        focusLot.lotLvl = 2;
        City.instance.totalLotLvls++;
        City.instance.DoBuildingUpgrade(true, focusLot, false);
        // The level is set to 2 again after DoBuildingUpgrade, so the new building starts at level
        // 2 whatever that call leaves.
        focusLot.lotLvl = 2;
                
        if (MissionDefs.CurMissionType() == MissionType.BuyLand)
            MissionDefs.SetProgress(1.0);        

        City.CalculateZoneDemands();

        // popLimits is indexed by city level minus one, so city level 1 uses popLimits[0].
        if (City.instance.GetPopulation() >= City.popLimits[Player.cityLvl - 1])
            NBSoundManager.PlaySound("cheer");
        
        CloseTapped();
    }

    void HandlePowerLimitDlg(int bindex, DlgStub stub)
    {
        CloseTapped();
        Hud.ShowBuildingFocus(City.instance.powerLot);
    }

    public void ShareTapped()
    {
        pendingScreenshot = null;
        TouchCamera.StartScreenshot(onScreenTaken, onScreenComplete, false);        

    }

    void onScreenTaken()
    {
    }

    void onScreenComplete(Texture2D tex)
    {
        Debug.Log("onScreenComplete: " + tex.width.ToString() + "," + tex.height.ToString());

        if (Application.isEditor)
        {
            byte[] bytes = tex.EncodeToPNG();

            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // Slashes and colons in the date and time text become dashes so the result can be used
            // as a file name.
            string fileName = System.DateTime.Now.ToShortDateString().Replace('/', '-') + "_" + System.DateTime.Now.ToLongTimeString().Replace(':', '-');

            string screenPath = System.IO.Path.Combine(documentsPath, "BitCity_" + fileName + ".png");

            Debug.Log("screenPath: " + screenPath);

            System.IO.FileStream file = System.IO.File.Open(screenPath, System.IO.FileMode.Create);
            System.IO.BinaryWriter binary = new System.IO.BinaryWriter(file);
            binary.Write(bytes);
            file.Close();
        }
        else
        {
            // Outside the editor, the capture is kept in pendingScreenshot and passed to the share
            // manager with a caption that names the building.
            pendingScreenshot = tex;
            NBShareManager.Share("看看我的" + (string)focusLot.buildingInfo["name"] + " 尽在城市改造王！", tex);
        }
    }

    public void CloseTapped()
    {
        Debug.Log("CloseTapped()");

        // The HUD's menu slot is cleared and its buttons restored before the popup destroys
        // itself.
        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);
        Destroy(this.gameObject);        
    }

}
