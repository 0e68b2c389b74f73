/*
 * Holds a fixed catalog of building definitions and answers queries against it. Each entry is a
 * DSO indexed by string keys: "size" (an int of 32, 64 or 128), "fab", "type" (a ZoneType), "lvl"
 * as a "min-max" string and "name", plus "dp" and "boost" on some entries. randInfo filters by
 * size, zone type and level, and for ordinary zone types also by whether the fab key is in
 * Player.builtInBuildings or Player.buildings, then draws one match at random. randLockedInfo and
 * BuildingInfoList sort ordinary entries by those same two dictionaries, and infoWithFab finds an
 * entry by its fab string. None of the methods writes to infos or to the Player dictionaries, so
 * call order does not matter, but every answer depends on what those dictionaries hold at the
 * moment of the call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static lookup helpers over one shared catalog. The seven zone types Construction, Port, Bank,
/// Power, Cityhall, Parking and Airport are treated as special by all three filtering methods: they
/// skip the ownership checks in randInfo, and randLockedInfo and BuildingInfoList never return
/// them.
/// </summary>
public static class BuildingDefs
{
    /// <summary>
    /// Format rules that the methods below depend on. "lvl" must be two integers joined by one '-',
    /// or randInfo throws from int.Parse or from the L[1] index. "size" must hold a boxed int,
    /// because randInfo unboxes it with (int), and any other numeric type would throw
    /// InvalidCastException. Order matters because infoWithFab returns the first match. The fab
    /// keys "32x022", "32x021" and "32x024" each appear twice, once with "1-100" and once with
    /// "1001-1100", so a lookup by fab always finds the 1-100 entry. The power entries use
    /// single-level ranges such as "5-5" and "1005-1005", so each level matches at most one of
    /// them.
    /// </summary>
    public static List<DSO> infos = new List<DSO>()
    {
        new DSO {{"size", 32}, {"fab", "32x000"}, {"type", ZoneType.Construction}, {"lvl", "1-100"}, {"name", "新建筑"}},
        new DSO {{"size", 64}, {"fab", "64x000"}, {"type", ZoneType.Construction}, {"lvl", "1-100"}, {"name", "新建筑"}},
        
        new DSO {{"size", 32}, {"fab", "32x002"}, {"type", ZoneType.Residential}, {"lvl", "10-100"}, {"name", "贝拉诺特别墅"}},
        new DSO {{"size", 32}, {"fab", "32x003"}, {"type", ZoneType.Residential}, {"lvl", "20-100"}, {"name", "米尔布鲁特公寓"}},
        new DSO {{"size", 32}, {"fab", "32x004"}, {"type", ZoneType.Residential}, {"lvl", "20-100"}, {"name", "奥克赫斯公寓"}},
        new DSO {{"size", 32}, {"fab", "32x009"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "印第安小村"}},
        new DSO {{"size", 32}, {"fab", "32x012"}, {"type", ZoneType.Residential}, {"lvl", "1-8"}, {"name", "拖车车厢"}},
        new DSO {{"size", 32}, {"fab", "32x016"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "金丝雀别墅"}},
        new DSO {{"size", 32}, {"fab", "32x019"}, {"type", ZoneType.Residential}, {"lvl", "8-100"}, {"name", "樱花复式"}},
        new DSO {{"size", 32}, {"fab", "32x031"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "灰色住宅"}},
        new DSO {{"size", 32}, {"fab", "32x036"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "活动房屋"}},
        new DSO {{"size", 32}, {"fab", "32x038"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "舒适公寓"}},
        new DSO {{"size", 32}, {"fab", "32x043"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "农家小屋"}},
        new DSO {{"size", 32}, {"fab", "32x046"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "火烈鸟公寓"}},
        new DSO {{"size", 32}, {"fab", "32x050"}, {"type", ZoneType.Residential}, {"lvl", "10-100"}, {"name", "苔溪公寓"}},
        new DSO {{"size", 32}, {"fab", "32x053"}, {"type", ZoneType.Residential}, {"lvl", "20-100"}, {"name", "微型摩天塔"}},
        new DSO {{"size", 32}, {"fab", "32x059"}, {"type", ZoneType.Residential}, {"lvl", "10-100"}, {"name", "棕榈湾大厦"}},
        new DSO {{"size", 32}, {"fab", "32x061"}, {"type", ZoneType.Residential}, {"lvl", "7-100"}, {"name", "平房"}},
        new DSO {{"size", 32}, {"fab", "32x064"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "蓝色住宅"}},
        new DSO {{"size", 32}, {"fab", "32x066"}, {"type", ZoneType.Residential}, {"lvl", "10-100"}, {"name", "布鲁默住宅"}},
        new DSO {{"size", 32}, {"fab", "32x067"}, {"type", ZoneType.Residential}, {"lvl", "10-100"}, {"name", "豪华公寓"}},
        new DSO {{"size", 32}, {"fab", "32x068"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "红顶公寓"}},
        new DSO {{"size", 32}, {"fab", "32x069"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "都铎住宅"}},
        new DSO {{"size", 32}, {"fab", "32x071"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "救济所"}},
        new DSO {{"size", 32}, {"fab", "32x075"}, {"type", ZoneType.Residential}, {"lvl", "4-100"}, {"name", "奥托住宅"}},
        new DSO {{"size", 32}, {"fab", "32x076"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "小别墅"}},
        new DSO {{"size", 32}, {"fab", "32x077"}, {"type", ZoneType.Residential}, {"lvl", "3-100"}, {"name", "粉刷住宅"}},
        new DSO {{"size", 32}, {"fab", "32x078"}, {"type", ZoneType.Residential}, {"lvl", "4-100"}, {"name", "薰衣草住宅"}},
        new DSO {{"size", 32}, {"fab", "32x080"}, {"type", ZoneType.Residential}, {"lvl", "4-100"}, {"name", "花园住宅"}},
        new DSO {{"size", 32}, {"fab", "32x081"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "海吉住宅"}},
        new DSO {{"size", 32}, {"fab", "32x086"}, {"type", ZoneType.Residential}, {"lvl", "8-100"}, {"name", "樱木公寓"}},
        new DSO {{"size", 32}, {"fab", "32x087"}, {"type", ZoneType.Residential}, {"lvl", "8-100"}, {"name", "乡村公寓"}},
        new DSO {{"size", 32}, {"fab", "32x088"}, {"type", ZoneType.Residential}, {"lvl", "8-100"}, {"name", "沙多吉别墅"}},
        
        new DSO {{"size", 64}, {"fab", "64x009"}, {"type", ZoneType.Residential}, {"lvl", "15-100"}, {"name", "帝国公寓"}},
        new DSO {{"size", 64}, {"fab", "64x012"}, {"type", ZoneType.Residential}, {"lvl", "1-10"}, {"name", "拖车公园"}},
        new DSO {{"size", 64}, {"fab", "64x015"}, {"type", ZoneType.Residential}, {"lvl", "2-100"}, {"name", "蓝鸟公寓"}},
        new DSO {{"size", 64}, {"fab", "64x017"}, {"type", ZoneType.Residential}, {"lvl", "6-100"}, {"name", "图通公寓"}},
        new DSO {{"size", 64}, {"fab", "64x018"}, {"type", ZoneType.Residential}, {"lvl", "2-100"}, {"name", "棕石公寓"}},
        new DSO {{"size", 64}, {"fab", "64x026"}, {"type", ZoneType.Residential}, {"lvl", "15-100"}, {"name", "节拍器公寓"}},
        new DSO {{"size", 64}, {"fab", "64x042"}, {"type", ZoneType.Residential}, {"lvl", "15-100"}, {"name", "别墅"}},
        
        new DSO {{"size", 32}, {"fab", "32x001"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "番茄酱诊所"}, {"dp", "检查条件反射"}},
        new DSO {{"size", 32}, {"fab", "32x005"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "佩帕的宠物商店"}, {"dp", "仓鼠出逃"}},
        new DSO {{"size", 32}, {"fab", "32x006"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "快捷加油站"}, {"dp", "油箱加满"}},
        new DSO {{"size", 32}, {"fab", "32x025"}, {"type", ZoneType.Business}, {"lvl", "1-10"}, {"name", "果园"}, {"dp", "找到害虫"}},
        new DSO {{"size", 32}, {"fab", "32x026"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "星比特咖啡"}, {"dp", "卖出拿铁"}},
        new DSO {{"size", 32}, {"fab", "32x027"}, {"type", ZoneType.Business}, {"lvl", "1-4"}, {"name", "废弃地块"}, {"dp", "收到投诉"}},
        new DSO {{"size", 32}, {"fab", "32x018"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "比萨客"}, {"dp", "卖出拿铁"}},
        new DSO {{"size", 32}, {"fab", "32x015"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "艾尔姆商店"}, {"dp", "售出货物"}},
        new DSO {{"size", 32}, {"fab", "32x030"}, {"type", ZoneType.Business}, {"lvl", "7-100"}, {"name", "披萨店"}, {"dp", "送出披萨"}},
        new DSO {{"size", 32}, {"fab", "32x034"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "仓库"}, {"dp", "储存箱子"}},
        new DSO {{"size", 32}, {"fab", "32x041"}, {"type", ZoneType.Business}, {"lvl", "1-10"}, {"name", "玉米地"}, {"dp", "喂饱乌鸦"}},
        new DSO {{"size", 32}, {"fab", "32x042"}, {"type", ZoneType.Business}, {"lvl", "1-8"}, {"name", "田地"}, {"dp", "打包干草"}},
        new DSO {{"size", 32}, {"fab", "32x044"}, {"type", ZoneType.Business}, {"lvl", "1-8"}, {"name", "谷仓"}, {"dp", "收容动物"}},
        new DSO {{"size", 32}, {"fab", "32x045"}, {"type", ZoneType.Business}, {"lvl", "1-10"}, {"name", "筒仓"}, {"dp", "喂饱老鼠"}},
        new DSO {{"size", 32}, {"fab", "32x047"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "轮胎店"}, {"dp", "换下轮胎"}},
        new DSO {{"size", 32}, {"fab", "32x048"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "牙科诊所"}, {"dp", "清洁牙齿"}},
        new DSO {{"size", 32}, {"fab", "32x049"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "冰激凌推车"}, {"dp", "卖出冰淇淋"}},
        new DSO {{"size", 32}, {"fab", "32x051"}, {"type", ZoneType.Business}, {"lvl", "9-100"}, {"name", "法制办公署"}, {"dp", "归档诉讼"}},
        new DSO {{"size", 32}, {"fab", "32x054"}, {"type", ZoneType.Business}, {"lvl", "3-12"}, {"name", "告示板"}, {"dp", "擦除涂鸦"}},
        new DSO {{"size", 32}, {"fab", "32x055"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "小超市"}, {"dp", "卖出大杯饮料"}},
        new DSO {{"size", 32}, {"fab", "32x057"}, {"type", ZoneType.Business}, {"lvl", "7-100"}, {"name", "格雷&格雷办公室"}, {"dp", "送出备忘录"}},
        new DSO {{"size", 32}, {"fab", "32x065"}, {"type", ZoneType.Business}, {"lvl", "4-100"}, {"name", "街角商店"}, {"dp", "打印收据"}},
        new DSO {{"size", 32}, {"fab", "32x070"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "餐厅"}, {"dp", "递上咖啡"}},
        new DSO {{"size", 32}, {"fab", "32x072"}, {"type", ZoneType.Business}, {"lvl", "7-100"}, {"name", "寿司屋"}, {"dp", "手卷寿司"}},
        new DSO {{"size", 32}, {"fab", "32x073"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "快捷洗车"}, {"dp", "清洗挡风玻璃"}},
        new DSO {{"size", 32}, {"fab", "32x079"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "卷饼店"}, {"dp", "吃掉卷饼"}},
        new DSO {{"size", 32}, {"fab", "32x082"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "灰石办公室"}, {"dp", "签署租约"}},
        new DSO {{"size", 32}, {"fab", "32x083"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "快餐店"}, {"dp", "带走食物"}},
        new DSO {{"size", 32}, {"fab", "32x084"}, {"type", ZoneType.Business}, {"lvl", "5-100"}, {"name", "兽医诊所"}, {"dp", "宠物死亡"}},
        new DSO {{"size", 32}, {"fab", "32x085"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "创意工作室"}, {"dp", "售出创意"}},
        new DSO {{"size", 32}, {"fab", "32x089"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "奶酪店"}, {"dp", "售出奶酪"}},
        new DSO {{"size", 32}, {"fab", "32x090"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "花店"}, {"dp", "售出花束"}},
        new DSO {{"size", 32}, {"fab", "32x091"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "画廊"}, {"dp", "售出画作"}},
        new DSO {{"size", 32}, {"fab", "32x092"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "首饰店"}, {"dp", "卖出戒指"}},
        new DSO {{"size", 32}, {"fab", "32x095"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "洗衣店"}, {"dp", "毛衣缩水"}},
        new DSO {{"size", 32}, {"fab", "32x096"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "摩托行"}, {"dp", "售出摩托"}},
        new DSO {{"size", 32}, {"fab", "32x097"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "电器行"}, {"dp", "卖出打印机"}},
        new DSO {{"size", 32}, {"fab", "32x098"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "炸鸡店"}, {"dp", "卖出全家桶"}},
        new DSO {{"size", 32}, {"fab", "32x099"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "健康食品"}, {"dp", "售出有机苹果"}},
        new DSO {{"size", 32}, {"fab", "32x100"}, {"type", ZoneType.Business}, {"lvl", "4-100"}, {"name", "药房"}, {"dp", "开出处方"}},
        
        new DSO {{"size", 64}, {"fab", "64x008"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "超级市场"}, {"dp", "清洁走廊"}},
        new DSO {{"size", 64}, {"fab", "64x004"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "快捷宾馆"}, {"dp", "丢失钥匙"}},
        new DSO {{"size", 64}, {"fab", "64x005"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "意大利餐馆"}, {"dp", "制酱番茄"}},
        new DSO {{"size", 64}, {"fab", "64x006"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "律师事务所"}, {"dp", "雇佣实习生"}},
        new DSO {{"size", 64}, {"fab", "64x010"}, {"type", ZoneType.Business}, {"lvl", "1-10"}, {"name", "乳制品店"}, {"dp", "给奶牛挤奶"}},
        new DSO {{"size", 64}, {"fab", "64x011"}, {"type", ZoneType.Business}, {"lvl", "1-8"}, {"name", "大玉米地"}, {"dp", "喂饱乌鸦"}},
        new DSO {{"size", 64}, {"fab", "64x021"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "盒子工厂"}, {"dp", "运出盒子"}},
        new DSO {{"size", 64}, {"fab", "64x024"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "化工厂"}, {"dp", "制成溶剂"}},
        new DSO {{"size", 64}, {"fab", "64x027"}, {"type", ZoneType.Business}, {"lvl", "3-100"}, {"name", "单拍商业区"}, {"dp", "租出橱窗"}},
        new DSO {{"size", 64}, {"fab", "64x030"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "购物中心"}, {"dp", "雇佣保安"}},
        new DSO {{"size", 64}, {"fab", "64x032"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "大盒子商店"}, {"dp", "卖出会员卡"}},
        new DSO {{"size", 64}, {"fab", "64x039"}, {"type", ZoneType.Business}, {"lvl", "6-100"}, {"name", "汽车行"}, {"dp", "卖出汽车"}},
        new DSO {{"size", 64}, {"fab", "64x043"}, {"type", ZoneType.Business}, {"lvl", "15-100"}, {"name", "明星塔"}, {"dp", "租出办公室"}},
        new DSO {{"size", 64}, {"fab", "64x045"}, {"type", ZoneType.Business}, {"lvl", "1-10"}, {"name", "家庭农场"}, {"dp", "育肥仔猪"}},
        new DSO {{"size", 64}, {"fab", "64x048"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "高科技实验室"}, {"dp", "开发产品"}},
        new DSO {{"size", 64}, {"fab", "64x055"}, {"type", ZoneType.Business}, {"lvl", "4-100"}, {"name", "钢材店"}, {"dp", "售出工字钢"}},
        new DSO {{"size", 64}, {"fab", "64x067"}, {"type", ZoneType.Business}, {"lvl", "10-100"}, {"name", "海鲜餐馆"}, {"dp", "售出杂烩"}},
        new DSO {{"size", 64}, {"fab", "64x068"}, {"type", ZoneType.Business}, {"lvl", "8-100"}, {"name", "灌装厂"}, {"dp", "丢失瓶子"}},
        
        new DSO {{"size", 32}, {"fab", "32x010"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "小游乐场"}, {"dp", "丢失玩具"}},
        new DSO {{"size", 32}, {"fab", "32x011"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "水塔"}, {"dp", "修补漏水"}},
        new DSO {{"size", 32}, {"fab", "32x007"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "小公园"}, {"dp", "喂养鸽子"}},
        new DSO {{"size", 32}, {"fab", "32x014"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "社区花园"}, {"dp", "清除杂草"}},
        new DSO {{"size", 32}, {"fab", "32x017"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "公共停车场"}, {"dp", "拖走违章停车"}},
        new DSO {{"size", 32}, {"fab", "32x020"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "公共图书馆"}, {"dp", "归还书籍"}},
        new DSO {{"size", 32}, {"fab", "32x023"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "网球场"}, {"dp", "丢失网球"}},
        new DSO {{"size", 32}, {"fab", "32x028"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "供水站"}, {"dp", "装满水箱"}},
        new DSO {{"size", 32}, {"fab", "32x032"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "池塘"}, {"dp", "喂养鸭子"}},
        new DSO {{"size", 32}, {"fab", "32x033"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "宠物墓地"}, {"dp", "献上花束"}},
        new DSO {{"size", 32}, {"fab", "32x035"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "水箱"}, {"dp", "储水加仑数"}},
        new DSO {{"size", 32}, {"fab", "32x037"}, {"type", ZoneType.Service}, {"lvl", "10-100"}, {"name", "监狱"}, {"dp", "收容犯人"}},
        new DSO {{"size", 32}, {"fab", "32x040"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "幼儿园"}, {"dp", "午睡"}},
        new DSO {{"size", 32}, {"fab", "32x052"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "篮球场"}, {"dp", "投进三分"}},
        new DSO {{"size", 32}, {"fab", "32x058"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "小广场"}, {"dp", "售出热狗"}},
        new DSO {{"size", 32}, {"fab", "32x062"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "邮局"}, {"dp", "寄出信件"}},
        new DSO {{"size", 32}, {"fab", "32x063"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "DMV"}, {"dp", "注册车辆"}},
        new DSO {{"size", 32}, {"fab", "32x101"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "绿地"}, {"dp", "小鸟筑巢"}},
        new DSO {{"size", 32}, {"fab", "32x102"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "小片林地"}, {"dp", "吸收二氧化碳公斤数"}},
        new DSO {{"size", 32}, {"fab", "32x103"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "喷泉公园"}, {"dp", "阅读报纸"}},
        
        new DSO {{"size", 64}, {"fab", "64x002"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "消防队"}, {"dp", "清洗卡车"}},
        new DSO {{"size", 64}, {"fab", "64x003"}, {"type", ZoneType.Service}, {"lvl", "7-100"}, {"name", "医院"}, {"dp", "病人出院"}},
        new DSO {{"size", 64}, {"fab", "64x007"}, {"type", ZoneType.Service}, {"lvl", "10-100"}, {"name", "警察局"}, {"dp", "嫌犯照片"}},
        new DSO {{"size", 64}, {"fab", "64x013"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "棒球场"}, {"dp", "全垒打"}},
        new DSO {{"size", 64}, {"fab", "64x014"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "社区泳池"}, {"dp", "一跃入水"}},
        new DSO {{"size", 64}, {"fab", "64x019"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "足球场"}, {"dp", "进球"}},
        new DSO {{"size", 64}, {"fab", "64x028"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "回收中心"}, {"dp", "回收易拉罐"}},
        new DSO {{"size", 64}, {"fab", "64x029"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "净水厂"}, {"dp", "找到金鱼"}},
        new DSO {{"size", 64}, {"fab", "64x035"}, {"type", ZoneType.Service}, {"lvl", "3-100"}, {"name", "小学"}, {"dp", "叫家长"}},
        new DSO {{"size", 64}, {"fab", "64x036"}, {"type", ZoneType.Service}, {"lvl", "7-100"}, {"name", "高中"}, {"dp", "考试场次"}},
        new DSO {{"size", 64}, {"fab", "64x041"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "变电站"}, {"dp", "变送兆瓦数"}},
        new DSO {{"size", 64}, {"fab", "64x044"}, {"type", ZoneType.Service}, {"lvl", "3-100"}, {"name", "大停车场"}, {"dp", "刮花车门"}},
        new DSO {{"size", 64}, {"fab", "64x046"}, {"type", ZoneType.Service}, {"lvl", "10-100"}, {"name", "长途车站"}, {"dp", "售出车票"}},
        new DSO {{"size", 64}, {"fab", "64x047"}, {"type", ZoneType.Service}, {"lvl", "6-100"}, {"name", "垃圾填埋场"}, {"dp", "废弃床垫"}},
        new DSO {{"size", 64}, {"fab", "64x051"}, {"type", ZoneType.Service}, {"lvl", "7-100"}, {"name", "墓地"}, {"dp", "献上花环"}},
        new DSO {{"size", 64}, {"fab", "64x057"}, {"type", ZoneType.Service}, {"lvl", "8-100"}, {"name", "监狱"}, {"dp", "压制车牌"}},
        new DSO {{"size", 64}, {"fab", "64x059"}, {"type", ZoneType.Service}, {"lvl", "5-100"}, {"name", "中学"}, {"dp", "扔出纸团"}},
        new DSO {{"size", 64}, {"fab", "64x089"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大型绿地"}, {"dp", "发现松鼠"}},
        
        new DSO {{"size", 32}, {"fab", "32x022"}, {"type", ZoneType.Bank}, {"lvl", "1-100"}, {"name", "银行"}},
        new DSO {{"size", 32}, {"fab", "32x021"}, {"type", ZoneType.Cityhall}, {"lvl", "1-100"}, {"name", "市政厅"}},
        new DSO {{"size", 32}, {"fab", "32x024"}, {"type", ZoneType.Parking}, {"lvl", "1-100"}, {"name", "车库"}},
        new DSO {{"size", 128}, {"fab", "airport"}, {"type", ZoneType.Airport}, {"lvl", "1-100"}, {"name", "机场"}},
        new DSO {{"size", 128}, {"fab", "port"}, {"type", ZoneType.Port}, {"lvl", "1-100"}, {"name", "港口"}},
        
        new DSO {{"size", 32}, {"fab", "32x022"}, {"type", ZoneType.Bank}, {"lvl", "1001-1100"}, {"name", "月球银行"}},
        new DSO {{"size", 32}, {"fab", "32x021"}, {"type", ZoneType.Cityhall}, {"lvl", "1001-1100"}, {"name", "月球市政厅"}},
        new DSO {{"size", 32}, {"fab", "32x024"}, {"type", ZoneType.Parking}, {"lvl", "1001-1100"}, {"name", "月球车库"}},
        new DSO {{"size", 128}, {"fab", "spaceport"}, {"type", ZoneType.Airport}, {"lvl", "1001-1100"}, {"name", "太空中心"}},
        new DSO {{"size", 128}, {"fab", "roverbase"}, {"type", ZoneType.Port}, {"lvl", "1001-1100"}, {"name", "月球车基地"}},
        
        new DSO {{"size", 64}, {"fab", "64x092"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大型野生动物居留地"}, {"dp", "发现野鹿"}, {"boost", 200}},
        new DSO {{"size", 64}, {"fab", "64x033"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大湖"}, {"dp", "栖息天鹅"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x016"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "露营地"}, {"dp", "烤制香肠"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x104"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "小型野生动物居留地"}, {"dp", "发现狐狸"}, {"boost", 200}},
        new DSO {{"size", 64}, {"fab", "64x052"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "农贸市场"}, {"dp", "卖出黄瓜"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x025"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "免下车影院"}, {"dp", "卖出爆米花"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x022"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "葡萄园"}, {"dp", "卖出红酒"}, {"boost", 200}},
        new DSO {{"size", 32}, {"fab", "32x056"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "汉堡店"}, {"dp", "卖出汉堡"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x029"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "小房子"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x013"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "伐木小屋"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x094"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "烟花摊"}, {"dp", "售出烟花"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x039"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "汽车旅馆"}, {"dp", "入住客人"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x074"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "电台"}, {"dp", "新专辑放送"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x056"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "军事基地"}, {"dp", "削土豆"}, {"boost", 200}},
        new DSO {{"size", 64}, {"fab", "64x065"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "溜冰场"}, {"dp", "租出冰刀鞋"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x090"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大型喷泉公园"}, {"dp", "许下心愿"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x091"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大型湿地公园"}, {"dp", "发现陆龟"}, {"boost", 100}},
        new DSO {{"size", 32}, {"fab", "32x093"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "面包房"}, {"dp", "烤制面包卷"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x049"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "苗圃"}, {"dp", "售出灌木"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x060"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "迷你高尔夫"}, {"dp", "一杆进洞"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x064"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "水培农场"}, {"dp", "收获作物"}, {"boost", 200}},
        new DSO {{"size", 64}, {"fab", "64x072"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "水上公园"}, {"dp", "丢失泳装"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x023"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "等角广场"}, {"dp", "居民休闲"}, {"boost", 100}},
        new DSO {{"size", 64}, {"fab", "64x034"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "大学"}, {"dp", "颁发学位"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x058"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "植物园"}, {"dp", "灌溉植物"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x061"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "自然历史博物馆"}, {"dp", "化石展出"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x062"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "户外剧院"}, {"dp", "上演演出"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x063"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "艺术博物馆"}, {"dp", "展出画作"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x066"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "和风花园"}, {"dp", "修建植物"}, {"boost", 300}},
        new DSO {{"size", 32}, {"fab", "32x008"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "Brightpine有限公司"}, {"dp", "发售游戏"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x001"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "装饰风格剧院"}, {"dp", "放送电影"}, {"boost", 300}},
        new DSO {{"size", 32}, {"fab", "32x060"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "超现代主义住宅"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x053"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "希尔斯大厦"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x054"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "古典大厦"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x071"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "天门塔"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x050"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "度假村"}, {"dp", "丢失人字拖"}, {"boost", 300}},
        new DSO {{"size", 64}, {"fab", "64x020"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "树塔"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x031"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "繁花庭院"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x040"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "皇冠塔"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x069"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "原宿建筑"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x037"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "帝国塔"}, {"dp", "搭乘电梯"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x038"}, {"type", ZoneType.Business}, {"lvl", "1-100"}, {"name", "海博大厦"}, {"dp", "Windows cleaned"}, {"boost", 400}},
        new DSO {{"size", 64}, {"fab", "64x070"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "火箭发射平台"}, {"dp", "发射火箭"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x073"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "吴哥窟"}, {"dp", "游客迷路"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x074"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "凯旋门"}, {"dp", "购买纪念品"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x075"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "勃兰登堡大门"}, {"dp", "游览次数"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x076"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "科伊特塔"}, {"dp", "拍摄全景照片"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x077"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "国会大厦"}, {"dp", "颁布法令"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x078"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "埃菲尔铁塔"}, {"dp", "自拍"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x079"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "埃利斯岛"}, {"dp", "语音导览"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x080"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "白宫"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x081"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "许愿池"}, {"dp", "透出硬币"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x082"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "印度门"}, {"dp", "拍摄照片"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x083"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "古根海姆博物馆"}, {"dp", "拍摄照片"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x084"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "姬路城"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x085"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "玛雅遗迹"}, {"dp", "燃烧卡路里"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x086"}, {"type", ZoneType.Residential}, {"lvl", "1-100"}, {"name", "新天鹅堡"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x087"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "日光东照宫大门"}, {"dp", "游客惊叹"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x088"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "圣罗勒大教堂"}, {"dp", "参观学习"}, {"boost", 500}},
        new DSO {{"size", 64}, {"fab", "64x093"}, {"type", ZoneType.Service}, {"lvl", "1-100"}, {"name", "太空针塔"}, {"dp", "卖出钥匙扣"}, {"boost", 500}},
        
        new DSO {{"size", 128}, {"fab", "power_1"}, {"type", ZoneType.Power}, {"lvl", "1-1"}, {"name", "1风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_2"}, {"type", ZoneType.Power}, {"lvl", "2-2"}, {"name", "2 Wind Turbines"}},
        new DSO {{"size", 128}, {"fab", "power_3"}, {"type", ZoneType.Power}, {"lvl", "3-3"}, {"name", "3风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_4"}, {"type", ZoneType.Power}, {"lvl", "4-4"}, {"name", "4风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_5"}, {"type", ZoneType.Power}, {"lvl", "5-5"}, {"name", "5风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_6"}, {"type", ZoneType.Power}, {"lvl", "6-6"}, {"name", "6风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_7"}, {"type", ZoneType.Power}, {"lvl", "7-7"}, {"name", "7风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_8"}, {"type", ZoneType.Power}, {"lvl", "8-8"}, {"name", "8风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_9"}, {"type", ZoneType.Power}, {"lvl", "9-9"}, {"name", "9风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_10"}, {"type", ZoneType.Power}, {"lvl", "10-10"}, {"name", "10风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_11"}, {"type", ZoneType.Power}, {"lvl", "11-11"}, {"name", "11风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_12"}, {"type", ZoneType.Power}, {"lvl", "12-12"}, {"name", "12风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_13"}, {"type", ZoneType.Power}, {"lvl", "13-13"}, {"name", "13风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_14"}, {"type", ZoneType.Power}, {"lvl", "14-14"}, {"name", "14风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_15"}, {"type", ZoneType.Power}, {"lvl", "15-15"}, {"name", "15风力发电机"}},
        new DSO {{"size", 128}, {"fab", "power_16"}, {"type", ZoneType.Power}, {"lvl", "16-16"}, {"name", "16风力发电机"}},
        
        new DSO {{"size", 128}, {"fab", "spower_1"}, {"type", ZoneType.Power}, {"lvl", "1001-1001"}, {"name", "1太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_2"}, {"type", ZoneType.Power}, {"lvl", "1002-1002"}, {"name", "2太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_3"}, {"type", ZoneType.Power}, {"lvl", "1003-1003"}, {"name", "3太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_4"}, {"type", ZoneType.Power}, {"lvl", "1004-1004"}, {"name", "4太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_5"}, {"type", ZoneType.Power}, {"lvl", "1005-1005"}, {"name", "5太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_6"}, {"type", ZoneType.Power}, {"lvl", "1006-1006"}, {"name", "6太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_7"}, {"type", ZoneType.Power}, {"lvl", "1007-1007"}, {"name", "7太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_8"}, {"type", ZoneType.Power}, {"lvl", "1008-1008"}, {"name", "8太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_9"}, {"type", ZoneType.Power}, {"lvl", "1009-1009"}, {"name", "9太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_10"}, {"type", ZoneType.Power}, {"lvl", "1010-1010"}, {"name", "10太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_11"}, {"type", ZoneType.Power}, {"lvl", "1011-1011"}, {"name", "11太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_12"}, {"type", ZoneType.Power}, {"lvl", "1012-1012"}, {"name", "12太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_13"}, {"type", ZoneType.Power}, {"lvl", "1013-1013"}, {"name", "13太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_14"}, {"type", ZoneType.Power}, {"lvl", "1014-1014"}, {"name", "14太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_15"}, {"type", ZoneType.Power}, {"lvl", "1015-1015"}, {"name", "15太阳能电板"}},
        new DSO {{"size", 128}, {"fab", "spower_16"}, {"type", ZoneType.Power}, {"lvl", "1016-1016"}, {"name", "16太阳能电板"}}
    };
    
    /// <summary>
    /// Returns one randomly chosen entry whose size equals wSize, whose type equals wType and whose
    /// level range contains wLvl, or null when nothing matches. For ordinary zone types the fab
    /// must also be a key of Player.builtInBuildings or Player.buildings. Any fab that is a key of
    /// avoid is excluded, and the values stored in avoid are ignored. For example, wSize 32,
    /// Residential and wLvl 25 accepts the "20-100" entries that pass the ownership check and
    /// rejects "32x012" with range "1-8".
    /// </summary>
    public static DSO randInfo(int wSize, ZoneType wType, int wLvl, Dictionary<string,bool> avoid = null) {
        // Candidates are gathered into a fresh list on every call, so a result is never cached and
        // two calls with the same arguments can return different entries.
        var list = new List<DSO>();
        // Scans the whole catalog in order. Each entry is parsed and checked on its own, and
        // nothing carries over between iterations except additions to list.
        for (var i = 0; i < infos.Count; i++) {
            var info = infos[i];
            // Read only for the range-widening test below. The match test reads the same key again
            // into type.
            var iType = (ZoneType)info["type"];
            var fab = (string)info["fab"];
            int s = (int)info["size"];
            // Splits a range like "10-100" into ["10", "100"]. A range without '-' would leave L
            // with one element and make L[1] throw.
            var L = ((string)info["lvl"]).Split('-');
            // Both bounds are inclusive in the match test below. For example, "6-100" accepts
            // levels 6 through 100 before any widening.
            int minL = int.Parse(L[0]);
            int maxL = int.Parse(L[1]);
            // An upper bound of exactly 100 is treated as having no upper limit, except for the
            // six fixed-facility types listed here. Construction is not in the list, so its
            // "1-100" entries are widened as well. With wLvl 150, a Residential entry "1-100"
            // still matches. A Bank "1-100" entry does not, and the Bank "1001-1100" entry does
            // not either, so a Bank query at level 150 returns null.
            if (maxL == 100 && iType != ZoneType.Port && iType != ZoneType.Airport && iType != ZoneType.Power && iType != ZoneType.Bank && iType != ZoneType.Cityhall && iType != ZoneType.Parking) {
                // int.MaxValue makes the upper bound comparison wLvl <= maxL true for every int
                // level, so only minL limits the entry.
                maxL = int.MaxValue;
            }
            // Same value as iType. This copy drives the ownership switch and the final type
            // comparison.
            var type = (ZoneType)info["type"];
            // Splits the catalog into the seven special types, which need no ownership, and
            // everything else, which does.
            switch (type) {
                case ZoneType.Construction:
                case ZoneType.Port:
                case ZoneType.Bank:
                case ZoneType.Power:
                case ZoneType.Cityhall:
                case ZoneType.Parking:
                case ZoneType.Airport:
                    // Special types fall straight through to the size, type and level test with no
                    // dictionary lookup. Moon and power entries can therefore be returned even
                    // when their fab is in neither Player dictionary.
                    break;
                default:
                    // An ordinary entry counts as available when its fab is a key in either
                    // Player.builtInBuildings or Player.buildings. Only presence of the key is
                    // checked, not the value stored under it.
                    if (!Player.builtInBuildings.ContainsKey(fab) && !Player.buildings.ContainsKey(fab)) {
                        // Skips the rest of this iteration, so an unavailable ordinary entry is
                        // never tested against size, type or level and cannot reach list.
                        continue;
                    }
                    break;
            }
            // All four conditions must hold. Size and type are exact equality tests. For example,
            // a 64-size Residential query never returns a 32-size Residential entry, even at a
            // matching level.
            if (s == wSize && type == wType && wLvl >= minL && wLvl <= maxL){
                // A null avoid means nothing is excluded. Otherwise exclusion is by fab key alone.
                // Because a fab can appear on two entries, such as "32x022" for both bank ranges,
                // avoiding that fab removes both.
                if (avoid == null || !avoid.ContainsKey(fab)) {
                    list.Add(info);
                }
            }
        }
        // With no candidates the method returns null instead of throwing, so callers must handle
        // null. This happens, for instance, when no ordinary entry of the requested size and type
        // is in either Player dictionary.
        if (list.Count == 0) {
            return null;
        }
        // The random result is used directly as an index into list. This relies on
        // RXRandom.Range(0, list.Count) returning a value from 0 through list.Count - 1. With one
        // candidate the same entry comes back every time.
        return list[RXRandom.Range(0, list.Count)];
    }
    
    /// <summary>
    /// Linear search by fab string that returns the first matching entry, or null when none
    /// matches. For "32x021" it returns the "1-100" city hall entry, never the "1001-1100" one,
    /// because that entry comes first in infos.
    /// </summary>
    public static DSO infoWithFab(string fName) {
        for (var i = 0; i < infos.Count; i++) {
            // String.Equals(string) compares ordinally and case-sensitively, so "32X021" does not
            // match. A null fName makes Equals return false on every entry, so the method returns
            // null instead of throwing.
            if (((string)infos[i]["fab"]).Equals(fName)){
                return infos[i];
            }
        }
        // Reached when no fab matches, including for an empty or null argument.
        return null;
    }
    
    /// <summary>
    /// Returns a random ordinary entry whose fab is not a key of Player.buildings, or null when
    /// every ordinary entry is in that dictionary. Player.builtInBuildings is not consulted here,
    /// so an entry that is only in builtInBuildings still counts as a candidate. Special types are
    /// never returned.
    /// </summary>
    public static DSO randLockedInfo() {
        // Rebuilt on each call, so the candidate set follows the current contents of
        // Player.buildings.
        var list = new List<DSO>();
        for (var i = 0; i < infos.Count; i++) {
            var info = infos[i];
            var fab = (string)info["fab"];
            var type = (ZoneType)info["type"];
            // The seven special types break out without being added, so a moon bank, power entry
            // or airport can never be picked here.
            switch (type) {
                case ZoneType.Construction:
                case ZoneType.Port:
                case ZoneType.Bank:
                case ZoneType.Power:
                case ZoneType.Cityhall:
                case ZoneType.Parking:
                case ZoneType.Airport:
                    break;
                default:
                    // Ordinary entries are added exactly when their fab is missing from
                    // Player.buildings. Unlike randInfo, there are no size, type or level
                    // conditions.
                    if (!Player.buildings.ContainsKey(fab)) {
                        list.Add(info);
                    }
                    break;
            }
        }
        // Null signals that no candidates remain. Callers must check it before indexing the
        // result.
        if (list.Count == 0) {
            return null;
        }
        // One candidate is chosen by RXRandom.Range and used as an index, relying on the same 0 to
        // list.Count - 1 range as in randInfo.
        return list[RXRandom.Range(0, list.Count)];
    }
    
    /// <summary>
    /// Returns every ordinary entry in one of three groups, based on the two Player dictionaries.
    /// orig takes precedence over locked. The three groups are: fabs in builtInBuildings; with
    /// locked, fabs in neither dictionary; otherwise, fabs in buildings but not in
    /// builtInBuildings. For a fab in both dictionaries, only the orig call lists it. For a fab in
    /// neither, only locked = true with orig = false lists it.
    /// </summary>
    public static List<DSO> BuildingInfoList(bool locked, bool orig = false) {
        // The result keeps catalog order, so entries in the same group appear in the order they
        // are declared in infos.
        var list = new List<DSO>();
        for (var i = 0; i < infos.Count; i++) {
            var info = infos[i];
            var fab = (string)info["fab"];
            var type = (ZoneType)info["type"];
            // Special types are filtered out of every mode, so the result contains only entries
            // whose type falls under the default case.
            switch (type) {
                case ZoneType.Construction:
                case ZoneType.Port:
                case ZoneType.Bank:
                case ZoneType.Power:
                case ZoneType.Cityhall:
                case ZoneType.Parking:
                case ZoneType.Airport:
                    // Reaching this break adds nothing. Construction, moon, power and other
                    // fixed-facility entries are never listed, whichever flags are passed.
                    break;
                default:
                    // When orig is true, locked is ignored entirely, and membership depends only
                    // on Player.builtInBuildings.
                    if (orig) {
                        if (Player.builtInBuildings.ContainsKey(fab)) {
                            list.Add(info);
                        }
                    }
                    else if (locked) {
                        // The builtInBuildings test keeps built-in fabs out of this group, even
                        // when Player.buildings lacks them.
                        if (!Player.builtInBuildings.ContainsKey(fab) && !Player.buildings.ContainsKey(fab)) {
                            list.Add(info);
                        }
                    }
                    else {
                        // A fab present in both dictionaries fails this test, so it appears only
                        // in the orig list. This keeps the three groups from overlapping.
                        if (!Player.builtInBuildings.ContainsKey(fab) && Player.buildings.ContainsKey(fab)) {
                            list.Add(info);
                        }
                    }
                    break;
            }
        }
        // Always a new list and never null. It is empty when no ordinary entry fits the chosen
        // group.
        return list;
    }
}
