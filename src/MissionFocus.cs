/*
 * Drives a mission detail panel. SetMission fills in the title and a description with "[need]"
 * replaced by the formatted need. For HaveNumFabs missions it also adds the building's size and
 * type and shows a rotated, scaled model of the building prefab. Update rechecks the collect
 * button and progress bar every frame against MissionDefs.curMissionProg. Collecting completes the
 * mission through MissionDefs, then either shows the next mission or closes the panel and restores
 * the HUD buttons.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MissionFocus : MonoBehaviour {
	
	private DSO mission;
	public GameObject modelPos;
	public GameObject modelBG;
	
	public TextMeshProUGUI missionTitleText;
	public TextMeshProUGUI missionDescText;
	
	public Button collectButton;
	public TextMeshProUGUI collectBtnRew;
	public TextMeshProUGUI collectBtnTitle;
	public RectTransform	progFill;
	
	// Use this for initialization
	void Start () {
		NBSoundManager.PlaySound("关闭");
	}
	
	// Update is called once per frame
	void Update () {
		CheckCollectBtnEnabled();
		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			CloseTapped();
		} 
	}
	
	/// <summary>
	/// A null mission is ignored and leaves the panel as it was. Meshes from a previous model are
	/// destroyed first, so calling this again after a collect does not stack models.
	/// </summary>
	public void SetMission(DSO cMission) {
		if(cMission == null)
			return;
		// clear model pos
		MeshRenderer[] renderers = modelPos.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers) {
			Destroy(renderer.gameObject);
		}
		
		mission = cMission;
		missionTitleText.text = (string)mission["title"];
		{
			double need = (double)mission["need"];
			string needTxt = Hud.PreSufStr(need) + Hud.NumSuffix(need, false);
		
			if((MissionType)mission["type"] == MissionType.HaveNumFabs) {
				string fabKey = (string)mission["fab"];
				DSO bDef = BuildingDefs.infoWithFab(fabKey);
				if(bDef != null) {
					// A definition size of 32 is labelled "small"; any other size is labelled
					// "large".
					needTxt += " (" + ((int)bDef["size"] == 32 ? "small" : "large") + ' ' + bDef["type"] + ")";
				}
				modelBG.SetActive(true);
				// The prefab is loaded from Resources under "Prefabs/" using the mission's fab
				// key.
				GameObject fabModel = Instantiate(Resources.Load("Prefabs/" + fabKey)) as GameObject;
				
				// ensure everything is on the UI layer
				Transform[] transforms = fabModel.GetComponentsInChildren<Transform>(true);
				foreach(Transform xform in transforms) {
					xform.gameObject.layer = LayerMask.NameToLayer("UI");
				}

				fabModel.transform.SetParent(modelPos.transform, false);		
				fabModel.transform.localPosition = Vector3.zero;
				fabModel.transform.Rotate(Vector3.up, -45.0f);
				
				// scale
				float height = fabModel.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<BoxCollider>().size.y;
				float scale = 32.0f / ((height > (int)bDef["size"]) ? height : (int)bDef["size"]);
				fabModel.transform.localScale = new Vector3(scale, scale, scale);
			}
			missionDescText.text = ((string)mission["desc"]).Replace("[need]", needTxt);
			collectBtnRew.text = "<sprite=2> " + MissionDefs.RewardForCurrentMission().ToString("n0");
			CheckCollectBtnEnabled();
			Hud.instance.SetMissionAttract(false); // the player found the mission window, get rid of the attract wiggle
		}
	}
	
	void CheckCollectBtnEnabled() {
		// The button becomes clickable once progress reaches need, and its label reads "完成". Until
		// then the label shows formatted progress over need.
		collectButton.interactable = MissionDefs.curMissionProg >= (double)mission["need"];
		if(collectButton.interactable)
			collectBtnTitle.text = "完成";
		else
			collectBtnTitle.text = Hud.PreSufStr(MissionDefs.curMissionProg) + Hud.NumSuffix(MissionDefs.curMissionProg, false) + "/" +
				Hud.PreSufStr((double)MissionDefs.CurrentMission()["need"]) + Hud.NumSuffix((double)MissionDefs.CurrentMission()["need"], false);
		// The bar's anchorMax.x is progress divided by need, capped at 1. Progress of 3 toward 7
		// fills about 0.43 of the bar.
		progFill.anchorMax = new Vector2(Mathf.Min(1.0f, (float)(MissionDefs.curMissionProg / (double)mission["need"])),
			1.0f);
	}
	
	public void CollectTapped()	{
		NBSoundManager.PlaySound("Bux");
		MissionDefs.CompleteCurrentMission();
		Hud.instance.SetMissionAttract(false);
		// After completion, CurrentMission holds the next uncompleted mission, or null when none
		// remain.
		if(MissionDefs.CurrentMission() == null) {
			CloseTapped();
		} else {
			SetMission(MissionDefs.CurrentMission());
		}
	}
	
	public void CloseTapped() {
		Debug.Log("CloseTapped()");
		Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		Destroy(this.gameObject);
	}
}
