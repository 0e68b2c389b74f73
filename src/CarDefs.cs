using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static table of the buyable cars; list position is the car's index, which CarList passes to
/// CarListItem and City.CarCost, so reordering entries changes which car each price and unlock
/// count refers to.
/// </summary>
public static class CarDefs
{
	/// <summary>
	/// Filled once by the static constructor before first use; entries are DSO maps keyed "fab",
	/// "icon", "name" and "desc".
	/// </summary>
	public static List<DSO> infos;

	static CarDefs()
	{
		List<DSO> list = new List<DSO>();
		// list2 always points at list, so every entry lands in the same list that becomes infos.
		List<DSO> list2 = list;
		DSO dSO = new DSO();
		dSO.Add("fab", "car001");
		// "icon" is looked up under Resources "Sprites/", so a matching sprite must exist there.
		dSO.Add("icon", "car001");
		// "name" and "desc" are shown as-is in the car list; CarListItem casts both to string.
		dSO.Add("name", "紫色轿车");
		dSO.Add("desc", "四门四轮三个轮毂罩");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car002");
		dSO.Add("icon", "car002");
		dSO.Add("name", "红色SUV");
		dSO.Add("desc", "影像系统不错，耗油量就不太好了。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car003");
		dSO.Add("icon", "car003");
		dSO.Add("name", "浅绿色皮卡");
		dSO.Add("desc", "保险杠贴纸的最爱。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car004");
		dSO.Add("icon", "car004");
		dSO.Add("name", "黄色出租车");
		dSO.Add("desc", "古老时代的遗物，现在荼毒大街小巷。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car005");
		dSO.Add("icon", "car005");
		dSO.Add("name", "警车");
		dSO.Add("desc", "呜呜呜呜！条子来了！");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car006");
		dSO.Add("icon", "car006");
		dSO.Add("name", "绿色轿车");
		dSO.Add("desc", "陆地游艇，拉风得很。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car007");
		dSO.Add("icon", "car007");
		dSO.Add("name", "绿色皮卡");
		dSO.Add("desc", "要搬东西？找它。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car008");
		dSO.Add("icon", "car008");
		dSO.Add("name", "黑色轿车");
		dSO.Add("desc", "暗色玻璃，专为大人物准备。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car009");
		dSO.Add("icon", "car009");
		dSO.Add("name", "棕色面包车");
		dSO.Add("desc", "清在这里签名。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car010");
		dSO.Add("icon", "car010");
		dSO.Add("name", "白色皮卡");
		dSO.Add("desc", "什么货都能装。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car011");
		dSO.Add("icon", "car011");
		dSO.Add("name", "橙色掀背车");
		dSO.Add("desc", "小，适用，橙色。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car012");
		dSO.Add("icon", "car012");
		dSO.Add("name", "急救车");
		dSO.Add("desc", "急所必救。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car013");
		dSO.Add("icon", "car013");
		dSO.Add("name", "怪物卡车");
		dSO.Add("desc", "可以飞跃五辆校车！");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car014");
		dSO.Add("icon", "car014");
		dSO.Add("name", "蔬果卡车");
		dSO.Add("desc", "让让路！新鲜蔬菜到了！");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car015");
		dSO.Add("icon", "car015");
		dSO.Add("name", "救火车！");
		dSO.Add("desc", "房子着火找我们！");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car016");
		dSO.Add("icon", "car016");
		dSO.Add("name", "城市公交");
		dSO.Add("desc", "不设找零。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car017");
		dSO.Add("icon", "car017");
		dSO.Add("name", "房车");
		dSO.Add("desc", "带轮子的家。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car018");
		dSO.Add("icon", "car018");
		dSO.Add("name", "迷你车");
		dSO.Add("desc", "不含电池费用。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car019");
		dSO.Add("icon", "car019");
		dSO.Add("name", "回收卡车。");
		dSO.Add("desc", "别嫌弃使用回收产品。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car020");
		dSO.Add("icon", "car020");
		dSO.Add("name", "校车");
		dSO.Add("desc", "红灯亮随时停车。");
		list2.Add(dSO);
		list2 = list;
		dSO = new DSO();
		dSO.Add("fab", "car021");
		dSO.Add("icon", "car021");
		dSO.Add("name", "迷你货车");
		dSO.Add("desc", "车上有婴儿！");
		list2.Add(dSO);
		// Assigned only after all entries are added, so infos never holds a partly built list.
		infos = list;
	}
}
