/*
 * Shows the car-unlock menu. Start replaces the placeholder row with one CarListItem per CarDefs
 * entry and sizes the scroll content to fit them. Update refreshes the title with the active car
 * count and income per second, and Escape closes the menu. The static carUnlocked flag is cleared
 * on open, set by a purchase in CarListItem, and checked on close to advance tutorial step 4.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CarList : MonoBehaviour
{
	public GameObject ContentGO;

	public TextMeshProUGUI TitleText;

	public static bool carUnlocked;

	private void Start()
	{
		carUnlocked = false;
		// The placeholder row is destroyed immediately so it is gone before the generated rows are
		// parented.
		UnityEngine.Object.DestroyImmediate(ContentGO.GetComponentInChildren<CarListItem>().gameObject);
		UnityEngine.Object fab = Resources.Load("Prefabs/CarListItemFab");
		GameObject item = null;
		for (int i = 0; i < CarDefs.infos.Count; i++)
		{
			DSO dso = CarDefs.infos[i];
			item = (UnityEngine.Object.Instantiate(fab) as GameObject);
			item.GetComponent<CarListItem>().Populate(dso, i);
			item.transform.SetParent(ContentGO.transform, worldPositionStays: false);
		}
		if (item != null)
		{
			// Worked example: with a preferred height of 100 and spacing of 10, each row takes
			// 110. Twenty rows give 2200, minus one spacing for the missing final gap, so the
			// height is 2190.
			float itemHeight = item.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;
			Debug.Log("itemHeight: " + itemHeight);
			ContentGO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, itemHeight * CarDefs.infos.Count - ContentGO.GetComponent<VerticalLayoutGroup>().spacing);
		}
	}

	private void Update()
	{
		// Income is unlocked cars × base amount × (1 + car multiplier) × (1 + vehicle multiplier)
		// × timeScale.
		double earn = City.carsUnlocked * UpgradeDefs.GetVar(UpgradeVar.CarEarnAmt) * (1.0 + UpgradeDefs.GetVar(UpgradeVar.CarEarnMult)) * (1.0 + UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult)) * Time.timeScale;
		TitleText.text = "激活车辆：" + City.instance.roadCars.Count + "\n<size=-10><color=#777777>收入+ <sprite=1>" + Hud.PreSufStr(earn) + Hud.NumSuffix(earn) + "/秒";
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseTapped();
		}
	}

	public void CloseTapped()
	{
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		base.gameObject.SetActive(value: false);
		// The tutorial advances only if a car was bought during this opening of the menu.
		if (Player.tutStep == 4 && carUnlocked)
		{
			Player.tutStep++;
			Hud.ShowCurrentTutStep();
		}
	}
}
