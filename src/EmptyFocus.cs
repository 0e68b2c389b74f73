/*
 * Drives the focus panel for a lot. For an empty lot it shows the purchase price, zone demand and
 * city zone shares, and Update re-checks every frame whether the player can afford the buy
 * buttons. A single buy deducts the price and builds the chosen zone on this lot. A bulk buy
 * builds the cached affordable count on the nearest empty lots of the same size, giving each one
 * to the zone with the least existing worth. SetLot must run before Start, since Start and Update
 * both read focusLot.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EmptyFocus : MonoBehaviour {

    public TextMeshProUGUI buildingNameText;
    public TextMeshProUGUI buildingLevelText;
    public TextMeshProUGUI buildingStatsText;

    public Button residentialButton;
    public Button serviceButton;
    public Button businessButton;
    public Button bulkButton;

    public TextMeshProUGUI bulkBtnText;
    public TextMeshProUGUI bulkBtnTitle;

    public TextMeshProUGUI businessBtnText;
    public TextMeshProUGUI businessBtnTitle;
    public TextMeshProUGUI residentialBtnText;
    public TextMeshProUGUI serviceBtnText;

    public TextMeshProUGUI resPercentText;
    public TextMeshProUGUI busPercentText;
    public TextMeshProUGUI servPercentText;

    private Lot focusLot;

	/// <summary>
	/// Refreshed every frame by UpdateBulkCount; BulkButtonTapped spends these cached values.
	/// </summary>
	private int bulkLotCount;
	private double bulkLotCost;

    void Start () {
        UpdateLotInfo();
    }
	
    void Update () {
        CheckUpgradeBtnEnabled();
		UpdateBulkCount();

		if (Input.GetKeyDown(KeyCode.Escape))
    	{
	        CloseTapped();
    	}
    }
    
    public void SetLot(Lot lot)
    {
        focusLot = lot;
        Debug.Log("rawLotLvl: " + lot.rawLotLvl);

        Color hdrBkg = !lot.IsEmpty() ? ZoneColors.TypeColor(lot.type) : RXUtils.GetColorFromHex(0x333333);

        buildingNameText.transform.parent.gameObject.GetComponent<Image>().color = hdrBkg;

        // An empty lot is named by its size: 32 or less is small, anything larger is big.
        string name = !lot.IsEmpty() ? lot.buildingInfo["name"] as string : (lot.lotSize <= 32 ? "空闲小型" : "空闲大型") + "场地" ;
        // The suffix is added when Player.buildings holds the lot's "fab" key.
        if (!lot.IsEmpty() && Player.buildings.ContainsKey((string)lot.buildingInfo["fab"]))
            name += "（特殊）";

        buildingNameText.text = name;

        if (lot.IsEmpty())
        {
            buildingLevelText.text = "特价";
        }
        else 
        {
            buildingLevelText.text = "等级" + lot.lotLvl.ToString("n0");
        }

		if(!lot.IsEmpty())
		{
			if(lot.type == ZoneType.Residential)
			{
				NBSoundManager.PlaySound("居住");
			}
			else if(lot.type == ZoneType.Business)
			{
				NBSoundManager.PlaySound("商业");
			}
			else if(lot.type == ZoneType.Service)
			{
				NBSoundManager.PlaySound("服务");
			}
			else if(lot.type == ZoneType.Bank)
			{
				NBSoundManager.PlaySound("银行");
			}
			else if(lot.type == ZoneType.Power)
			{
				NBSoundManager.PlaySound("电力");
			}
		}

        UpdateLotInfo();
        UpdateBulkCount();

        // Each branch only logs the zone multiplier; nothing follows them.
        if(lot.type == ZoneType.Residential)
		{
			Debug.Log("居住区加成：" + UpgradeDefs.GetVar(UpgradeVar.ResEarnMult));
			return;
		}
		if(lot.type == ZoneType.Business)
		{
			Debug.Log("商业区加成：" + UpgradeDefs.GetVar(UpgradeVar.BusEarnMult));
			return;
		}
		if(lot.type == ZoneType.Service)
		{
			Debug.Log("服务区加成：" + UpgradeDefs.GetVar(UpgradeVar.ServEarnMult));
			return;
		}
    }

    private void UpdateLotInfo()
    {
        // Only empty lots show the buy buttons; built lots leave them as they are.
        if (focusLot.IsEmpty())
        {
            buildingStatsText.text = "购买此区块发展你的城市！";
            businessButton.gameObject.SetActive(true);
            residentialButton.gameObject.SetActive(true);
            serviceButton.gameObject.SetActive(true);

            CheckUpgradeBtnEnabled();
        }

        SetUpgradeBtnText();
    }
    
    private void SetUpgradeBtnText()
    {
        if (focusLot.IsEmpty())
        {
            double price = City.LotPurchasePrice(focusLot);
            businessBtnTitle.text = "购买 & 规划区块\n<sprite=1><color=#000000>" + Hud.PreSufStr(price) +
                                    Hud.NumSuffix(price, false);
            residentialBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Residential) + ">" + City.DemandStringForZone(ZoneType.Residential) + " 需求";
            businessBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Business) + ">" + City.DemandStringForZone(ZoneType.Business) + " 需求";
            serviceBtnText.text = "<b><color=" + City.DemandColorForZone(ZoneType.Service) + ">" + City.DemandStringForZone(ZoneType.Service) + " 需求";

            // Shares are floored, so 0.376 shows as 37%.
            resPercentText.text = "<b>居住</b>\n" + Mathf.FloorToInt(City.instance.percentRes * 100.0f) + "% 城市建筑";
            busPercentText.text = "<b>商业</b>\n" + Mathf.FloorToInt(City.instance.percentBus * 100.0f) + "% 城市建筑";
            servPercentText.text = "<b>服务</b>\n" + Mathf.FloorToInt(City.instance.percentServ * 100.0f) +
                                      "% 城市建筑";
        }
    }
    
    private void CheckUpgradeBtnEnabled()
    {
        if (focusLot.IsEmpty())
        {
            // All three buttons share one price, so they are enabled or dimmed together.
            businessButton.interactable = Player.coins >= City.LotPurchasePrice(focusLot);
            residentialButton.interactable = serviceButton.interactable = businessButton.interactable;

            float alpha = !businessButton.interactable ? 0.5f : 1.0f;
            serviceBtnText.alpha = residentialBtnText.alpha = businessBtnText.alpha = alpha;
        }
    }
    
    public void BuildResidentialTapped()
    {
        if (CheckPower())
        {
            BuildSingleNewZone(ZoneType.Residential);
        }
    }
    
    public void BuildServiceTapped()
    {
        if (CheckPower())
        {
            BuildSingleNewZone(ZoneType.Service);
        }
    }
    
    public void BuildBusinessTapped()
    {
        if (CheckPower())
        {
            BuildSingleNewZone(ZoneType.Business);
        }
    }

    private void UpdateBulkCount()
	{
		// While Player.tutStep is zero or more, bulk buying is hidden.
		if(Player.tutStep >= 0)
		{
			bulkButton.gameObject.SetActive(false);
			return;
		}
		bulkButton.gameObject.SetActive(true);
		
		DSO affordable = City.AffordableLotsForSize(focusLot);
		// The casts need the dictionary to hold an int count and a double cost; any other boxed
		// type throws.
		bulkLotCount = (int)affordable["count"];
		bulkLotCost = (double)affordable["cost"];
		
		bulkBtnTitle.text = "批量购买&规划区块\n<sprite=1><color=#000000>" + Hud.PreSufStr(bulkLotCost) + Hud.NumSuffix(bulkLotCost,false);
		bulkBtnText.text = "购买&自动规划" + bulkLotCount + " " + (focusLot.lotSize <= 32 ? "小型" : "大型") + " 区块";
		bulkButton.interactable = bulkLotCount > 0;
		bulkBtnText.alpha = !bulkButton.interactable ? 0.5f : 1.0f;
	}

    public void BulkButtonTapped()
	{
		if(bulkLotCount <= 0)
			return;
		
		int lotsLeft = bulkLotCount;
		
		float resWorth = 0;
		float busWorth = 0;
		float servWorth = 0;
		
		float bonus = 0;
		
		List<DSO> affordableEmptyLots = new List<DSO>();
		
		for(int i = 0; i < City.instance.lots.Length; i++)
		{
			Lot cLot = City.instance.lots[i];
			// Lots above raw level 1 add worth to their zone: 1 for a small lot, 4 for a lot
			// larger than 32.
			if(!cLot.IsSpecial() && cLot.rawLotLvl > 1)
			{
				bonus = 1;
				if(cLot.lotSize > 32)
					bonus = 4;
				
				if(cLot.type == ZoneType.Residential)
				{
					resWorth += bonus;
				}
				if(cLot.type == ZoneType.Business)
				{
					busWorth += bonus;
				}
				if(cLot.type == ZoneType.Service)
				{
					servWorth += bonus;
				}
			}
			else if(!cLot.IsSpecial() && cLot.IsEmpty() && !cLot.isBuilding() &&
			        cLot.lotSize == focusLot.lotSize)
			{
				// Candidates are empty, non-special lots that are not building and have the same
				// size as the focus lot, each stored with its distance from it.
				DSO dict = new DSO();
				dict["lot"] = cLot;
				dict["dist"] = (cLot.transform.position - focusLot.transform.position).magnitude;
				
				affordableEmptyLots.Add(dict);
			}
		}
		
		// Sort affordableEmptyLots.  
		affordableEmptyLots = affordableEmptyLots.OrderBy(dict => (float)dict["dist"]).ToList();
		
		// Each pass takes the nearest remaining candidate, until the count or the candidates run
		// out.
		for ( ; lotsLeft > 0 && affordableEmptyLots.Count > 0; --lotsLeft)
		{
			Lot lot = (Lot)affordableEmptyLots[0]["lot"];
			
			// The lowest worth wins, and ties go to Residential, then Business, because the tests
			// use strict less-than; worths of 5, 3 and 3 pick Business.
			ZoneType bestType = ZoneType.Residential;
			float minWorth = resWorth;
			
			if(busWorth < minWorth) 
			{
				bestType = ZoneType.Business;
				minWorth = busWorth;
			}
			
			if(servWorth < minWorth) 
			{ 
				bestType = ZoneType.Service; 
				minWorth = servWorth;
			}
			
			// Only the last lot plays a sound.
			BuildNewZone(lot, bestType, (lotsLeft == 1));
			
			switch(bestType)
			{
			case ZoneType.Residential:
				// Worth grows by the focus lot's size weight, which matches every candidate
				// because candidates share its size.
				resWorth += (focusLot.lotSize <= 32 ? 1 : 4);
				break;
			case ZoneType.Business:
				busWorth += (focusLot.lotSize <= 32 ? 1 : 4);
				break;
			case ZoneType.Service:
				servWorth += (focusLot.lotSize <= 32 ? 1 : 4);
				break;
			}
			
			affordableEmptyLots.RemoveAt(0);
		}
		
		// The cached cost is deducted once after the loop.
		Player.coins -= bulkLotCost;
		
		// Demand is recalculated once, after all lots are built.
		City.CalculateZoneDemands();
		CloseTapped();
	}

	private bool CheckPower()
	{
		// This returns true, so the build taps always go ahead.
		return true;
	}

	private void BuildSingleNewZone(ZoneType zType)
	{
		// The price is read before the lot changes type or level.
		Player.coins -= City.LotPurchasePrice(focusLot);
		BuildNewZone(focusLot, zType, true);
		
		City.CalculateZoneDemands();
		CloseTapped();
	}
	
	// The sound flag can be used to disable sounds during
	// mass lot purchase.
	private void BuildNewZone(Lot withLot, ZoneType ztype, bool sound = true)
	{
		withLot.type = ztype;
		// The level is set to 2 before the upgrade call and again after it, so the lot ends at 2
		// whatever the call sets.
		withLot.lotLvl = 2;	
		City.instance.totalLotLvls++;

		City.instance.DoBuildingUpgrade(sound, withLot, false);
		
		withLot.lotLvl = 2;
		
		// Each built lot adds one step of BuyLand mission progress, so a bulk buy adds one per
		// lot.
		if(MissionDefs.CurMissionType() == MissionType.BuyLand)
			MissionDefs.SetProgress(1);
		
		// The cheer plays when population reaches the limit for the current city level; at cityLvl
		// 1 that is popLimits[0].
		if(City.instance.GetPopulation() >= City.popLimits[Player.cityLvl-1])
		{
			NBSoundManager.PlaySound("cheer");
		}
	}
	
	private void HandlePowerLimitDlg(int bindex, DlgStub stub)
	{
		CloseTapped();
		Hud.ShowBuildingFocus(City.instance.powerLot);
	}

    /// <summary>
    /// Unlike the cloud menu, this close does not reopen the main menu.
    /// </summary>
    public void CloseTapped()
    {    
        Debug.Log("CloseTapped()");
        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);

        Destroy(this.gameObject);
    }
    
}
