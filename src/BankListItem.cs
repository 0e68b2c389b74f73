/*
 * Shows one row of the bank list: a past city's branch title and icon, set by Populate, and a
 * profit label that UpdateLabels recomputes every frame. The profit is the regional rate times
 * that city's stored past earn rate, scaled by Time.timeScale.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class BankListItem : MonoBehaviour {

	public TextMeshProUGUI uTitle;
	public TextMeshProUGUI uDesc;	
	public Image uIcon;
	public CanvasGroup cGroup;



	private int index;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		UpdateLabels();
		
	}
	
	public void Populate(int listIndex)
	{
		index = listIndex;
		// listIndex is zero-based, while city names in sprite paths and earn-rate keys start at 1.
		int cityNum = index+1;
		uTitle.text = City.cityNames[index] + " 支行";
		
		
		UpdateLabels();
		
		

		Sprite iconSprite = Resources.Load<Sprite>("Sprites/city" + cityNum);	
			
		uIcon.overrideSprite = iconSprite;
	}
	
	private void UpdateLabels()
	{
		int cityNum = index+1;
		
		// Past earn rates are keyed by the city number as a string; a city with no entry shows 0
		// profit.
		double profitRate = City.RegionalBranchProfitRate() * (Player.pastEarnRates.ContainsKey(cityNum.ToString()) ? Player.pastEarnRates[cityNum.ToString()] : 0);
		profitRate *= Time.timeScale;
		
		uDesc.text = "<b>支行利润：   " + 
			"<sprite=1>" + Hud.PreSufStr(profitRate) + Hud.NumSuffix(profitRate,true) + "</b>/秒";

	}
	
	public void HandleUpgradeButton()
	{
		
		// Only logs the row's title.
		Debug.Log("Bank Button: " + uTitle.text);

	}
	
	
	
}
