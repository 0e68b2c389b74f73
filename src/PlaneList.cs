using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The "Plane List" menu built from PlaneDefs, with one row per tier; shaped like BoatList.
/// </summary>
public class PlaneList : MonoBehaviour {

	public GameObject ContentGO;
	public TextMeshProUGUI TitleText;

	// Use this for initialization
	void Start () {

		// Removes the placeholder row; this fails if the content has no PlaneListItem child.
		DestroyImmediate(ContentGO.GetComponentInChildren<PlaneListItem>().gameObject);

		Object fab = Resources.Load ("Prefabs/PlaneListItemFab");

		var item0 = default (GameObject);

		for (var i = 0; i < PlaneDefs.infos.Count; ++i)
		{
			DSO info = PlaneDefs.infos[i];

			item0 = Instantiate(fab) as GameObject;

			item0.GetComponent<PlaneListItem>().Populate(info,i);
			item0.transform.SetParent(ContentGO.transform,false);
		}

		if (item0 != null)
		{
			float itemHeight = item0.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;

			RectTransform cRect = ContentGO.GetComponent<RectTransform>();

			cRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,itemHeight* PlaneDefs.infos.Count);

			Vector3 p = cRect.localPosition;
			// Scrolls the list back to the top.
			cRect.localPosition = new Vector3(p.x,0,p.z);
		}
	}

	// Update is called once per frame
	void Update () {
		// Shows the combined income of all unlocked planes, scaled by the current time scale.
		double earn = City.planesUnlocked * UpgradeDefs.GetVar(UpgradeVar.PlaneEarnAmt) *
			(1 + UpgradeDefs.GetVar(UpgradeVar.PlaneEarnMult)) *
			(1 + UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult)) * Time.timeScale;

		string place = City.WorldNum() == 0 ? "飞机" : "卫星";

		TitleText.text = "激活" + place + ": " + City.planesUnlocked + "\n" +
			"<size=-10><color=#777777>收入+  " +
			"<sprite=1>" + Hud.PreSufStr(earn) + Hud.NumSuffix(earn,false) + "/秒";

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CloseTapped();
		}
	}

	public void CloseTapped()
	{
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		this.gameObject.SetActive(false);
	}
}
