/*
 * Holds five plane tiers as DSO entries, built once, the first time the class is touched, by its
 * static constructor. Each entry keeps a prefab, icon, name, speed and description under keys that
 * end in the world digit, so a reader looks one up as "name" + City.WorldNum(), the way
 * PlaneListItem does. Speed climbs by 0.25 a tier, from 1.0 to 2.0, and each satellite has the
 * same speed as the plane in its tier.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plane tiers in unlock order, shaped like BoatDefs: suffixes 0, 1 and 2 are the per-world
/// variants chosen by world number (satellites on the moon). World 2 reuses the world 0 planes.
/// The list position is the plane's index for City.PlaneCost and City.planesUnlocked.
/// </summary>
public static class PlaneDefs
{
	/// <summary>
	/// Public and writable, so PlaneList builds its rows from whatever this field holds when its
	/// Start runs; the static constructor fills it before any first read.
	/// </summary>
	public static List<DSO> infos;

	static PlaneDefs()
	{
		List<DSO> tempInfos = new List<DSO>();

		// Tier 0 is the first plane to buy, and its list position 0 is the slot PlaneListItem
		// compares with City.planesUnlocked. The speeds are boxed doubles, so a reader must unbox
		// them as double: a direct cast of the object to float throws.
		tempInfos.Add(new DSO {
			{ "fab0", "plane001" },
			{ "icon0", "plane001" },
			{ "name0", "螺旋桨飞机" },
			{ "speed0", 1.0 },
			{ "desc0", "慢是慢了点，风景好啊。" },

			{ "fab1", "satellite1" },
			{ "icon1", "satellite1" },
			{ "name1", "气象卫星" },
			{ "speed1", 1.0 },
			{ "desc1", "明天晴，后天也晴。" },

			{ "fab2", "plane001" },
			{ "icon2", "plane001" },
			{ "name2", "螺旋桨飞机" },
			{ "speed2", 1.0 },
			{ "desc2", "慢是慢了点，风景好啊。" }
		});

		tempInfos.Add(new DSO {
			{ "fab0", "plane002" },
			{ "icon0", "plane002" },
			{ "name0", "水上飞机" },
			{ "speed0", 1.25 },
			{ "desc0", "有水的地方就能降落。" },

			{ "fab1", "satellite2" },
			{ "icon1", "satellite2" },
			{ "name1", "通信卫星" },
			{ "speed1", 1.25 },
			{ "desc1", "信号满格！" },

			{ "fab2", "plane002" },
			{ "icon2", "plane002" },
			{ "name2", "水上飞机" },
			{ "speed2", 1.25 },
			{ "desc2", "有水的地方就能降落。" }
		});

		tempInfos.Add(new DSO {
			{ "fab0", "plane003" },
			{ "icon0", "plane003" },
			{ "name0", "私人飞机" },
			{ "speed0", 1.5 },
			{ "desc0", "头等舱就是整架飞机。" },

			{ "fab1", "satellite3" },
			{ "icon1", "satellite3" },
			{ "name1", "导航卫星" },
			{ "speed1", 1.5 },
			{ "desc1", "前方五百米请左转。" },

			{ "fab2", "plane003" },
			{ "icon2", "plane003" },
			{ "name2", "私人飞机" },
			{ "speed2", 1.5 },
			{ "desc2", "头等舱就是整架飞机。" }
		});

		tempInfos.Add(new DSO {
			{ "fab0", "plane004" },
			{ "icon0", "plane004" },
			{ "name0", "客机" },
			{ "speed0", 1.75 },
			{ "desc0", "请系好安全带。" },

			{ "fab1", "satellite4" },
			{ "icon1", "satellite4" },
			{ "name1", "太空望远镜" },
			{ "speed1", 1.75 },
			{ "desc1", "再看远一点点。" },

			{ "fab2", "plane004" },
			{ "icon2", "plane004" },
			{ "name2", "客机" },
			{ "speed2", 1.75 },
			{ "desc2", "请系好安全带。" }
		});

		tempInfos.Add(new DSO {
			{ "fab0", "plane005" },
			{ "icon0", "plane005" },
			{ "name0", "货运飞机" },
			{ "speed0", 2.0 },
			{ "desc0", "您的快递正在天上飞。" },

			{ "fab1", "satellite5" },
			{ "icon1", "satellite5" },
			{ "name1", "空间站" },
			{ "speed1", 2.0 },
			{ "desc1", "楼上的新邻居。" },

			{ "fab2", "plane005" },
			{ "icon2", "plane005" },
			{ "name2", "货运飞机" },
			{ "speed2", 2.0 },
			{ "desc2", "您的快递正在天上飞。" }
		});

		infos = tempInfos;
	}
}
