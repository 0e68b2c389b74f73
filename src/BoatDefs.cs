/*
 * Holds a static table of five boat types in list order, which BoatList uses as row indices. Each
 * entry has three variants marked by key suffixes 0, 1 and 2, and each variant has a prefab name,
 * an icon name, a display name, a speed and a description. Variants 0 and 2 are identical, and
 * variant 1 names the rover prefabs. Speeds are stored as doubles.
 */
using UnityEngine;
using System.Collections.Generic;

public static class BoatDefs 
{
	/// <summary>
	/// Set once by the static constructor, which C# runs before the first access, so readers never
	/// find it null.
	/// </summary>
	public static List<DSO> infos;	
	
	static BoatDefs()
	{		
		List<DSO> tempInfos = new List<DSO>();
		
		// Keys follow the pattern field plus suffix, such as "speed1" for the variant 1 speed of
		// this boat.
		tempInfos.Add(new DSO { 
			{ "fab0", "boat005" }, 
			{ "icon0", "boat005" },
			{ "name0", "Sail Boat" },
			{ "speed0", 0.200 },
			{ "desc0", "风往哪吹？" },	

			{ "fab1", "rover1" }, 
			{ "icon1", "rover1" },
			{ "name1", "侦查月球车" },
			{ "speed1", 0.200 },
			{ "desc1", "月球上有GPS信号么？" },	
			
			{ "fab2", "boat005" }, 
			{ "icon2", "boat005" },
			{ "name2", "Sail Boat" },
			{ "speed2", 0.200 },
			{ "desc2", "风往哪吹？" }		
		});
				
		tempInfos.Add(new DSO { 
			{ "fab0", "boat001" }, 
			{ "icon0", "boat001" },
			{ "name0", "渔船" },
			{ "speed0", 0.300 },
			{ "desc0", "捕鱼全看手艺" },

			{ "fab1", "rover2" }, 
			{ "icon1", "rover2" },
			{ "name1", "科学月球车" },
			{ "speed1", 0.300 },
			{ "desc1", "退后，我要用科学了！" },	
			
			{ "fab2", "boat001" }, 
			{ "icon2", "boat001" },
			{ "name2", "渔船" },
			{ "speed2", 0.300 },
			{ "desc2", "捕鱼全看手艺" },
		});
		
		tempInfos.Add(new DSO { 			
			{ "fab0", "boat002" }, 
			{ "icon0", "boat002" },
			{ "name0", "游艇" },
			{ "speed0", 0.75 },
			{ "desc0", "钱买不来幸福，但能买来游艇。" },

			{ "fab1", "rover3" }, 
			{ "icon1", "rover3" },
			{ "name1", "岩石开采车" },
			{ "speed1", 0.75 },
			{ "desc1", "大力出奇迹！" },	
			
			{ "fab2", "boat002" }, 
			{ "icon2", "boat002" },
			{ "name2", "游艇" },
			{ "speed2", 0.75 },
			{ "desc2", "钱买不来幸福，但能买来游艇。" }			
			});
		
		tempInfos.Add(new DSO { 			
			{ "fab0", "boat003" }, 
			{ "icon0", "boat003" },
			{ "name0", "游轮" },
			{ "speed0", 0.5 },
			{ "desc0", "旅行第一，减肥先放放。" },

			{ "fab1", "rover4" }, 
			{ "icon1", "rover4" },
			{ "name1", "观光月球车" },
			{ "speed1", 0.5 },
			{ "desc1", "在您的右侧，是另一块大石头。" },	
			
			{ "fab2", "boat003" }, 
			{ "icon2", "boat003" },
			{ "name2", "游轮" },
			{ "speed2", 0.5 },
			{ "desc2", "旅行第一，减肥先放放。" }
			});
		
		tempInfos.Add(new DSO { 			
			{ "fab0", "boat004" }, 
			{ "icon0", "boat004" },
			{ "name0", "货轮" },
			{ "speed0", 0.4 },
			{ "desc0", "您的快递都在上面，惊不惊喜？" },

			{ "fab1", "rover5" }, 
			{ "icon1", "rover5" },
			{ "name1", "货运无人机" },
			{ "speed1", 0.4 },
			{ "desc1", "三十分钟送到，过时免单！" },	
			
			{ "fab2", "boat004" }, 
			{ "icon2", "boat004" },
			{ "name2", "货轮" },
			{ "speed2", 0.4 },
			{ "desc2", "您的快递都在上面，惊不惊喜？" }
			});
		
		
		// The list is filled completely before it is published, so infos is never seen half built.
		infos = tempInfos;
		
		
	}
}
