/*
 * Keeps a static catalogue of upgrade definitions and the player's progress against it: how many
 * times each upgrade id was bought (uCounts) and a running total for each UpgradeVar (uvars).
 * LoadCounts installs a count map, zeroes every total and rebuilds each one as the sum of count
 * times varDelta over every catalogue entry that feeds that variable. Other code reads the totals
 * through GetVar, which returns 0 for any variable never set. ClearCounts zeroes only the non-epic
 * counts and totals, so tier 0 progress survives it. IsTierComplete and RemainEpicCount compare
 * counts with each entry's max to report how much of a tier is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every member is static, so there is one catalogue, one count map and one set of totals per
/// process, shared by every caller.
/// </summary>
public static class UpgradeDefs {
    public static double RefAmt = 1000000;
    /// <summary>
    /// Totals are keyed by the enum member's name, not its value. The reset helpers use the "Epic"
    /// prefix of that name to decide whether a total counts as epic.
    /// </summary>
    static Dictionary<string,double> uvars = new Dictionary<string, double>();
    /// <summary>
    /// Caches each enum value's name under its integer value. UpgradeVarName fills it on first
    /// lookup and reads it afterwards.
    /// </summary>
    static Dictionary<int,string> unames = new Dictionary<int, string>();
    /// <summary>
    /// Maps an upgrade id to its purchase count. A missing id counts as zero purchases in every
    /// method here. LoadCounts replaces this whole field, so a reference taken before a load still
    /// points at the old map.
    /// </summary>
    public static Dictionary<string,int> uCounts = new Dictionary<string, int>();
    /// <summary>
    /// Each entry holds three variants of icon, title and description, numbered 0 to 2.
    /// Descriptions carry an [amt] placeholder, and btn holds button text. The methods below unbox
    /// with exact casts, so "t" and "max" must be stored as ints, "varDelta" as a double (hence
    /// 15.0 rather than 15), "id" as a string and "var" as an UpgradeVar; a wrong boxed type throws
    /// InvalidCastException. Tier 0 entries use vars whose names start with "Epic", tiers 1 to 8
    /// use others. The empty entries before tiers 2 to 8 have no "id", so every loop skips them.
    /// Several ids feed one var (ltax0, ltax2 and ltax4 all feed AllLotMult). dispDelta and
    /// varDelta differ in scale (10 against 0.1, 15 against 15000.0), and only varDelta reaches the
    /// totals here.
    /// </summary>
    public static List<DSO> items = new List<DSO> {
//      ---------- 1
        new DSO {
            {"icon0","icon1"},
            {"icon1","icon47"},
            {"icon2","icon1"},
            {"title0","置业税"},
            {"title1","月球置业税"},
            {"title2","置业税"},
            {"desc0","建筑收入增加 [amt]%"},
            {"desc1","建筑收入增加 [amt]%"},
            {"desc2","建筑收入增加 [amt]%"},
            {"t",1},
            {"id","ltax0"},
            {"var",UpgradeVar.AllLotMult},
            {"max",50},
            {"dispDelta",10},
            {"varDelta",0.1},
            {"bcp",0.0000213},
            {"eD",0.05},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon2"},
            {"icon1","icon2"},
            {"icon2","icon2"},
            {"title0","车辆费"},
            {"title1","低重力执照费"},
            {"title2","车辆费"},
            {"desc0","每个车辆种类赚取<sprite=1>[amt]/秒"},
            {"desc1","每个车辆种类赚取<sprite=1>[amt]/秒"},
            {"desc2","每个车辆种类赚取<sprite=1>[amt]/秒"},
            {"t",1},
            {"id","ctax0"},
            {"var",UpgradeVar.CarEarnAmt},
            {"max",20},
            {"dispDelta",15},
            {"varDelta",15.0},
            {"bcp",0.000157},
            {"eD",0.07},
            {"btn","增加15"},
        },
        new DSO {
            {"icon0","icon3"},
            {"icon1","icon48"},
            {"icon2","icon3"},
            {"title0","票价指标"},
            {"title1","车胎充气费"},
            {"title2","票价指标"},
            {"desc0","车辆金钱奖励增加[amt]%"},
            {"desc1","车辆金钱奖励增加[amt]%"},
            {"desc2","车辆金钱奖励增加[amt]%"},
            {"t",1},
            {"id","cgift0"},
            {"var",UpgradeVar.CarGiftMult},
            {"max",10},
            {"dispDelta",10},
            {"varDelta",0.1},
            {"bcp",0.00062},
            {"eD",0.10735},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon4"},
            {"icon1","icon4"},
            {"icon2","icon4"},
            {"title0","装备升级"},
            {"title1","低重力装备"},
            {"title2","装备升级"},
            {"desc0","建造时间减少[amt]秒"},
            {"desc1","建造时间减少[amt]秒"},
            {"desc2","建造时间减少[amt]秒"},
            {"t",1},
            {"id","boff0"},
            {"var",UpgradeVar.BuildTimeOff},
            {"max",5},
            {"dispDelta",2},
            {"varDelta",2.0},
            {"bcp",0.0487},
            {"eD",0.06},
            {"btn","减少2"},
        },
//      ---------- 2
        new DSO {},
        new DSO {
            {"icon0","icon10"},
            {"icon1","icon49"},
            {"icon2","icon10"},
            {"title0","房屋税"},
            {"title1","月球移动费"},
            {"title2","房屋税"},
            {"desc0","居住建筑收入增加[amt]%"},
            {"desc1","居住建筑收入增加[amt]%"},
            {"desc2","居住建筑收入增加[amt]%"},
            {"t",2},
            {"id","rtax0"},
            {"var",UpgradeVar.ResEarnMult},
            {"max",50},
            {"dispDelta",15},
            {"varDelta",0.15},
            {"bcp",0.089},
            {"eD",0.0025},
            {"btn","增加15%"},
        },
        new DSO {
            {"icon0","icon6"},
            {"icon1","icon6"},
            {"icon2","icon6"},
            {"title0","服务特准"},
            {"title1","月球服务特准"},
            {"title2","服务特准"},
            {"desc0","服务建筑收入增加[amt]%"},
            {"desc1","服务建筑收入增加[amt]%"},
            {"desc2","服务建筑收入增加[amt]%"},
            {"t",2},
            {"id","stax0"},
            {"var",UpgradeVar.ServEarnMult},
            {"max",5},
            {"dispDelta",150},
            {"varDelta",1.5},
            {"bcp",0.1155},
            {"eD",0.08},
            {"btn","增加150%"},
        },
        new DSO {
            {"icon0","icon7"},
            {"icon1","icon50"},
            {"icon2","icon7"},
            {"title0","过路费"},
            {"title1","地球燃油税"},
            {"title2","过路费"},
            {"desc0","汽车收入翻倍[amt]倍"},
            {"desc1","汽车收入翻倍[amt]倍"},
            {"desc2","汽车收入翻倍[amt]倍"},
            {"t",2},
            {"id","ctax1"},
            {"var",UpgradeVar.CarEarnMult},
            {"max",3},
            {"dispDelta",2},
            {"varDelta",2.0},
            {"bcp",0.1548},
            {"eD",0.15},
            {"btn","增加2倍"},
        },
        new DSO {
            {"icon0","icon8"},
            {"icon1","icon8"},
            {"icon2","icon8"},
            {"title0","共享车辆服务"},
            {"title1","月池服务"},
            {"title2","共享车辆服务"},
            {"desc0","车辆金钱奖励增加[amt]%"},
            {"desc1","车辆金钱奖励增加[amt]%"},
            {"desc2","车辆金钱奖励增加[amt]%"},
            {"t",2},
            {"id","cgift1"},
            {"var",UpgradeVar.CarGiftMult},
            {"max",10},
            {"dispDelta",30},
            {"varDelta",0.3},
            {"bcp",0.3323},
            {"eD",0.0352},
            {"btn","增加30%"},
        },
//      ---------- 3
        new DSO {},
        new DSO {
            {"icon0","icon9"},
            {"icon1","icon9"},
            {"icon2","icon9"},
            {"title0","自动驾驶"},
            {"title1","智能道路费"},
            {"title2","自动驾驶"},
            {"desc0","每个车辆种类额外赚取<sprite=1>[amt]/秒"},
            {"desc1","每个车辆种类额外赚取<sprite=1>[amt]/秒"},
            {"desc2","每个车辆种类额外赚取<sprite=1>[amt]/秒"},
            {"t",3},
            {"id","ctax2"},
            {"var",UpgradeVar.CarEarnAmt},
            {"max",25},
            {"dispDelta",75},
            {"varDelta",75.0},
            {"bcp",0.19},
            {"eD",0.02},
            {"btn","增加75"},
        },
        new DSO {
            {"icon0","icon5"},
            {"icon1","icon51"},
            {"icon2","icon5"},
            {"title0","商业税"},
            {"title1","地球贸易税"},
            {"title2","地球贸易税"},
            {"desc0","商业建筑收入增加[amt]%"},
            {"desc1","商业建筑收入增加[amt]%"},
            {"desc2","商业建筑收入增加[amt]%"},
            {"t",3},
            {"id","btax0"},
            {"var",UpgradeVar.BusEarnMult},
            {"max",50},
            {"dispDelta",15},
            {"varDelta",0.15},
            {"bcp",0.0836},
            {"eD",0.01},
            {"btn","增加15%"},
        },
        new DSO {
            {"icon0","icon11"},
            {"icon1","icon11"},
            {"icon2","icon11"},
            {"title0","建筑机器人"},
            {"title1","月球建筑机器人"},
            {"title2","月球建筑机器人"},
            {"desc0","游戏中每[amt] 秒自动建造"},
            {"desc1","游戏中每[amt] 秒自动建造"},
            {"desc2","游戏中每[amt] 秒自动建造"},
            {"t",3},
            {"id","ab11"},
            {"var",UpgradeVar.ABuild11S},
            {"max",5},
            {"dispDelta",1},
            {"varDelta",-1.0},
            {"bcp",0.608},
            {"eD",0.0942},
            {"btn","减少1"},
        },
        new DSO {
            {"icon0","icon12"},
            {"icon1","icon52"},
            {"icon2","icon12"},
            {"title0","土地税"},
            {"title1","月球岩石税"},
            {"title2","月球岩石税"},
            {"desc0","大型地块收入增加[amt]%"},
            {"desc1","大型地块收入增加[amt]%"},
            {"desc2","大型地块收入增加[amt]%"},
            {"t",3},
            {"id","ltax1"},
            {"var",UpgradeVar.LargeLotMult},
            {"max",10},
            {"dispDelta",50},
            {"varDelta",0.5},
            {"bcp",0.5757},
            {"eD",0.05},
            {"btn","增加50%"},
        },
//      ---------- 4
        new DSO {},
        new DSO {
            {"icon0","icon13"},
            {"icon1","icon13"},
            {"icon2","icon13"},
            {"title0","排放税"},
            {"title1","排放税"},
            {"title2","排放税"},
            {"desc0","车辆金钱奖励增加[amt]%"},
            {"desc1","车辆金钱奖励增加[amt]%"},
            {"desc2","车辆金钱奖励增加[amt]%"},
            {"t",4},
            {"id","cgift2"},
            {"var",UpgradeVar.CarGiftMult},
            {"max",20},
            {"dispDelta",15},
            {"varDelta",0.15},
            {"bcp",4.82 },
            {"eD",0.01},
            {"btn","增加15%"},
        },
        new DSO {
            {"icon0","icon14"},
            {"icon1","icon14"},
            {"icon2","icon14"},
            {"title0","屋顶太阳能板"},
            {"title1","屋顶太阳能板"},
            {"title2","屋顶太阳能板"},
            {"desc0","建筑收入增加 [amt]%"},
            {"desc1","建筑收入增加 [amt]%"},
            {"desc2","建筑收入增加 [amt]%"},
            {"t",4},
            {"id","ltax2"},
            {"var",UpgradeVar.AllLotMult},
            {"max",5},
            {"dispDelta",100},
            {"varDelta",1.0},
            {"bcp",2.63},
            {"eD",0.08},
            {"btn","增加100%"},
        },
        new DSO {
            {"icon0","icon15"},
            {"icon1","icon15"},
            {"icon2","icon15"},
            {"title0","建筑规范"},
            {"title1","纳米管原料"},
            {"title2","建筑规范"},
            {"desc0","每次建筑+[amt]等级"},
            {"desc1","每次建筑+[amt]等级"},
            {"desc2","每次建筑+[amt]等级"},
            {"t",4},
            {"id","bumult"},
            {"var",UpgradeVar.BuildUpgradeMult},
            {"max",1},
            {"dispDelta",1},
            {"varDelta",1.0},
            {"bcp",0.0529 },
            {"eD",1.0},
            {"btn","增加1"},
        },
        new DSO {
            {"icon0","icon16"},
            {"icon1","icon53"},
            {"icon2","icon16"},
            {"title0","航班费"},
            {"title1","轨道费"},
            {"title2","轨道费"},
            {"desc0","每个飞机赚取额外<sprite=1>[amt]k/秒"},
            {"desc1","每个卫星赚取额外<sprite=1>[amt]k/秒"},
            {"desc2","每个飞机赚取额外<sprite=1>[amt]k/秒"},
            {"t",4},
            {"id","atax0"},
            {"var",UpgradeVar.PlaneEarnAmt},
            {"max",10},
            {"dispDelta",15},
            {"varDelta",15000.0},
            {"bcp",0.06115 },
            {"eD",0.1},
            {"btn","增加15K"},
        },
//      ---------- 5
        new DSO {},
        new DSO {
            {"icon0","icon17"},
            {"icon1","icon54"},
            {"icon2","icon17"},
            {"title0","行李费"},
            {"title1","卫星通讯费"},
            {"title2","行李费"},
            {"desc0","飞机金钱奖励提升[amt]%"},
            {"desc1","卫星金钱奖励提升[amt]%"},
            {"desc2","飞机金钱奖励提升[amt]%"},
            {"t",5},
            {"id","pgift0"},
            {"var",UpgradeVar.PlaneGiftMult},
            {"max",10},
            {"dispDelta",50},
            {"varDelta",0.5},
            {"bcp",112.00 },
            {"eD",0.009},
            {"btn","增加50%"},
        },
        new DSO {
            {"icon0","icon18"},
            {"icon1","icon18"},
            {"icon2","icon18"},
            {"title0","服务检查"},
            {"title1","服务检查"},
            {"title2","服务检查"},
            {"desc0","服务建筑收入增加[amt]%"},
            {"desc1","服务建筑收入增加[amt]%"},
            {"desc2","服务建筑收入增加[amt]%"},
            {"t",5},
            {"id","stax1"},
            {"var",UpgradeVar.ServEarnMult},
            {"max",10},
            {"dispDelta",100},
            {"varDelta",1.0},
            {"bcp",54.65 },
            {"eD",0.02},
            {"btn","增加100%"},
        },
        new DSO {
            {"icon0","icon19"},
            {"icon1","icon55"},
            {"icon2","icon19"},
            {"title0","抵港税"},
            {"title1","采矿收益"},
            {"title2","抵港税"},
            {"desc0","每个船只赚取<sprite=1>[amt]k/秒"},
            {"desc1","每个月球车赚取<sprite=1>[amt]k/秒"},
            {"desc2","每个船只赚取<sprite=1>[amt]k/秒"},
            {"t",5},
            {"id","ntax0"},
            {"var",UpgradeVar.BoatEarnAmt},
            {"max",10},
            {"dispDelta",200},
            {"varDelta",200000.0},
            {"bcp",128.0 },
            {"eD",0.018},
            {"btn","增加200k"},
        },
        new DSO {
            {"icon0","icon20"},
            {"icon1","icon20"},
            {"icon2","icon20"},
            {"title0","机器人升级"},
            {"title1","月球机器人升级"},
            {"title2","机器人升级"},
            {"desc0","增加自动建筑速度 [amt]%"},
            {"desc1","增加自动建筑速度 [amt]%"},
            {"desc2","增加自动建筑速度 [amt]%"},
            {"t",5},
            {"id","botsp"},
            {"var",UpgradeVar.BotSpeedMult},
            {"max",20},
            {"dispDelta",10},
            {"varDelta",0.1},
            {"bcp",16.4 },
            {"eD",0.018},
            {"btn","增加10%"},
        },
//      ---------- 6
        new DSO {},
        new DSO {
            {"icon0","icon21"},
            {"icon1","icon56"},
            {"icon2","icon21"},
            {"title0","货运费"},
            {"title1","月球车升级"},
            {"title2","货运费"},
            {"desc0","船只金钱奖励提升[amt]%"},
            {"desc1","月球车金钱奖励提升[amt]%"},
            {"desc2","船只金钱奖励提升[amt]%"},
            {"t",6},
            {"id","ngift0"},
            {"var",UpgradeVar.BoatGiftMult},
            {"max",20},
            {"dispDelta",15},
            {"varDelta",0.15},
            {"bcp",80.0 },
            {"eD",0.009},
            {"btn","增加15%"},
        },
        new DSO {
            {"icon0","icon22"},
            {"icon1","icon22"},
            {"icon2","icon22"},
            {"title0","本地商店促销"},
            {"title1","月球商店促销"},
            {"title2","本地商店促销"},
            {"desc0","商业建筑收入增加[amt]%"},
            {"desc1","商业建筑收入增加[amt]%"},
            {"desc2","商业建筑收入增加[amt]%"},
            {"t",6},
            {"id","btax1"},
            {"var",UpgradeVar.BusEarnMult},
            {"max",10},
            {"dispDelta",100},
            {"varDelta",1.0},
            {"bcp",1645.0 },
            {"eD",0.004},
            {"btn","增加100%"},
        },
        new DSO {
            {"icon0","icon23"},
            {"icon1","icon57"},
            {"icon2","icon23"},
            {"title0","次级承包"},
            {"title1","激光焊接"},
            {"title2","次级承包"},
            {"desc0","建造时间减少[amt]秒"},
            {"desc1","建造时间减少[amt]秒"},
            {"desc2","建造时间减少[amt]秒"},
            {"t",6},
            {"id","boff1"},
            {"var",UpgradeVar.BuildTimeOff},
            {"max",5},
            {"dispDelta",4},
            {"varDelta",4.0},
            {"bcp",16.86},
            {"eD",0.0942},
            {"btn","减少4"},
        },
        new DSO {
            {"icon0","icon24"},
            {"icon1","icon58"},
            {"icon2","icon24"},
            {"title0","租赁税"},
            {"title1","假期租赁费"},
            {"title2","租赁税"},
            {"desc0","居住建筑收入增加[amt]%"},
            {"desc1","居住建筑收入增加[amt]%"},
            {"desc2","居住建筑收入增加[amt]%"},
            {"t",6},
            {"id","rtax1"},
            {"var",UpgradeVar.ResEarnMult},
            {"max",50},
            {"dispDelta",20},
            {"varDelta",0.2},
            {"bcp",6.25},
            {"eD",0.01},
            {"btn","增加20%"},
        },
//      ---------- 7
        new DSO {},
        new DSO {
            {"icon0","icon25"},
            {"icon1","icon59"},
            {"icon2","icon25"},
            {"title0","清洁能源点数"},
            {"title1","月球能源点数"},
            {"title2","清洁能源点数"},
            {"desc0","每个风机赚取[amt]百万"},
            {"desc1","每个太阳能板赚取[amt]百万"},
            {"desc2","每个风机赚取[amt]百万"},
            {"t",7},
            {"id","ple1"},
            {"var",UpgradeVar.PowerEarnAmt},
            {"max",1},
            {"dispDelta",1},
            {"varDelta",1000000.0},
            {"bcp",14.48},
            {"eD",0.5},
            {"btn","增加1百万"},
        },
        new DSO {
            {"icon0","icon26"},
            {"icon1","icon26"},
            {"icon2","icon26"},
            {"title0","运输调查"},
            {"title1","月球运输调查"},
            {"title2","运输调查"},
            {"desc0","增加运输收入[amt]%"},
            {"desc1","增加运输收入[amt]%"},
            {"desc2","增加运输收入[amt]%"},
            {"t",7},
            {"id","vtax0"},
            {"var",UpgradeVar.VehicleEarnMult},
            {"max",20},
            {"dispDelta",15},
            {"varDelta",0.15},
            {"bcp",1994.0 },
            {"eD",0.004},
            {"btn","增加15%"},
        },
        new DSO {
            {"icon0","icon27"},
            {"icon1","icon60"},
            {"icon2","icon27"},
            {"title0","精简机构"},
            {"title1","月面土砖块"},
            {"title2","精简机构"},
            {"desc0","建造时间减少[amt]秒"},
            {"desc1","建造时间减少[amt]秒"},
            {"desc2","建造时间减少[amt]秒"},
            {"t",7},
            {"id","boff2"},
            {"var",UpgradeVar.BuildTimeOff},
            {"max",10},
            {"dispDelta",2},
            {"varDelta",2.0},
            {"bcp",5280.0 },
            {"eD",0.01},
            {"btn","减少2"},
        },
        new DSO {
            {"icon0","icon28"},
            {"icon1","icon28"},
            {"icon2","icon28"},
            {"title0","建筑规范"},
            {"title1","智能建造"},
            {"title2","建筑规范"},
            {"desc0","所有建筑等级提高[amt]"},
            {"desc1","所有建筑等级提高[amt]"},
            {"desc2","所有建筑等级提高[amt]"},
            {"t",7},
            {"id","al0"},
            {"var",UpgradeVar.AddLotLvl},
            {"max",10},
            {"dispDelta",1},
            {"varDelta",1.0},
            {"bcp",13740.0 },
            {"eD",0.008},
            {"btn","增加1"},
        },
//      ---------- 8
        new DSO {},
        new DSO {
            {"icon0","icon29"},
            {"icon1","icon61"},
            {"icon2","icon29"},
            {"title0","线路升级"},
            {"title1","无线电力传输"},
            {"title2","线路升级"},
            {"desc0","每个地块电力收入增加[amt]%"},
            {"desc1","每个地块电力收入增加[amt]%"},
            {"desc2","每个地块电力收入增加[amt]%"},
            {"t",8},
            {"id","pcst0"},
            {"var",UpgradeVar.PowerLotMult},
            {"max",15},
            {"dispDelta",20},
            {"varDelta",0.2},
            {"bcp",1.174},
            {"eD",0.06},
            {"btn","增加20%"},
        },
        new DSO {
            {"icon0","icon30"},
            {"icon1","icon62"},
            {"icon2","icon30"},
            {"title0","土地税"},
            {"title1","穹顶税"},
            {"title2","土地税"},
            {"desc0","建筑收入增加 [amt]%"},
            {"desc1","建筑收入增加 [amt]%"},
            {"desc2","建筑收入增加 [amt]%"},
            {"t",8},
            {"id","ltax4"},
            {"var",UpgradeVar.AllLotMult},
            {"max",50},
            {"dispDelta",10},
            {"varDelta",0.1},
            {"bcp",714.0 },
            {"eD",0.005},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon31"},
            {"icon1","icon63"},
            {"icon2","icon31"},
            {"title0","国际机场"},
            {"title1","太空碎片费"},
            {"title2","国际机场"},
            {"desc0","每个飞机赚取额外<sprite=1>[amt]k/秒"},
            {"desc1","每个卫星赚取额外<sprite=1>[amt]k/秒"},
            {"desc2","每个飞机赚取额外<sprite=1>[amt]k/秒"},
            {"t",8},
            {"id","atax1"},
            {"var",UpgradeVar.PlaneEarnAmt},
            {"max",10},
            {"dispDelta",500},
            {"varDelta",500000.0},
            {"bcp",95000.0 },
            {"eD",0.006},
            {"btn","增加0.5百万"},
        },
        new DSO {
            {"icon0","icon32"},
            {"icon1","icon64"},
            {"icon2","icon32"},
            {"title0","收入税"},
            {"title1","月球市民税"},
            {"title2","收入税"},
            {"desc0","每个居民赚取<sprite=1>[amt]k/秒"},
            {"desc1","每个居民赚取<sprite=1>[amt]k/秒"},
            {"desc2","每个居民赚取<sprite=1>[amt]k/秒"},
            {"t",8},
            {"id","ptax0"},
            {"var",UpgradeVar.PopEarnAmt},
            {"max",3},
            {"dispDelta",1},
            {"varDelta",1000.0},
            {"bcp",1203000.0 },
            {"eD",0.005},
            {"btn","增加1000"},
        },
//      ---------- 0 __ EPIC
        new DSO {
            {"icon0","icon34"},
            {"icon1","icon34"},
            {"icon2","icon34"},
            {"title0","每日贸易"},
            {"title1","每日贸易"},
            {"title2","每日贸易"},
            {"desc0","银行储蓄时间增加 [amt]%"},
            {"desc1","银行储蓄时间增加 [amt]%"},
            {"desc2","银行储蓄时间增加 [amt]%"},
            {"t",0},
            {"id","ebmult"},
            {"var",UpgradeVar.EpicBankCapMult},
            {"max",10},
            {"dispDelta",25},
            {"varDelta",0.25},
            {"bcp",0.00001},
            {"eD",0.1474},
            {"btn","增加25%"},
        },
        new DSO {
            {"icon0","icon35"},
            {"icon1","icon35"},
            {"icon2","icon35"},
            {"title0","财富之路"},
            {"title1","财富之路"},
            {"title2","财富之路"},
            {"desc0","汽车金钱奖励出现时间减少[amt] 秒"},
            {"desc1","汽车金钱奖励出现时间减少[amt] 秒"},
            {"desc2","汽车金钱奖励出现时间减少[amt] 秒"},
            {"t",0},
            {"id","eccrate"},
            {"var",UpgradeVar.EpicCarCoinRate},
            {"max",10},
            {"dispDelta",2},
            {"varDelta",2.0},
            {"bcp",0.0001903},
            {"eD",0.03},
            {"btn","减少2"},
        },
        new DSO {
            {"icon0","icon36"},
            {"icon1","icon36"},
            {"icon2","icon36"},
            {"title0","智能电网"},
            {"title1","智能电网"},
            {"title2","智能电网"},
            {"desc0","每个建筑的电力收入增加[amt]%"},
            {"desc1","每个建筑的电力收入增加[amt]%"},
            {"desc2","每个建筑的电力收入增加[amt]%"},
            {"t",0},
            {"id","epmult"},
            {"var",UpgradeVar.EpicPowerLotMult},
            {"max",10},
            {"dispDelta",20},
            {"varDelta",0.2},
            {"bcp",0.0000971},
            {"eD",0.075},
            {"btn","增加20%"},
        },
        new DSO {
            {"icon0","icon33"},
            {"icon1","icon33"},
            {"icon2","icon33"},
            {"title0","自动销售"},
            {"title1","自动销售"},
            {"title2","自动销售"},
            {"desc0","汽车费用减少[amt]%"},
            {"desc1","汽车费用减少[amt]%"},
            {"desc2","汽车费用减少[amt]%"},
            {"t",0},
            {"id","ecarcost"},
            {"var",UpgradeVar.EpicCarCostMult},
            {"max",10},
            {"dispDelta",5},
            {"varDelta",-0.05},
            {"bcp",0.000004},
            {"eD",0.1305},
            {"btn","减少5%"},
        },
        new DSO {
            {"icon0","icon37"},
            {"icon1","icon65"},
            {"icon2","icon37"},
            {"title0","航空航天研究"},
            {"title1","航空航天研究"},
            {"title2","航空航天研究"},
            {"desc0","飞机费用减少 [amt]%"},
            {"desc1","卫星费用减少 [amt]%"},
            {"desc2","飞机费用减少 [amt]%"},
            {"t",0},
            {"id","eacost"},
            {"var",UpgradeVar.EpicPlaneCostMult},
            {"max",10},
            {"dispDelta",5},
            {"varDelta",-0.05},
            {"bcp",0.000008},
            {"eD",0.1305},
            {"btn","减少5%"},
        },
        new DSO {
            {"icon0","icon44"},
            {"icon1","icon66"},
            {"icon2","icon44"},
            {"title0","干船坞"},
            {"title1","月球车车库"},
            {"title2","干船坞"},
            {"desc0","船只费用减少[amt]%"},
            {"desc1","月球车费用减少[amt]%"},
            {"desc2","船只费用减少[amt]%"},
            {"t",0},
            {"id","ebcost"},
            {"var",UpgradeVar.EpicBoatCostMult},
            {"max",10},
            {"dispDelta",5},
            {"varDelta",-0.05},
            {"bcp",0.00003},
            {"eD",0.1305},
            {"btn","减少5%"},
        },
        new DSO {
            {"icon0","icon38"},
            {"icon1","icon38"},
            {"icon2","icon38"},
            {"title0","原子计时"},
            {"title1","原子计时"},
            {"title2","原子计时"},
            {"desc0","加速时间增加[amt]分钟"},
            {"desc1","加速时间增加[amt]分钟"},
            {"desc2","加速时间增加[amt]分钟"},
            {"t",0},
            {"id","edtamt"},
            {"var",UpgradeVar.EpicDTAmt},
            {"max",5},
            {"dispDelta",5},
            {"varDelta",5.0},
            {"bcp",0.0005},
            {"eD",0.05},
            {"btn","增加5分钟"},
        },
        new DSO {
            {"icon0","icon39"},
            {"icon1","icon39"},
            {"icon2","icon39"},
            {"title0","市场收益"},
            {"title1","市场收益"},
            {"title2","市场收益"},
            {"desc0","银行储蓄比率增加[amt]%"},
            {"desc1","银行储蓄比率增加[amt]%"},
            {"desc2","银行储蓄比率增加[amt]%"},
            {"t",0},
            {"id","eirate"},
            {"var",UpgradeVar.EpicIEMult},
            {"max",10},
            {"dispDelta",1},
            {"varDelta",1.0},
            {"bcp",0.00031},
            {"eD",0.03},
            {"btn","增加1%"},
        },
        new DSO {
            {"icon0","icon40"},
            {"icon1","icon40"},
            {"icon2","icon40"},
            {"title0","停车收费女郎"},
            {"title1","停车收费女郎"},
            {"title2","停车收费女郎"},
            {"desc0","大型车奖励几率增加[amt]%"},
            {"desc1","大型车奖励几率增加[amt]%"},
            {"desc2","大型车奖励几率增加[amt]%"},
            {"t",0},
            {"id","eLCC"},
            {"var",UpgradeVar.EpicLCC},
            {"max",5},
            {"dispDelta",10},
            {"varDelta",1.0},
            {"bcp",0.00007},
            {"eD",0.08},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon41"},
            {"icon1","icon67"},
            {"icon2","icon41"},
            {"title0","自动驾驶"},
            {"title1","卫星提速"},
            {"title2","自动驾驶"},
            {"desc0","大型飞机奖励几率增加[amt]%"},
            {"desc1","大型卫星奖励几率增加[amt]%"},
            {"desc2","大型飞机奖励几率增加[amt]%"},
            {"t",0},
            {"id","eLPC"},
            {"var",UpgradeVar.EpicLPC},
            {"max",5},
            {"dispDelta",10},
            {"varDelta",1.0},
            {"bcp",0.0002},
            {"eD",0.08},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon42"},
            {"icon1","icon68"},
            {"icon2","icon42"},
            {"title0","沉船宝藏"},
            {"title1","矿产押金"},
            {"title2","沉船宝藏"},
            {"desc0","大型船只奖励几率增加[amt]%"},
            {"desc1","大型月球车奖励几率增加[amt]%"},
            {"desc2","大型船只奖励几率增加[amt]%"},
            {"t",0},
            {"id","eLBC"},
            {"var",UpgradeVar.EpicLBC},
            {"max",5},
            {"dispDelta",10},
            {"varDelta",1.0},
            {"bcp",0.0004},
            {"eD",0.08},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon43"},
            {"icon1","icon43"},
            {"icon2","icon43"},
            {"title0","看门人"},
            {"title1","看门人"},
            {"title2","看门人"},
            {"desc0","额外赚取 +[amt]%  <sprite=5>"},
            {"desc1","额外赚取 +[amt]%  <sprite=5>"},
            {"desc2","额外赚取 +[amt]%  <sprite=5>"},
            {"t",0},
            {"id","eKB"},
            {"var",UpgradeVar.EpicKeyBonus},
            {"max",5},
            {"dispDelta",10},
            {"varDelta",0.1},
            {"bcp",0.0008},
            {"eD",0.08},
            {"btn","增加10%"},
        },
        new DSO {
            {"icon0","icon45"},
            {"icon1","icon45"},
            {"icon2","icon45"},
            {"title0","房地产执照"},
            {"title1","房地产执照"},
            {"title2","房地产执照"},
            {"desc0","地块购买费用减少[amt]%"},
            {"desc1","地块购买费用减少[amt]%"},
            {"desc2","地块购买费用减少[amt]%"},
            {"t",0},
            {"id","eLCM"},
            {"var",UpgradeVar.EpicLotCostMult},
            {"max",10},
            {"dispDelta",5},
            {"varDelta",-0.05},
            {"bcp",0.00042},
            {"eD",0.06},
            {"btn","减少5%"},
        },
        new DSO {
            {"icon0","icon46"},
            {"icon1","icon46"},
            {"icon2","icon46"},
            {"title0","建筑延时"},
            {"title1","建筑延时"},
            {"title2","建筑延时"},
            {"desc0","建筑时间减少[amt]%"},
            {"desc1","建筑时间减少[amt]%"},
            {"desc2","建筑时间减少[amt]%"},
            {"t",0},
            {"id","eBTM"},
            {"var",UpgradeVar.EpicBuildTimeMult},
            {"max",10},
            {"dispDelta",5},
            {"varDelta",-0.05},
            {"bcp",0.00042},
            {"eD",0.06},
            {"btn","减少5%"},
        },
    };

    /// <summary>
    /// Treats a tier as complete when at most two of its entries are below max, not when all are
    /// maxed. For example, tier 3 has ctax2, btax0, ab11 and ltax1. With ab11 and ltax1 maxed,
    /// ctax2 at 10 of 25 and btax0 absent, two are unfinished and the result is true. If ltax1 were
    /// also at 9 of 10, the third unfinished entry makes it false. A tier number with no entries
    /// returns true. Passing 0 checks the epic entries under the same rule.
    /// </summary>
    public static bool IsTierComplete(int tNum) {
        int notComplete = 0;
        foreach (DSO item in items) {
            // The "t" check keeps entries without a tier out of the count, and the "id" check
            // keeps out the empty separators.
            if (item.ContainsKey("id") && item.ContainsKey("t") && ((int)item["t"]) == tNum) {
                string key = (string)item["id"];
                // An id never bought is missing from uCounts. Short-circuiting on ContainsKey
                // counts it as unfinished and avoids a KeyNotFoundException from the indexer.
                if (!uCounts.ContainsKey(key) || uCounts[key] < (int)item["max"]) {
                    notComplete++;
                    // Returns as soon as a third unfinished entry appears, so the remaining
                    // entries are not scanned.
                    if (notComplete > 2) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Resets progress for tiers 1 to 8 only. Epic counts and totals are left as they were, so the
    /// result matches what LoadCounts would build from the remaining epic counts.
    /// </summary>
    public static void ClearCounts() {
        foreach (DSO item in items) {
            // The "t > 0" test excludes tier 0, which keeps epic purchases.
            if (item.ContainsKey("id") && item.ContainsKey("t") && ((int)item["t"]) > 0) {
                string key = (string)item["id"];
                // Only ids already present are set to 0, and missing ids stay missing; both read
                // as zero purchases elsewhere. Because LoadCounts stores the caller's map by
                // reference, these writes also change that map.
                if (uCounts.ContainsKey(key)) {
                    uCounts[key]=0;
                }
            }
        }
        // Counts and totals must agree. Without this call, the non-epic totals would keep the
        // bonuses of purchases whose counts were just cleared.
        ResetNonEpicVars();
    }

    /// <summary>
    /// Rebuilds all totals from a count map. Several entries can feed one var, so their products
    /// add up. For example, cgift0 at 3 (3 × 0.1), cgift1 at 2 (2 × 0.3) and cgift2 at 0 give
    /// CarGiftMult 0.9. Negative deltas subtract in the same way: eLCM at 4 gives EpicLotCostMult
    /// −0.2. Counts are used as stored, with no comparison to max. Counts for ids not in the
    /// catalogue are ignored.
    /// </summary>
    public static void LoadCounts(Dictionary<string,int> newCounts) {
        // Reading Count throws NullReferenceException on a null map before any state has changed.
        Debug.Log("UpgradeDefs.LoadCounts: "+newCounts.Count);
        // The map is stored by reference, not copied. Later writes by ClearCounts, or by whoever
        // passed the map in, go to the same dictionary.
        uCounts=newCounts;
        // Both resets must run before the loop, or IncVar would add the loaded amounts on top of
        // totals left from an earlier load.
        ResetNonEpicVars();
        ResetEpicVars();
        foreach (DSO item in items) {
            if (item.ContainsKey("id")) {
                string key = (string)item["id"];
                if (uCounts.ContainsKey(key)) {
                    int count = uCounts[key];
                    // count times varDelta is the whole contribution of one entry. For example,
                    // ctax2 bought 4 times adds 4 × 75.0 = 300 to CarEarnAmt, on top of whatever
                    // ctax0 added earlier in the loop.
                    IncVar((UpgradeVar)item["var"], count * (double)item["varDelta"]);
                }
            }
        }
    }

    /// <summary>
    /// Counts the tier 0 entries that can still be bought, meaning those with no count or a count
    /// below max. With nothing bought, all 14 epic entries are counted and the result is 14. Once
    /// every epic entry reaches its max, the result is 0.
    /// </summary>
    public static int RemainEpicCount() {
        int tot = 0;
        foreach (DSO item in items) {
            if (item.ContainsKey("id")) {
                string key = (string)item["id"];
                // Reads "t" and "max" without ContainsKey checks. Any entry with an "id" must
                // therefore also carry both keys, or the indexer throws.
                int item_t = (int)item["t"];
                int item_max = (int)item["max"];
                if (item_t == 0) {
                    if (uCounts.ContainsKey(key)) {
                        if (uCounts[key] < item_max) {
                            tot++;
                        }
                    } else {
                        tot++;
                    }
                }
            }
        }
        return tot;
    }

    /// <summary>
    /// Writes the same key that IncVar uses, vType.ToString(), so GetVar finds the zeroed value
    /// under the cached name.
    /// </summary>
    private static void ZeroVar(UpgradeVar vType) {
        uvars[vType.ToString()]=0;
    }

    /// <summary>
    /// Adds to a total, creating it with the given amount on first use. This changes only uvars,
    /// never uCounts, so any amount added here is lost at the next LoadCounts, which rebuilds
    /// totals from counts alone.
    /// </summary>
    public static void IncVar(UpgradeVar vType, double amt) {
        string key = vType.ToString();
        if (uvars.ContainsKey(key)) {
            uvars[key]+=amt;
        } else {
            uvars[key]=amt;
        }
    }

    /// <summary>
    /// Returns 0 for a variable that was never incremented or was reset. Callers cannot tell those
    /// two cases apart. The cached name equals vType.ToString(), so it matches the keys IncVar
    /// writes.
    /// </summary>
    public static double GetVar(UpgradeVar vType) {
        if (uvars.ContainsKey(UpgradeVarName(vType))) {
            return uvars[UpgradeVarName(vType)];
        }
        return 0;
    }

    /// <summary>
    /// Looks up the enum's name through the cache so that Enum.ToString is not repeated on every
    /// GetVar call. The first request for a value stores its name, and later requests read it back.
    /// </summary>
    private static string UpgradeVarName(UpgradeVar vType) {
        if (unames.ContainsKey((int)vType)) {
            return unames[(int)vType];
        }
        unames[(int)vType]=vType.ToString();
        return unames[(int)vType];
    }

    /// <summary>
    /// Sets every total whose name lacks the "Epic" prefix to 0. Keys are kept rather than removed,
    /// so GetVar returns 0 either way. The key set is copied with ToArray first, because writing to
    /// a Dictionary while enumerating its Keys can throw InvalidOperationException.
    /// </summary>
    private static void ResetNonEpicVars() {
        foreach (string k in uvars.Keys.ToArray()) {
            if (!k.StartsWith("Epic")) {
                Debug.Log("Setting k:"+k+" to 0");
                uvars[k]=0;
            }
        }
    }

    /// <summary>
    /// Mirror of ResetNonEpicVars for totals whose names start with "Epic". In this class it runs
    /// only from LoadCounts, so ClearCounts leaves epic totals in place.
    /// </summary>
    private static void ResetEpicVars() {
        foreach (string k in uvars.Keys.ToArray()) {
            if (k.StartsWith("Epic")) {
                Debug.Log("Setting k:"+k+" to 0");
                uvars[k]=0;
            }
        }
    }

}
