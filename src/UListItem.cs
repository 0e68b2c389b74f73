using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UListItem : MonoBehaviour
{
	public TextMeshProUGUI uTitle,uDesc,btnText,btnCost;
	public Image uIcon,uProg;
	public Button uBtn;
	public CanvasGroup cGroup;
	private DSO def;
	/// <summary>
	/// Tier 0 marks an epic upgrade, which is paid in bux. Tier 1 and up are paid in coins.
	/// </summary>
	private int count = 0,max = 1,tier = 1;

	//PC-ey stuff
	private long startRepeatDelay = 5000000, minRepeatDelay = 1000000;

	//for populating
	private double varDelta,bcp,eD;
	private int dispDelta;
	private UpgradeVar uVar;
	private double nextCost;
	private string id;

	//used for various visual things
	bool isPressing;
	long lastTriggerTicks;
	/// <summary>
	/// Ticks are 100 ns, so the start delay of 5,000,000 is 0.5 s and the floor of 1,000,000 is 0.1
	/// s. Repeats come at 0.5, 0.25 and 0.125 s, then every 0.1 s.
	/// </summary>
	long curRepeatDelay;
	static Color CityBGColor = new Color(
		0.06666667f,
		0.36078432f,
		1f);
	static Color EpicBGColor = new Color(
		0.5686275f,
		0.25882354f,
		1f);
	static Color btnUpColor = RXColor.GetColorFromHex(0x23CE15);
	static Color btnDownColor = RXColor.GetColorFromHex(0x1C9812);
	static Color btnDisabledColor = RXColor.GetColorFromHex(0xA5A5A5);

	void Start ()
	{
		Update ();
	}

	void Awake()
	{
		//dunno why but if i dont do this, *characterSpacing() in the editor unexpectedly resets to 0 on startup...
		float tmpCS = 0;
		uTitle.characterSpacing = tmpCS;
		uDesc.characterSpacing = tmpCS;
		btnText.characterSpacing = tmpCS;
		btnCost.characterSpacing = tmpCS;
	}

	void Update()
	{
		//update button state & overall status
		if(tier > 1 && (tier > Player.cityLvl || !UpgradeDefs.IsTierComplete(tier-1)))
		{
			uBtn.interactable = false;
			cGroup.alpha = 0.25f;
		}else
		{
			cGroup.alpha = 1;
			if(tier == 0)
				uBtn.interactable = System.Math.Round(Player.bux) >= System.Math.Round(nextCost);
			else
				uBtn.interactable = Player.coins >= nextCost;
		}

		//handle any button repeat stuff
		if(isPressing)
		{
			// While the button is disabled a hold does not fire but stays armed. It fires at once
			// when the button becomes interactable again, because the last trigger time is already
			// old.
			if(uBtn.IsInteractable())
			{
				if(System.DateTime.Now.Ticks >= lastTriggerTicks + curRepeatDelay)
				{
					//trigger & handle button press
					HandleUpgradeButton();
					lastTriggerTicks = System.DateTime.Now.Ticks;
					curRepeatDelay /= 2;
					if(curRepeatDelay < minRepeatDelay)
						curRepeatDelay = minRepeatDelay;
				}
			}
		}

		//update the backings visual state
		if(uBtn.interactable)
		{
			if(isPressing)
				uBtn.image.color = btnDownColor;
			else
				uBtn.image.color = btnUpColor;
		}else
		{
			uBtn.image.color = btnDisabledColor;
		}
	}

	public bool IsEpic()
	{
		return tier == 0;
	}

	public bool IsAvail()
	{
		// The button is also checked for being active, because a sold-out row hides it while it
		// can still be interactable.
		return (uBtn.IsInteractable() && uBtn.IsActive());
	}

	public void OnButtonDown()
	{
		Debug.Log("OnButtonDown");
		isPressing = true;
		curRepeatDelay = startRepeatDelay;
		// The first purchase happens on press. Repeats wait for curRepeatDelay.
		if(uBtn.IsInteractable())
		{
			HandleUpgradeButton();
			lastTriggerTicks = System.DateTime.Now.Ticks;
		}
	}

	public void OnButtonUp()
	{
		Debug.Log("OnButtonUp");
		isPressing = false;
	}
		
	public void Populate(DSO uDef)
	{
		def = uDef;
		count = 0;

		//get # of current upgrades for this ID
		id = (string)def["id"];
		Debug.Log("id: " + id);
		if(UpgradeDefs.uCounts.ContainsKey(id))
			count = UpgradeDefs.uCounts[id];

		tier = (int)def["t"];
		uVar = (UpgradeVar)def["var"];
		varDelta = (double)def["varDelta"];
		dispDelta = (int)def["dispDelta"];
		max = (int)def["max"];
		bcp = (double)def["bcp"];
		eD = (double)def["eD"];
		// Text and icon keys take the world number as a suffix, for example "title" plus 2 gives
		// "title2".
		uTitle.text = (string)def["title" + City.WorldNum()];
		btnText.text = (string)def["btn"];

		if(def.ContainsKey("icon" + City.WorldNum()))
		{
			Debug.Log("Setting sprite for: " + uIcon.name);
			string sPath = "Sprites/" + (string)def["icon" + City.WorldNum()];
			Debug.Log("sprPath: " + sPath);
			Sprite newSpr = Resources.Load<Sprite>(sPath);
			Debug.Log("newSpr: " + newSpr);
			uIcon.overrideSprite = newSpr;
		}

		gameObject.GetComponent<Image>().color = (tier == 0 ? EpicBGColor : CityBGColor);
		UpdateVarLbls();
	}

	void UpdateVarLbls()
	{
		//update the desc label (assuming there is some starting amt default)
		string descStr = (string)def["desc" + City.WorldNum()];
		// [amt] becomes count times dispDelta, for example count 3 with dispDelta 5 gives "15".
		string filledDesc = descStr.Replace("[amt]",
			(count * dispDelta).ToString("n0"));

		if((string)def["id"] == "ab11")
		{
			if(count > 0)
			{
				filledDesc = descStr.Replace("[amt]",
					(11 - (count * dispDelta)).ToString("n0"));
				btnText.text = (string)def["btn"];
			}else
			{
				btnText.text = "Every 10s";
			}
		}

		uDesc.text = filledDesc;

		//if everything has been purchased.... show empty "Sold out"
		if(count == max)
		{
			btnCost.text = string.Empty;
			nextCost = 0;
			uBtn.gameObject.SetActive(false);
		}else
		{
			//calc cost
			nextCost = Mathf.Pow((float)(bcp * UpgradeDefs.RefAmt), (float)(1 + ((count + 1) * eD)));
			if(tier > 1)
			{
				// This multiplies by twice the tier, so tier 3 costs 6×.
				nextCost *= (tier/0.5f);
			}else if(tier == 0)
			{
				nextCost *= 2;
			}

			//city total cost mult, if it's not an epic upgrade
			if(tier != 0)
					nextCost *= City.WorldCostMult();

			//update the cost lbl
			btnCost.text = "<sprite=" + (tier != 0 ? "1" : "2") + ">" + Hud.PreSufStr(nextCost) + Hud.NumSuffix(nextCost, false);
		}

		//scale the progress bg
		uProg.rectTransform.anchorMax = new Vector2((float)count/max, 1);
	}

	//causes the purchase to be processed...
	public void HandleUpgradeButton()
	{
		// Affordability is re-checked because held-button repeats call this without a fresh press.
		if((tier == 0 && System.Math.Round(Player.bux) >= System.Math.Round(nextCost)) || (tier > 0 && Player.coins >= nextCost))
		{
			//see if it's max'd
			if(count < max)
			{
				//update the balance if possible
				if(tier == 0)
					Player.bux -= System.Math.Round(nextCost);
				else
					Player.coins -= nextCost;

				// After the increment, epic upgrades add 10 pig points and others add their tier.
				count++;

				//add pig points
				Player.pig += (tier != 0 ? tier : 10);

				UpgradeDefs.uCounts[id] = count;

				UpgradeDefs.IncVar(uVar, varDelta);
				UpdateVarLbls();

				if(MissionDefs.CurMissionType() == MissionType.UpgradesMade)
				{
					MissionDefs.AddProgress(1);
				}


				UpgradeList.upgradeMade = true;
				NBSoundManager.PlaySound("upgrade");
			}

		}


		// Reaching max ends any held repeat, since the button is now hidden.
		if(count == max)
		{
			OnButtonUp();
		}
	}
}
