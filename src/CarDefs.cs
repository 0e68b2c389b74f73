/*
 * Builds the fixed catalogue of twenty vehicle definitions, once, when the class is first used.
 * Each entry is a DSO with "fab", "icon", "name" and "desc" keys. CarList creates one CarListItem
 * row per entry, in list order, and the row loads its sprite from "Sprites/" plus the icon value.
 * A car's position in the list is its unlock index.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CarDefs
{
	/// <summary>
	/// Order is meaningful: index i is passed to CarListItem.Populate and compared against
	/// City.carsUnlocked and City.CarCost, so reordering entries changes which car unlocks next and
	/// at what price.
	/// </summary>
	public static List<DSO> infos;

	/// <summary>
	/// The static constructor runs before CarDefs is first accessed, so CarList.Start already sees
	/// the complete list.
	/// </summary>
	static CarDefs()
	{
		// Entries go into a local list, and infos is assigned only after every entry has been
		// added.
		List<DSO> list = new List<DSO>();
		DSO info = new DSO();
		info.Add("fab", "car001");
		info.Add("icon", "car001");
		info.Add("name", "紫色轿车");
		info.Add("desc", "四门四轮三个轮毂罩");
		list.Add(info);
		// A fresh DSO is needed before each entry's Add calls; reusing the previous instance would
		// write into an entry already stored in the list.
		info = new DSO();
		info.Add("fab", "car002");
		info.Add("icon", "car002");
		info.Add("name", "红色SUV");
		info.Add("desc", "影像系统不错，耗油量就不太好了。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car003");
		info.Add("icon", "car003");
		info.Add("name", "浅绿色皮卡");
		info.Add("desc", "保险杠贴纸的最爱。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car004");
		info.Add("icon", "car004");
		info.Add("name", "黄色出租车");
		info.Add("desc", "古老时代的遗物，现在荼毒大街小巷。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car005");
		info.Add("icon", "car005");
		info.Add("name", "警车");
		info.Add("desc", "呜呜呜呜！条子来了！");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car006");
		info.Add("icon", "car006");
		info.Add("name", "绿色轿车");
		info.Add("desc", "陆地游艇，拉风得很。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car007");
		info.Add("icon", "car007");
		info.Add("name", "绿色皮卡");
		info.Add("desc", "要搬东西？找它。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car008");
		info.Add("icon", "car008");
		info.Add("name", "黑色轿车");
		info.Add("desc", "暗色玻璃，专为大人物准备。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car009");
		info.Add("icon", "car009");
		info.Add("name", "棕色面包车");
		info.Add("desc", "清在这里签名。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car010");
		info.Add("icon", "car010");
		info.Add("name", "白色皮卡");
		info.Add("desc", "什么货都能装。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car011");
		info.Add("icon", "car011");
		info.Add("name", "橙色掀背车");
		info.Add("desc", "小，适用，橙色。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car012");
		info.Add("icon", "car012");
		info.Add("name", "急救车");
		info.Add("desc", "急所必救。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car013");
		info.Add("icon", "car013");
		info.Add("name", "怪物卡车");
		info.Add("desc", "可以飞跃五辆校车！");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car014");
		info.Add("icon", "car014");
		info.Add("name", "蔬果卡车");
		info.Add("desc", "让让路！新鲜蔬菜到了！");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car015");
		info.Add("icon", "car015");
		info.Add("name", "救火车！");
		info.Add("desc", "房子着火找我们！");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car016");
		info.Add("icon", "car016");
		info.Add("name", "城市公交");
		info.Add("desc", "不设找零。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car017");
		info.Add("icon", "car017");
		info.Add("name", "房车");
		info.Add("desc", "带轮子的家。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car018");
		info.Add("icon", "car018");
		info.Add("name", "迷你车");
		info.Add("desc", "不含电池费用。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car019");
		info.Add("icon", "car019");
		info.Add("name", "回收卡车。");
		info.Add("desc", "别嫌弃使用回收产品。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car020");
		info.Add("icon", "car020");
		info.Add("name", "校车");
		info.Add("desc", "红灯亮随时停车。");
		list.Add(info);
		info = new DSO();
		info.Add("fab", "car021");
		info.Add("icon", "car021");
		info.Add("name", "迷你货车");
		info.Add("desc", "车上有婴儿！");
		list.Add(info);
		// From here on, infos.Count (twenty) sets how many rows CarList builds and the height of
		// its scroll content.
		infos = list;
	}
}
