/*
 * Keeps an ordered table of 50 missions and tracks one current mission plus a progress number
 * toward it. Each mission is a DSO with an id, a MissionType, a numeric need, a title and a
 * description; HaveNumFabs entries also carry a fab key. FindCurMission picks the first mission in
 * list order whose id is not in the completed map. Game code feeds progress in through AddProgress
 * or SetProgress, and CheckProgress turns on the HUD mission attract once progress reaches need.
 * CompleteCurrentMission pays the reward, records the id, resets progress, selects the next
 * mission and saves, while LoadCompleted swaps in a saved completed map and reselects.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////
// MissionDefs
// 
// main mission definition file.
///////////////////////////////////////////////////////////

public static class MissionDefs
{
	/// <summary>
	/// Keys are mission ids. Only the presence of a key matters, because lookups use ContainsKey,
	/// and completion writes the value 1. LoadCompleted replaces the whole dictionary.
	/// </summary>
	public static Dictionary<string, int> completed = new Dictionary<string, int>();
	
	/// <summary>
	/// List order is mission order. It decides which uncompleted mission comes next, and it also
	/// sets the payout (index+1)*10, so inserting or reordering entries shifts both. Ids are read
	/// back with (string) casts, types with (MissionType) casts and need with (double) casts.
	/// MissionFocus replaces "[need]" in desc with the formatted need value.
	/// </summary>
	public static List<DSO> items = new List<DSO> {
		
		new DSO()
			.Add("id", "hc1")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 2.0)
			.Add("title", "新车味儿")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型\n" + 
				"<color=#666666>" +
				"(点击停车场建筑打开车辆菜单)"),
		
		new DSO()
			.Add("id", "tut3")
			.Add("type", MissionType.BuildLvlBank)
			.Add("need", 2.0)
			.Add("title", "银行升级")
			.Add("desc", "点击城市银行建筑升级银行。"),
		
		new DSO()
			.Add("id", "pr1")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 5.0e3)
			.Add("title", "小镇子")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "cb1")
			.Add("type", MissionType.CarBonusesCollected)
			.Add("need", 10.0)
			.Add("title", "快乐鸣笛")
			.Add("desc", "收集 [need] 车辆奖励。"),
		
		new DSO()
			.Add("id", "bc1")
			.Add("type", MissionType.BuildingsConstructed)
			.Add("need", 50.0)
			.Add("title", "安全帽")
			.Add("desc", "建造 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hc2")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 7.0)
			.Add("title", "交通管制")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "bl1")
			.Add("type", MissionType.BuildLvlLot)
			.Add("need", 20.0)
			.Add("title", "建筑升级")
			.Add("desc", "建造等级 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hf1")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 2.0)
			.Add("fab", "32x011")
			.Add("title", "缓解旱情")
			.Add("desc", "在你的城市中拥有 [need] 座水塔。"),
		
		new DSO()
			.Add("id", "cb2")
			.Add("type", MissionType.CarBonusesCollected)
			.Add("need", 20.0)
			.Add("title", "汽车税")
			.Add("desc", "收集 [need] 车辆奖励。"),
		
		new DSO()
			.Add("id", "pr2")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 2.0e4)
			.Add("title", "城市改造王")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "hf13")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 1.0)
			.Add("fab", "64x035")
			.Add("title", "公共教育")
			.Add("desc", "在你的城市中拥有 [need] 个小学"),
		
		new DSO()
			.Add("id", "hc3")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 9.0)
			.Add("title", "Superslab")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "hf3")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 2.0)
			.Add("fab", "64x013")
			.Add("title", "玩棒球！")
			.Add("desc", "在你的城市中拥有 [need] 座棒球场。"),
		
		new DSO()
			.Add("id", "bc2")
			.Add("type", MissionType.BuildingsConstructed)
			.Add("need", 200.0)
			.Add("title", "摩拳擦掌")
			.Add("desc", "建造 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hp1")
			.Add("type", MissionType.HaveNumPlanes)
			.Add("need", 2.0)
			.Add("title", "地区机场")
			.Add("desc", "在你的城市中拥有 [need] 种飞机。"),
		
		new DSO()
			.Add("id", "hf2")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 2.0)
			.Add("fab", "64x043")
			.Add("title", "摩天大楼")
			.Add("desc", "在你的城市中拥有 [need] 座明星塔。"),
		
		new DSO()
			.Add("id", "pb1")
			.Add("type", MissionType.PlaneBonusesCollected)
			.Add("need", 20.0)
			.Add("title", "云端飞翔")
			.Add("desc", "收集 [need] 飞机奖励。"),
		
		new DSO()
			.Add("id", "hf4")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 4.0)
			.Add("fab", "32x026")
			.Add("title", "精神饱满")
			.Add("desc", "在你的城市中拥有 [need] 个星比特咖啡。"),
		
		new DSO()
			.Add("id", "pr3")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 5.0e4)
			.Add("title", "城市改造王")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "bc3")
			.Add("type", MissionType.BuildingsConstructed)
			.Add("need", 1.0e3)
			.Add("title", "爆发增长")
			.Add("desc", "建造 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hf11")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 3.0)
			.Add("fab", "64x003")
			.Add("title", "亟需关怀")
			.Add("desc", "在你的城市中拥有 [need] 个医院。"),
		
		new DSO()
			.Add("id", "cs1")
			.Add("type", MissionType.BoatBonusesCollected)
			.Add("need", 20.0)
			.Add("title", "抵港费用")
			.Add("desc", "收集 [need] 船只奖励。"),
		
		new DSO()
			.Add("id", "hb1")
			.Add("type", MissionType.HaveNumBoats)
			.Add("need", 2.0)
			.Add("title", "开阔水域")
			.Add("desc", "在你的城市中拥有 [need] 种船只。"),
		
		new DSO()
			.Add("id", "bl2")
			.Add("type", MissionType.BuildLvlLot)
			.Add("need", 30.0)
			.Add("title", "建筑升级")
			.Add("desc", "建造等级 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hf5")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 3.0)
			.Add("fab", "64x028")
			.Add("title", "星球上尉")
			.Add("desc", "在你的城市中拥有 [need] 个回收中心。"),
		
		new DSO()
			.Add("id", "cb3")
			.Add("type", MissionType.CarBonusesCollected)
			.Add("need", 200.0)
			.Add("title", "过路费")
			.Add("desc", "收集 [need] 车辆奖励。"),
		
		new DSO()
			.Add("id", "hf14")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 2.0)
			.Add("fab", "64x036")
			.Add("title", "GED")
			.Add("desc", "在你的城市中拥有 [need] 个高中。"),
		
		new DSO()
			.Add("id", "hp2")
			.Add("type", MissionType.HaveNumPlanes)
			.Add("need", 4.0)
			.Add("title", "空中富豪")
			.Add("desc", "在你的城市中拥有 [need] 种飞机。"),
		
		new DSO()
			.Add("id", "hf6")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 6.0)
			.Add("fab", "32x030")
			.Add("title", "披萨狂欢")
			.Add("desc", "在你的城市中拥有 [need] 个披萨店。"),
		
		new DSO()
			.Add("id", "hc4")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 12.0)
			.Add("title", "摩肩擦踵")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "bc4")
			.Add("type", MissionType.BuildingsConstructed)
			.Add("need", 1.0e4)
			.Add("title", "建筑狂热")
			.Add("desc", "建造 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hf7")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 3.0)
			.Add("fab", "32x053")
			.Add("title", "微型摩天塔")
			.Add("desc", "在你的城市中拥有 [need] 个微型摩天塔。"),
		
		new DSO()
			.Add("id", "hb2")
			.Add("type", MissionType.HaveNumBoats)
			.Add("need", 4.0)
			.Add("title", "皇家舰队")
			.Add("desc", "在你的城市中拥有 [need] 种船只。"),
		
		new DSO()
			.Add("id", "hf8")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 4.0)
			.Add("fab", "64x011")
			.Add("title", "玉米狂热")
			.Add("desc", "在你的城市中拥有 [need] 个大玉米地。"),
		
		new DSO()
			.Add("id", "hc5")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 15.0)
			.Add("title", "交通调查")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "hf12")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 3.0)
			.Add("fab", "64x007")
			.Add("title", "法律&秩序")
			.Add("desc", "在你的城市中拥有 [need] 个警察局。"),
		
		new DSO()
			.Add("id", "pr4")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 1.0e5)
			.Add("title", "大都市")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "cb4")
			.Add("type", MissionType.CarBonusesCollected)
			.Add("need", 1.0e3)
			.Add("title", "执照费")
			.Add("desc", "收集 [need] 车辆奖励。"),
		
		new DSO()
			.Add("id", "pl1")
			.Add("type", MissionType.BuildLvlPower)
			.Add("need", 8.0)
			.Add("title", "转动不息")
			.Add("desc", "在你的城市中拥有 [need] 个风力发电机。"),
		
		new DSO()
			.Add("id", "hf9")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 5.0)
			.Add("fab", "64x019")
			.Add("title", "世界杯")
			.Add("desc", "在你的城市中拥有 [need] 个足球场。"),
		
		new DSO()
			.Add("id", "cs2")
			.Add("type", MissionType.BoatBonusesCollected)
			.Add("need", 50.0)
			.Add("title", "运输费")
			.Add("desc", "收集 [need] 船只奖励。"),
		
		new DSO()
			.Add("id", "hc6")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 18.0)
			.Add("title", "交通调查")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "pr5")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 2.5e5)
			.Add("title", "大都会")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "bc5")
			.Add("type", MissionType.BuildingsConstructed)
			.Add("need", 2.0e4)
			.Add("title", "公共建筑")
			.Add("desc", "建造 [need] 建筑。."),
		
		new DSO()
			.Add("id", "hf10")
			.Add("type", MissionType.HaveNumFabs)
			.Add("need", 6.0)
			.Add("fab", "64x010")
			.Add("title", "有牛奶么？")
			.Add("desc", "在你的城市中拥有 [need] 个奶牛场。"),
		
		new DSO()
			.Add("id", "pb2")
			.Add("type", MissionType.PlaneBonusesCollected)
			.Add("need", 200.0)
			.Add("title", "私人飞行员")
			.Add("desc", "收集 [need] 飞机奖励。"),
		
		new DSO()
			.Add("id", "pr7")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 5.0e5)
			.Add("title", "巨大都市")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "hc7")
			.Add("type", MissionType.HaveNumCars)
			.Add("need", 20.0)
			.Add("title", "巨大舰队")
			.Add("desc", "在你的城市中拥有 [need] 种汽车类型。"),
		
		new DSO()
			.Add("id", "pr6")
			.Add("type", MissionType.PopulationReached)
			.Add("need", 1.0e6)
			.Add("title", "城邦国家")
			.Add("desc", "达到所需人口[need]。"),
		
		new DSO()
			.Add("id", "pl2")
			.Add("type", MissionType.BuildLvlPower)
			.Add("need", 15.0)
			.Add("title", "电力满满")
			.Add("desc", "在你的城市中拥有 [need] 个风力发电机。")
					};

	/// <summary>
	/// This is null when every mission id is completed, or when a forced id matched nothing
	/// uncompleted. Every method here checks for null before reading it.
	/// </summary>
	private static DSO curMission;
	/// <summary>
	/// Progress is in the same units as the current mission's need, such as a count or a
	/// population. It is reset to 0 only in CompleteCurrentMission, so a mission chosen by
	/// FindCurMission inherits whatever value is already here.
	/// </summary>
	public static double curMissionProg = 0;
	
	/// <summary>
	/// Finds the current mission's position by reference in items and pays ten per position. The
	/// first entry pays 10, pr1 at position 3 pays 30 and the last entry pays 500. Returns 0 when
	/// there is no current mission or it is not found in the list.
	/// </summary>
	public static int RewardForCurrentMission() {
		if(curMission == null)
			return 0;
		for(int i=0; i<items.Count; i++) {
			if(items[i] == curMission) {
				return (i+1) * 10;	
			}
		}	
		return 0;	
	}
	
	public static DSO CurrentMission() {
		return curMission;
	}
	
	/// <summary>
	/// Returns None instead of null so callers can compare the type directly without their own null
	/// check.
	/// </summary>
	public static MissionType CurMissionType() {
		if(curMission == null)
			return MissionType.None;
		else
			return (MissionType)curMission["type"];
	}
	
	/// <summary>
	/// Adds a delta to progress, which suits counted events such as bonuses collected or buildings
	/// built. A negative amount lowers progress.
	/// </summary>
	public static void AddProgress(double amt) {
		curMissionProg += amt;
		CheckProgress();
	}
	
	/// <summary>
	/// Only ever raises progress, which suits absolute readings such as population. If progress is
	/// 6000 and prog is 4000, progress stays 6000, so a mission that already reached its need stays
	/// collectable.
	/// </summary>
	public static void SetProgress(double prog) {
		if(prog > curMissionProg){
			curMissionProg = prog;
		}
		CheckProgress();
	}
	
	/// <summary>
	/// Only signals the HUD; it never completes a mission. Completion waits for
	/// CompleteCurrentMission, which the collect button calls. Once need is met, the mission
	/// attract turns on, and for tut1 or tut2 the matching build or upgrades attract turns off.
	/// </summary>
	public static void CheckProgress() {
		if(curMission != null) {
			if(curMissionProg >= (double)curMission["need"]) {
				Hud.instance.SetMissionAttract(true);
				if(curMission != null) {
					if((string)curMission["id"] == 	"tut1") { Hud.instance.SetBuildAttract(false); }
					if((string)curMission["id"] == 	"tut2") { Hud.instance.SetUpgradesAttract(false); }
				}
			}
		}
	}
	
	/// <summary>
	/// The order of steps matters. The reward is read before curMission is cleared, because
	/// RewardForCurrentMission needs it. The id is recorded before FindCurMission so the search
	/// skips it. Progress is zeroed so the next mission starts fresh. Player.Save runs last so it
	/// stores the new bux and the new completed entry. Does nothing when there is no current
	/// mission.
	/// </summary>
	public static void CompleteCurrentMission()	{
		if(curMission != null) {
			Player.bux += RewardForCurrentMission();
			completed[(string)curMission["id"]] = 1;
			curMission = null;
			curMissionProg = 0;
			FindCurMission();
			Player.Save();
		}
	}
	
	/// <summary>
	/// With no forceID, takes the first uncompleted mission in list order. With a forceID, takes
	/// only that id, and only if it is uncompleted; otherwise curMission stays null. Progress is
	/// not reset here, so existing progress counts toward the mission chosen.
	/// </summary>
	public static void FindCurMission(string forceID = null) {
		Debug.Log("FindCurMission: " + forceID);
		curMission = null;
		int i;
		for(i=0; i<items.Count; i++)
		{
			DSO item = items[i];
			if (!completed.ContainsKey((string)item["id"])){
				if(forceID == null || forceID == (string)item["id"]){
					curMission = item;
					Debug.Log("Found curMission: " + (string)curMission["id"]);
					break;
				}
			}
		}
		// Runs before the attract settings below so that a reselected mission whose need is
		// already met lights the mission attract right away.
		CheckProgress();
		// The build attract stays on only while tut1 is current and unmet, and the upgrades
		// attract likewise only for tut2; any other mission clears both. When no mission is
		// current, both flags keep their previous state.
		if(curMission != null) {
			if((string)curMission["id"] == 	"tut1" && curMissionProg < (double)curMission["need"]) {
				Hud.instance.SetBuildAttract(true);
			} else {
				Hud.instance.SetBuildAttract(false);
			}
			if((string)curMission["id"] == 	"tut2" && curMissionProg < (double)curMission["need"]) {
				Hud.instance.SetUpgradesAttract(true);
			} else {
				Hud.instance.SetUpgradesAttract(false);
			}
		}
	}
	
	/// <summary>
	/// Stores the caller's dictionary object itself, so later completions write into that same
	/// dictionary. Selects the current mission before the duplicate-id scan runs.
	/// </summary>
	public static void LoadCompleted(Dictionary<string, int> newCompl) {
		completed = newCompl;
		FindCurMission();
		
		Dictionary<string, int> uniqueIds = new Dictionary<string, int>();
		
		// Shows one dialog for each repeat of an id. An id that appears three times produces two
		// dialogs. ShowDialog queues them, and they show nothing while City.AUTOMATE is set.
		for(int i=0; i<items.Count; i++) {
			string id = (string)items[i]["id"];
			if(uniqueIds.ContainsKey(id)) {
				// dup id
				NavController.ShowDialog("Duplicate Mission ID", 
					"More than 1 mission defined with the id: " + id, 
					string.Empty, "继续");
			} else {
				uniqueIds[id] = 1;
			}
		}
	}
}
