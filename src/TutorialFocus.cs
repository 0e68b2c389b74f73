/*
 * Shows one tutorial or city-intro card, picked from a static table by Player.tutStep, and
 * advances that step when the card is closed. Awake fills the title, description and optional
 * character sprite before Start hides the HUD buttons. CloseTapped, reached by a button or the
 * Escape key, restores the HUD, destroys the card and moves Player.tutStep on. Closing step 0 goes
 * straight to step 1. Closing any step at or past LastTutStep resets it to -1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialFocus : MonoBehaviour
{
	/// <summary>
	/// Index of the last entry without a "bit" key; CloseTapped compares with &gt;=, so closing any
	/// city intro (index 6 and up) also resets tutStep to -1.
	/// </summary>
	public static int LastTutStep = 5;

	public TextMeshProUGUI tutTitleText;
	public TextMeshProUGUI tutDescText;
	public Image bitizen;

    /// <summary>
    /// Each entry needs "title" and "desc" strings; the optional "bit" names a sprite under
    /// Resources/Sprites. An entry's index is the tutStep value that shows it.
    /// </summary>
    public static List<DSO> steps = new List<DSO>
    {
        new DSO { {"title", "数位都市基础"},
                  {"desc", "<b>我们的工作是在全世界为数位居民建造可以居住，工作，休闲的都市！</b>\n\n让我们行动起来吧！"},
        },
        new DSO { {"title", "购买区块"},
                  {"desc", "这个地块看起来是个开始的好地方。 看见这些黄褐色地块了吗？ <b>这些就是空闲地块</b>。\n\n<b>点击一个地块选择地块种类</b> 开始建造我们的都市吧！"},
        },
        new DSO { {"title", "可劲儿造啊宝贝儿！"},
                  {"desc", "现在我们有一块可爱的低等级地块了！\n\n<b>使劲儿点击黄色建造按钮</b> 建造收入更高的高级建筑！"},
        },
        new DSO { {"title", "城市升级"},
                  {"desc", "我们也可以升级城市来获取更多金钱。\n\n点击 <b>蓝色市政厅按钮</b> 或者 <b>市政厅建筑</b>购买升级项目！"},
        },
        new DSO { {"title", "解锁车辆"},
                  {"desc", "我们需要一些汽车！汽车在增加收入的同时还能产生金钱奖励！\n\n<b>点击停车场建筑购买汽车！</b>"},
        },
        new DSO { {"title", "教程完成！"},
                  {"desc", "活学活用教程你就能完成城市1。后面有更具有挑战性的城市等着你！\n\n别忘了 <b>点击建造按钮！</b>"},
        },
        new DSO { {"bit", "city1"},
                  {"title", "欢迎来到仙人掌镇！"},
                  {"desc", "我知道这个镇子看上去不大，但这小镇对于沙漠旅者和仙人掌爱好者来说是首选之地！\n\n我们需要4000人口发展镇子！\n\n行动起来，日头可不等人啊！"},
        },
        new DSO { {"bit", "city2"},
                  {"title", "欢迎来到花生公园！"},
                  {"desc", "我们为新居民和商业活动腾出来一些空间。\n\n我们计划需要10000人口！\n\n一切都准备就绪啦！"},
        },
        new DSO { {"bit", "city3"},
                  {"title", "欢迎来到绿城！"},
                  {"desc", "这片土地已经准备好迎接发展了！它甚至还包括了一些大型区块！\n\n我们需要30000人口来达成目标！\n\n让我们工作起来吧！"},
        },
        new DSO { {"bit", "city4"},
                  {"title", "欢迎来到风尘平原！"},
                  {"desc", "可能这地儿是热了些，但这是建造新城市的好地方。它还有机场呢！\n\n如果我们能达到69000人口，一切就大不一样啦。\n\n准备好起飞了吗？"},
        },
        new DSO { {"bit", "city5"},
                  {"title", "欢迎来到棕榈岛！"},
                  {"desc", "这个小岛正在船运路线当中，是发展新城市的绝妙地段！\n\n一旦有138000人口我们就能够自给自足啦！\n\n扬帆起锚！"},
        },
        new DSO { {"bit", "city6"},
                  {"title", "欢迎来到帝国市！"},
                  {"desc", "这等好城市还没发展起来简直就是犯罪嘛！还是重罪！\n\n我们需要27600人口来发掘这片土地的潜力！\n\n让我们行动起来吧！"},
        },
        new DSO { {"bit", "city7"},
                  {"title", "欢迎来到江岭市"},
                  {"desc", "我们建造了不少桥梁，现在是时候吸引更多居民了！\n\n城市至少可以接纳544000人口，一点儿问题没有！\n\n让我们小跑前进！"},
        },
        new DSO { {"bit", "city8"},
                  {"title", "欢迎来到数位都市！"},
                  {"desc", "数位都市是整个区域的掌上明珠！\n\n这个城市将成为至少1.11百万人的大熔炉！哇哦！\n\n让我们行动起来吧！"},
        },
        new DSO { {"bit", "city9"},
                  {"title", "欢迎来到月球基地阿尔法！"},
                  {"desc", "欢迎来到第一个数位居民月球殖民地！\n\n在月球上盖房子可不便宜，但是好像生活在蹦蹦床上一样！\n\n我们需要4000殖民者自给自足！"},
        },
        new DSO { {"bit", "city10"},
                  {"title", "欢迎来到前哨站伊甸！"},
                  {"desc", "我们这儿能种的东西可真不少！\n\n现在我们需要发展这个前哨站就行啦！\n\n我们能吸引到10000殖民者吗？"},
        },
        new DSO { {"bit", "city11"},
                  {"title", "欢迎来到天使穹顶！"},
                  {"desc", "这个月球上的小空气泡几乎感觉上就是个家啦！\n\n现在我们只需要一些好居民让它更像是个家园！我们需要32000人口！"},
        },
        new DSO { {"bit", "city12"},
                  {"title", "欢迎来到双生城！"},
                  {"desc", "我们在这儿建造了两个气泡城！\n\n我们也建造了一处卫星设施，带劲儿极了！\n\n运转城市我们需要68000人口呢，最好开始工作啦！"},
        },
        new DSO { {"bit", "city13"},
                  {"title", "欢迎来到岩石盆地！"},
                  {"desc", "建造这个地方移出去的石头多到让人头痛！\n\n我们可不能错过这个地方，这地段太妙了！\n\n我们轻轻松松就可以容纳140000人口！"},
        },
        new DSO { {"bit", "city14"},
                  {"title", "欢迎来到巨型穹顶！"},
                  {"desc", "这是我们迄今为止在月球上建造的最大穹顶！\n\n这地方大到可以容纳一整个自然湖泊！\n\n我们可以容纳285000居民，丝毫不费力！"},
        },
        new DSO { {"bit", "city15"},
                  {"title", "欢迎来到宁静之地！"},
                  {"desc", "外头有足够的地方让月球车驰骋！\n\n这里的基础建筑可以让我们轻易建造出超大的建筑！\n\n这样大的地方可以容纳548000人口！"},
        },
        new DSO { {"bit", "city16"},
                  {"title", "欢迎来到阿波罗城！"},
                  {"desc", "就是这儿了！这就是月球上最大的城市了！\n\n一旦这个城市发展起来，月球你将成为数位居民的乐园！\n\n我们需要1.11百万人口！"},
        },
    };
    void Start()
	{
		// Hidden while the card is open; CloseTapped shows them again.
		Hud.instance.HideButtons(true);
	}

	// Use this for initialization
	void Awake()
	{
		// A tutStep of -1 means no tutorial is active and falls through to the "Not Found" text.
		if(Player.tutStep >= 0 && Player.tutStep < steps.Count)
		{
			var curTut = steps[Player.tutStep];
			if(curTut != null)
			{
				tutTitleText.text = (string)curTut["title"];
				tutDescText.text = (string)curTut["desc"];
				if(curTut.ContainsKey("bit"))
				{
					// For example, "city1" loads "Sprites/city1". If nothing loads, the sprite is
					// null and the Image keeps its base sprite.
					Sprite bitSpr = Resources.Load<Sprite>("Sprites/" + (string)curTut["bit"]);
					bitizen.overrideSprite = bitSpr;
				}
				// Returns early so the fallback text below is only written for a missing or
				// out-of-range step.
				return;
			}
		}
		// Reached when tutStep is negative, not below steps.Count, or indexes a null entry.
		tutTitleText.text = "Not Found";
		tutDescText.text = "啊哦！教程步骤" + Player.tutStep + "  不存在！";
	}

    // Update is called once per frame
    void Update()
    {
       if(Input.GetKeyDown(KeyCode.Escape))
        {
            CloseTapped();
        }
    }

    public void CloseTapped()
    {
		Debug.Log("CloseTapped()");
        // Clears the open-menu slot so the HUD can open another menu, including the next card
        // shown below.
        Hud.instance.showingMenu = null;
		Hud.instance.HideButtons(false);
		// Destroy takes effect after this frame, so the step update below still runs.
		Destroy (this.gameObject);
		//when done with step 1, move on, and show the tut for step 2
		if (Player.tutStep == 0) {
			Player.tutStep += 1;
			// Shows the card for step 1, which opens a new TutorialFocus instance. Steps 1 to 4
			// are left unchanged here.
			Hud.ShowCurrentTutStep();
		} else if (Player.tutStep >= TutorialFocus.LastTutStep) { //when done with step last step reset to -1
			// Ends the tutorial; Awake will report "Not Found" if a card is opened for step -1.
			Player.tutStep = -1;
			Hud.instance.HideButtons(false);
		}
	}
}
