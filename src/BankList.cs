/*
 * Runs the bank panel. It lists a branch for each earlier city in the current world, and each
 * frame it refreshes the current branch's header, profit rate and upgrade cost. The list is
 * rebuilt whenever Player.cityLvl changes. The upgrade button spends coins to raise the bank lot's
 * level, and Escape or CloseTapped hide the panel and give the Hud its buttons back.
 */
using UnityEngine;


using UnityEngine.UI;
using TMPro;

public class BankList : MonoBehaviour {

	public GameObject ContentGO;
	public TextMeshProUGUI TitleText;
	public TextMeshProUGUI BankTitleText;
	public Button UpgradeButton;
	
	public TextMeshProUGUI UpgradeButtonCost;
	
	/// <summary>
	/// Indexed by City.WorldNum(), so world numbers 0 to 2 have titles.
	/// </summary>
	private string[] bankTitles = new string[] { "第一数位银行",
		"第一月球银行",
		"第一火星银行",
		};	
	
	/// <summary>
	/// Starts at 0, so the first Start or Update with a nonzero cityLvl builds the list.
	/// </summary>
	private int curCityLvl;
	// Use this for initialization
	void Start () {
		
		if (Player.cityLvl != curCityLvl)
		{
			curCityLvl = Player.cityLvl;
			
			Populate();
		}
		
		BankTitleText.text = bankTitles[City.WorldNum()];
		
	}
	
	void Populate()
	{		
		//clear list
		
		BankListItem[] items = ContentGO.GetComponentsInChildren<BankListItem>();
		
		
		foreach (var item in items) {
			DestroyImmediate(item.gameObject);
		}
		
		Object fab = Resources.Load ("Prefabs/BankListItemFab");
		
		var item0 = default (GameObject);
		int listed = 0;
		
		// Walks from the previous city down to the first. With cityLvl 4, f runs 2, 1, 0 and
		// checks cities 3, 2, 1; the current city is left out, as are cities in other worlds.
		for (int f = Player.cityLvl-2; f >= 0; f--)
		{ 
			if (City.WorldNum() == City.WorldNumForCity(f+1))
			{
				item0 = Instantiate(fab) as GameObject;			
				item0.GetComponent<BankListItem>().Populate(f);
				item0.transform.SetParent(ContentGO.transform,false);	
				listed++;
			}
		}
		
		if (item0 != null)
		{
			// Example: 3 items of height 100 with spacing 10 give 110*3 - 10 = 320, since no
			// spacing follows the last item.
			float itemHeight = item0.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;
			
			Debug.Log("itemHeight: " + itemHeight);
			
			(ContentGO.GetComponent<RectTransform>()).SetSizeWithCurrentAnchors(	RectTransform.Axis.Vertical,itemHeight* listed - ContentGO.GetComponent<VerticalLayoutGroup>().spacing);						
		}
	}
	
	
	
	// Update is called once per frame
	void Update () {
		
		if (Player.cityLvl != curCityLvl)
		{
			curCityLvl = Player.cityLvl;
			
			Populate();
		}
		
		
		// BankMinCap is multiplied by 60 before being formatted as seconds, so it is taken to be
		// in minutes.
		string str = "<b>" + City.cityNames[Player.cityLvl-1] + " 支行\n" + 
			"<size=-10>等级 " + City.instance.bankLot.lotLvl + ": " +
			"<color=#555555>离线储蓄比率, " + City.BankPercentage() + "% 最多" +
		NBUtils.secondsToString(City.BankMinCap()*60);
		
		double profitRate = City.CurrentBranchProfit(1 * Time.timeScale);
		
		str += "\n" + "<b></color>支行利润:   " + 
			"<color=#555555><sprite=1>" + Hud.PreSufStr(profitRate) + Hud.NumSuffix(profitRate,true) + "</b>/秒";
		
		TitleText.text = str;
		
		double upgradeCost = City.BankUpgradePrice(0);
		
		UpgradeButtonCost.text = "<sprite=1>" + Hud.PreSufStr(upgradeCost) + Hud.NumSuffix(upgradeCost,false);
		
		// Coins are only deducted in BankUpgradeTapped, which relies on this state to be reached.
		UpgradeButton.interactable = (Player.coins >= City.BankUpgradePrice(0));
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseTapped();
		}
		
	}
	
	public void BankUpgradeTapped()
	{		
		Player.coins -= City.BankUpgradePrice(0);
		
		City.instance.bankLot.lotLvl++;
		
		if (MissionDefs.CurMissionType() == MissionType.BuildLvlBank)
		{
			// The mission's progress is set to the bank's new level rather than increased by one.
			MissionDefs.SetProgress(City.instance.bankLot.lotLvl);
		}
		
		NBSoundManager.PlaySound ("银行");
		
		Player.Save();
	}
	
	
	public void CloseTapped()
	{
		// Resets the Hud's menu state before the panel deactivates itself.
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		this.gameObject.SetActive(false);
	}
}
