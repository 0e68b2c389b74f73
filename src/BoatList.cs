/*
 * Builds the boat panel. Start replaces the template row with one BoatListItem per BoatDefs entry
 * and sizes the scroll content to fit. Update shows how many boats are unlocked and the income
 * they add per second, and Escape or CloseTapped hide the panel.
 */
using UnityEngine;


using UnityEngine.UI;
using TMPro;

public class BoatList : MonoBehaviour {

	public GameObject ContentGO;
	public TextMeshProUGUI TitleText;
	
	
	
	// Use this for initialization
	void Start () {
		
		// Removes the template row already in the content; this throws if no BoatListItem is
		// present.
		DestroyImmediate(ContentGO.GetComponentInChildren<BoatListItem>().gameObject);
		
		Object fab = Resources.Load ("Prefabs/BoatListItemFab");
		
		var item0 = default (GameObject);
			
		for (var i = 0; i < BoatDefs.infos.Count; ++i)
		{
			DSO info = BoatDefs.infos[i];
			
			item0 = Instantiate(fab) as GameObject;
			
			item0.GetComponent<BoatListItem>().Populate(info,i);
			item0.transform.SetParent(ContentGO.transform,false);	
		}
		
		if (item0 != null)
		{
			float itemHeight = item0.GetComponent<LayoutElement>().preferredHeight + ContentGO.GetComponent<VerticalLayoutGroup>().spacing;
			
			Debug.Log("itemHeight: " + itemHeight);
			
			RectTransform cRect = ContentGO.GetComponent<RectTransform>();
			
			(ContentGO.GetComponent<RectTransform>()).SetSizeWithCurrentAnchors(	RectTransform.Axis.Vertical,itemHeight* BoatDefs.infos.Count);	
			
			Vector3 p = cRect.localPosition;
			// Sets the content's y to 0, which scrolls the list back to its top.
			cRect.localPosition = new Vector3(p.x,0,p.z);			
		}
	}
	
	
	
	// Update is called once per frame
	void Update () {			
		// Example: 2 boats, BoatEarnAmt 3, BoatEarnMult 0.5 and VehicleEarnMult 0 give 2*3*1.5*1 =
		// 9 per second at normal time scale.
		double earn = City.boatsUnlocked * UpgradeDefs.GetVar(UpgradeVar.BoatEarnAmt) *
			(1 + UpgradeDefs.GetVar(UpgradeVar.BoatEarnMult)) *		
		(1 + UpgradeDefs.GetVar(UpgradeVar.VehicleEarnMult)) * Time.timeScale;
		
		string place = City.WorldNum() == 0 ? "船只" : "月球车";
		
		TitleText.text = "激活" + place + ": " + City.boatsUnlocked + "\n" + 
			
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
