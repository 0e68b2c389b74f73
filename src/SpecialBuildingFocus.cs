/*
 * Shows a focus panel for one lot: a spinning, drag-rotatable copy of its building model plus
 * name, level, stats and upgrade and historical buttons. SetLot must run before Start, since Start
 * and every Update read focusLot through UpdateLotInfo. Update handles dragging, slow
 * auto-rotation and Escape, then rebuilds the stats text each frame. For Power and Bank lots it
 * shows upgrade stats and a price button, and UpgradeTapped charges coins, raises the level and
 * calls SetLot again to rebuild the model and labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpecialBuildingFocus : MonoBehaviour {

    public GameObject modelPos;
    public TextMeshProUGUI buildingNameText;
    public TextMeshProUGUI buildingLevelText;
    public TextMeshProUGUI buildingStatsText;
    public Button upgradeButton;
    public TextMeshProUGUI upgradeBtnText;
    public TextMeshProUGUI upgradeBtnTitle;
    public TextMeshProUGUI histBtnTxt;

    public Image investImage;

    GameObject bmodel;
    Lot focusLot;

    /// <summary>
    /// Starts true and is only set false by a drag, so once the player grabs the model it stops
    /// spinning for the panel's lifetime.
    /// </summary>
    bool rotateModel = true;

    bool draggingModel;
    Vector3 lastDragPoint;

    void Start()
    {
        UpdateLotInfo();
    }

    void Update() {

        // Dragging and auto-rotation apply only to lots where IsSpecial() is false.
        if (!focusLot.IsSpecial())
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform.gameObject != null)
                    {

                        Debug.Log("GameObject tapped: " + hit.transform.gameObject.name);
                        // IsChildOf also matches the root, so a hit on the box collider SetLot
                        // adds anywhere in the model starts a drag.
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
                    float deltaX = Input.mousePosition.x - lastDragPoint.x;
                    // One pixel of horizontal movement turns the model one degree about Y, with
                    // the sign flipped: dragging 10 px right rotates it by -10 degrees.
                    bmodel.transform.Rotate(Vector3.up, -deltaX);
                    lastDragPoint = Input.mousePosition;
                }
            } else if (Input.GetMouseButtonUp(0)) {
                draggingModel = false;
            }
        }

		if (rotateModel && bmodel != null && !focusLot.IsSpecial()) {
			// Auto-spin is 3 degrees per second of scaled time, so a full turn takes 120 seconds
			// at timeScale 1.
			bmodel.transform.Rotate(Vector3.up, Time.deltaTime * 3);
		}

		UpdateLotInfo();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseTapped();
        }
    }

	public void SetLot(Lot lot) {
        // A lot with no building is ignored and focusLot keeps its previous value, so nothing is
        // spawned.
        if (lot.building == null) return;
		focusLot = lot;
		buildingNameText.transform.parent.gameObject.GetComponent<Image>().color = ZoneColors.TypeColor(lot.type);
        if(focusLot.type == ZoneType.Bank)
        {
            upgradeButton.image.overrideSprite = investImage.sprite;
        }

        string bmodelName = lot.buildingInfo["fab"] as string;
		Debug.Log("bfabname: " + bmodelName);
        // The prefab is loaded from Resources/Prefabs under the name in the building info's "fab"
        // entry.
        bmodel = Instantiate(Resources.Load("Prefabs/" + bmodelName)) as GameObject;
        Transform[] transforms;
        BoxCollider boxCol = bmodel.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<BoxCollider>();
        // The collider goes on the first MeshRenderer's object and is doubled on each axis, giving
        // a tap target eight times the volume for the raycast in Update.
        boxCol.size = new Vector3(boxCol.size.x*2f,boxCol.size.y*2f,boxCol.size.z*2f);

        transforms = bmodel.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in transforms)
        {
            // The true argument includes inactive children, so every part of the model moves to
            // the UI layer.
            child.gameObject.layer = LayerMask.NameToLayer("UI");
        }

		bmodel.transform.SetParent(modelPos.transform, false);
		bmodel.transform.localPosition = Vector3.zero;
		bmodel.transform.Rotate(Vector3.up, -45);

		// Scale is inversely proportional to lot size: a size 4 lot gives 8, a size 16 lot gives
		// 2.
		float scale = (32.0f / lot.lotSize);
		bmodel.transform.localScale = new Vector3(scale, scale, scale);

		buildingNameText.text = lot.buildingInfo["name"] as string;
		buildingLevelText.text = "等级" + lot.lotLvl.ToString("n0");

        // play a sound:
        if (lot.type == ZoneType.Residential) {
            NBSoundManager.PlaySound("居住");
        } else if (lot.type == ZoneType.Business) {
            NBSoundManager.PlaySound("商业");
        } else if (lot.type == ZoneType.Service) {
            NBSoundManager.PlaySound("服务");
        } else if (lot.type == ZoneType.Bank) {
            NBSoundManager.PlaySound("银行");
        } else if (lot.type == ZoneType.Power) {
            NBSoundManager.PlaySound("电力");
        }

		UpdateLotInfo();

	}
   

    void UpdateLotInfo()
    {
        if (focusLot.type == ZoneType.Power || focusLot.type == ZoneType.Bank)
        {

			buildingStatsText.text = UpgradeableStatsStr();
			upgradeButton.gameObject.SetActive(true);

			SetUpgradeBtnText();
			CheckUpgradeBtnEnabled();

        } else {

            // Non-upgradeable lots show their earnings for one second, split into a prefixed
            // number and a unit suffix.
            string statsStr = "<color=#555555>利润:</color> " + Hud.PreSufStr(focusLot.EarningsForSeconds(1)) + "<color=#555555>" + Hud.NumSuffix(focusLot.EarningsForSeconds(1), false) + "/秒</color>";

            if(focusLot.buildingInfo.ContainsKey("dp")) {
                // Integer division of ticks yields whole seconds since construction before the
                // value is stored as a double.
                double points = (System.DateTime.Now.Ticks - focusLot.constructTime.Ticks) / System.TimeSpan.TicksPerSecond;
                // Seeding with the construction millisecond makes each lot draw the same divisor
                // from 1 to 64 every frame, so the value grows steadily: 6400 seconds with divisor
                // 64 shows 100.
                System.Random rand = new System.Random(focusLot.constructTime.Millisecond);
                points = points / (rand.Next() % 64 + 1);
                statsStr += "\n<color=#555555>" + focusLot.buildingInfo["dp"] + ":</color> " + Hud.PreSufStr(points) + Hud.NumSuffix(points, true);
            }

			buildingStatsText.text = statsStr;
		}

        RefreshHistorical();

    }

	string UpgradeableStatsStr() {

		if (focusLot.type == ZoneType.Power) {
            var perLotStr = "<color=#555555>每个建筑收入：</color> " + Hud.PreSufStr(City.PowerEarningPerLot(0) * Time.timeScale) + "<color=#555555>" + Hud.NumSuffix(City.PowerEarningPerLot(0) * Time.timeScale, false) + "/秒</color>";
			double total = City.PowerEarningForTime(1) * Time.timeScale;
			// Total power income adds lotLvl times the PowerEarnAmt upgrade variable to the
			// city-wide rate, both scaled by timeScale so the figure matches game speed.
			total += (focusLot.lotLvl * UpgradeDefs.GetVar(UpgradeVar.PowerEarnAmt) * Time.timeScale);

			var statsStr = perLotStr + "\n<color=#555555>总收入：</color> " + Hud.PreSufStr(total) + "<color=#555555>" + Hud.NumSuffix(total, false) + "/秒</color>";

                double income = City.PowerEarningPerLot(0) * Time.timeScale;
                double nextIncome = City.PowerEarningPerLot(1) * Time.timeScale;

			statsStr += "\n\n<color=#555555>风力电厂岁人口增加自动扩大！";
			return statsStr;

		} else if (focusLot.type == ZoneType.Bank) {
            // This overwrites the level label each frame, without the thousands separator SetLot
            // uses.
            buildingLevelText.text = "等级" + focusLot.lotLvl.ToString();
            // BankMinCap is multiplied by 60 before being passed to secondsToString, so its value
            // is taken as minutes.
            return "<color=#555555><size=-4>离线存储比率：</size></color> " + City.BankPercentage() + "% 最长 " + NBUtils.secondsToString(City.BankMinCap() * 60);
        }

		return string.Empty;

	}


	void SetUpgradeBtnText() {

		if (focusLot.type == ZoneType.Power) {

            double upgradeCost = City.PowerUpgradePrice(0);
            // From level 16 the Power button shows a max-level label instead of a price.
            if (focusLot.lotLvl >= 16) {
                upgradeBtnText.text = "Max Lvl";
            } else {
                upgradeBtnText.text = "<sprite=1>" + Hud.PreSufStr(upgradeCost) + Hud.NumSuffix(upgradeCost, false);
            }

		} else if (focusLot.type == ZoneType.Bank) {
			double upgradeCost = City.BankUpgradePrice(0);
			upgradeBtnText.text = "<sprite=1>" + Hud.PreSufStr(upgradeCost) + Hud.NumSuffix(upgradeCost, false);
        }

	}

	/// <summary>
	/// Runs after UpdateLotInfo has activated the button, so whatever is set here is what shows
	/// each frame: Power lots end up hidden, Bank lots are clickable only when coins cover the
	/// price and visible only below level 90.
	/// </summary>
	void CheckUpgradeBtnEnabled() {
		
		if (focusLot.type == ZoneType.Power) {
            upgradeButton.gameObject.SetActive(false);
        } else if (focusLot.type == ZoneType.Bank) {
            upgradeButton.interactable = (Player.coins >= City.BankUpgradePrice(0));
            upgradeButton.gameObject.SetActive(focusLot.lotLvl < 90);
        }

    }


    void RefreshHistorical()
    {
		if (focusLot.IsSpecial()) {
			histBtnTxt.transform.parent.gameObject.SetActive(false);
		} else {
			// Sprite 4 marks a historical lot and sprite 3 a regular one.
			histBtnTxt.text = "<sprite=" + (focusLot.historical?"4":"3") + ">Historical";
		}
    }

    public void HistoricalTapped()
    {
		Debug.Log("HistoricalTapped()");
        focusLot.historical = !focusLot.historical;
        RefreshHistorical();

    }


    public void UpgradeTapped()
    {
		Debug.Log("UpgradeTapped()");

        if(focusLot.type == ZoneType.Power)
        {
			// A Power upgrade needs building info for the next level; if randInfo returns null
			// nothing is charged and the level stays.
			DSO info = BuildingDefs.randInfo(focusLot.lotSize, focusLot.type, focusLot.lotLvl+1);
			Debug.Log("newInfo: " + (info != null ? info["fab"] : null));
			if(info != null) {
				// The price is read before lotLvl is incremented.
				Player.coins -= City.PowerUpgradePrice(0);
                focusLot.lotLvl++;
				focusLot.MakeEmpty();
				focusLot.SetBuilding(info);
				Player.Save();
			}

        } else if (focusLot.type == ZoneType.Bank) {
			// A Bank upgrade has no coin check here; it relies on the interactable flag set in
			// CheckUpgradeBtnEnabled.
			Player.coins -= City.BankUpgradePrice(0);
            focusLot.lotLvl++;
            if (MissionDefs.CurMissionType() == MissionType.BuildLvlBank) {
                // Mission progress is set to the new absolute level, not incremented.
                MissionDefs.SetProgress(focusLot.lotLvl);
            }
            Player.Save();
        }

        // Rerunning SetLot rebuilds the labels, model and sound for the new level. The old model is
        // destroyed immediately so SetLot spawns the new one in its place.
        DestroyImmediate(bmodel);
        SetLot(focusLot);

    }

	

	public void CloseTapped() {
		Debug.Log("CloseTapped()");
		// Clearing showingMenu lets TouchCamera.Update handle touches again.
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		Destroy(gameObject);
	}

}
