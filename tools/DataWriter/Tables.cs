/*
 * Builds the game's settings tables in memory and writes each one as a protobuf-net file in one
 * directory. WriteAll goes through the tables in a fixed order. It builds rows inline or through
 * the small row helpers, then hands each finished list object to Save, which writes it, reads it
 * back and prints its row count. The helpers derive localization keys from ids, so those keys must
 * match entries in Texts for names to show.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using pb2;

// The settings tables' rows, written as t_<X>List.bytes with protobuf-net.
// Item ids: 1001 energy, 1002 diamonds, 1003 coins, 2001-2004 boosters (power slash, bomb,
// zen time, shield; the game's booster buttons 0-3), 3001 no-ads.
// Text keys are numbers in t_Localization: the game's own (100xx), item names 2<item id>,
// offer names 240xx and descriptions 241xx, loading tips 250xx.
static class Tables
{
    /// <summary>
    /// Writes twelve tables, one file each. Each Save finishes its file before the next table is
    /// built, so an exception stops the run with the earlier files already written.
    /// </summary>
    public static void WriteAll(string dir)
    {
        // CreateDirectory does nothing when the folder already exists; existing files in it are
        // replaced by File.Create in Save.
        Directory.CreateDirectory(dir);
        // Each tuple becomes one row, with the key as ID followed by the English and Chinese text;
        // rows keep the order of Texts.
        Save(dir, new t_LocalizationList { list = Texts.Select(t => new t_Localization { ID = t.Item1, en_us = t.Item2, zh_cn = t.Item3 }).ToList() });
        // The second argument is MaxNum; Item derives each name key from the id, e.g. 1002 gives
        // "21002".
        Save(dir, new t_ItemList { list = new List<t_Item>
        {
            Item(1001, 5), Item(1002, 999999), Item(1003, 999999),
            Item(2001, 999), Item(2002, 999), Item(2003, 999), Item(2004, 999), Item(3001, 1),
        } });
        // The third argument is IntValue and any further numbers form IntArrValue. List-valued
        // settings therefore pass 0 and then flat groups, e.g. row 108 holds four triples starting
        // 2001, 3, 60.
        Save(dir, new t_GameSettingList { list = new List<t_GameSetting>
        {
            Setting(101, "default sword count", 3),
            Setting(102, "first-run items (id,count)", 0, 1001, 5, 1002, 50, 1003, 100, 2001, 1, 2002, 1, 2003, 1, 2004, 1),
            Setting(103, "coins per new star", 10),
            Setting(104, "energy from a video", 1),
            Setting(105, "energy bought with diamonds", 5),
            Setting(106, "energy videos per day", 3),
            Setting(107, "diamond price of energy", 20),
            Setting(108, "booster bundles (id,count,diamonds)", 0, 2001, 3, 60, 2002, 3, 50, 2003, 3, 50, 2004, 3, 50),
            Setting(109, "buy bomb (id,count,diamonds)", 0, 2002, 1, 20),
            Setting(110, "buy shield (id,count,diamonds)", 0, 2004, 1, 20),
            Setting(111, "buy power slash (id,count,diamonds)", 0, 2001, 1, 30),
        } });
        // Type1: 1 Google Play purchase, 2 paid with Price diamonds, 3 rewarded video (ConditionParam "max per day|minutes between").
        Save(dir, new t_OffersList { list = new List<t_Offers>
        {
            Offer(1001, 1, "$1.99", "offer.starter", "", 1002, 100, 2001, 2, 2002, 2),
            Offer(1002, 2, "60", "", "", 2001, 1, 2002, 1, 2003, 1, 2004, 1),
            Offer(1003, 3, "", "", "5|10", 1002, 5),
            Offer(1004, 1, "$2.99", "diamond.garrarex.noad", "", 3001, 1),
        } });
        // Arguments are id, Type1, price, GoogleID, reward item and count. Name reuses the reward
        // item's key, so rows 2-5 all get "21002".
        Save(dir, new t_CoinsList { list = new List<t_Coins>
        {
            Coins(1, 2, "20", "", 1003, 500),
            Coins(2, 1, "$0.99", "diamonds.100", 1002, 100),
            Coins(3, 1, "$4.99", "diamonds.550", 1002, 550),
            Coins(4, 1, "$9.99", "diamonds.1200", 1002, 1200),
            Coins(5, 3, "", "", 1002, 5),
        } });
        // Each inner array is one row's reward list as flat (item id, count) pairs. Select's index
        // gives IDs 1 to 7 in array order, so reordering the arrays renumbers the rows.
        Save(dir, new t_SinginList { list = new[]
        {
            new[] { 1003, 100 }, new[] { 1002, 10 }, new[] { 2002, 1 }, new[] { 1003, 200 },
            new[] { 2004, 1 }, new[] { 1002, 20 }, new[] { 1002, 50, 2001, 1, 2003, 1 },
        }.Select((r, i) => new t_Singin { ID = i + 1, Reward = r.ToList() }).ToList() });
        // Reward = { ... } is a collection initializer: it adds the numbers to the list the Reward
        // property already returns instead of assigning a new list.
        Save(dir, new t_OnlineGiftList { list = new List<t_OnlineGift>
        {
            new t_OnlineGift { ID = 1, WaitTime = 60, Reward = { 1003, 50 }, ReceiveType = 1, Status = true, Condition1 = 0 },
            new t_OnlineGift { ID = 2, WaitTime = 300, Reward = { 1002, 5, 2002, 1 }, ReceiveType = 1, Status = true, Condition1 = 3 },
            new t_OnlineGift { ID = 3, WaitTime = 900, Reward = { 1002, 10, 2001, 1 }, ReceiveType = 0, Status = true, Condition1 = 6 },
        } });
        // Tip i gets icon i and message key 25000 + i, so tips 1-5 point at Texts keys
        // 25001-25005.
        Save(dir, new t_GuideTipsList { list = Enumerable.Range(1, 5).Select(i => new t_GuideTips { id = i, icon = i, message = (25000 + i).ToString() }).ToList() });
        // Chapter i uses "chapter_i" for Map, Game and Shape and "chapter_i.mp3" for bgm, e.g.
        // chapter 2 gets "chapter_2.mp3".
        Save(dir, new t_ChapterResList { list = Enumerable.Range(1, 3).Select(i => new t_ChapterRes
            { ID = i, Map = "chapter_" + i, Game = "chapter_" + i, Shape = "chapter_" + i, bgm = "chapter_" + i + ".mp3" }).ToList() });
        // Each name becomes one row. nID comes from the name's position (xing_qie is 1,
        // Game_Win_Fx_2 is 7), and the name is reused for remarks and FX name. The prefab path is
        // under assets/effects/2d, with lifetime 3, zero shift and rotation, and unit scale.
        Save(dir, new t_Effect2DList { list = new[] { "xing_qie", "xing_dianliang", "hudun", "fx_dunpai", "fx_shuodao", "Game_Win_Fx_1", "Game_Win_Fx_2" }
            .Select((n, i) => new t_Effect2D { nID = i + 1, strRemarks = n, strFXName = n, strFXPrefab = "assets/effects/2d/" + n + ".prefab", nLeftTime = 3,
                effect_shift = "0,0,0", effect_rotation = "0,0,0", strScale = "1,1,1" }).ToList() });
        // Same row shape as the 2D table but with prefabs under assets/effects/3d; the two names
        // get nID 1 and 2.
        Save(dir, new t_Effect3DList { list = new[] { "fx_boss_ghost_cx", "fx_boss_ghost_xs" }
            .Select((n, i) => new t_Effect3D { nID = i + 1, strRemarks = n, strFXName = n, strFXPrefab = "assets/effects/3d/" + n + ".prefab", nLeftTime = 3,
                effect_shift = "0,0,0", effect_rotation = "0,0,0", strScale = "1,1,1" }).ToList() });
        // The single particle row reuses the xing_qie prefab path that the 2D effect table also
        // lists.
        Save(dir, new t_ParticleList { list = new List<t_Particle> { new t_Particle { ID = 1, Name = "xing_qie", Prefab = "assets/effects/2d/xing_qie.prefab" } } });
    }

    /// <summary>
    /// The constraint only requires the protobuf-net interface. The reflection below also needs the
    /// table type to have a public property named list holding an IList; otherwise GetProperty
    /// returns null and the read-back throws.
    /// </summary>
    static void Save<TList>(string dir, TList table) where TList : ProtoBuf.IExtensible
    {
        // The file takes the list type's name, e.g. t_ItemList becomes t_ItemList.bytes.
        string path = Path.Combine(dir, typeof(TList).Name + ".bytes");
        // The write stream is disposed before the file is reopened, so the read below sees the
        // complete file.
        using (var fs = File.Create(path)) ProtoBuf.Serializer.Serialize(fs, table);
        using (var fs = File.OpenRead(path))
        {
            // The count comes from deserializing the file just written, not from the in-memory
            // table, so it reports the rows that survive the round trip.
            var back = (System.Collections.IList)typeof(TList).GetProperty("list").GetValue(ProtoBuf.Serializer.Deserialize<TList>(fs));
            // The name is left-aligned in 22 characters and the count right-aligned in 3, e.g.
            // t_ItemList padded, then "  8 rows".
            Console.WriteLine("{0,-22} {1,3} rows", typeof(TList).Name, back.Count);
        }
    }

    /// <summary>
    /// Name is the localization key 20000 + id, e.g. 3001 gives "23001"; Icon is "item_" plus the
    /// id.
    /// </summary>
    static t_Item Item(int id, int maxNum)
    {
        return new t_Item { ID = id, Name = (20000 + id).ToString(), Icon = "item_" + id, MaxNum = maxNum };
    }

    /// <summary>
    /// The name is written to both Name and Remarks. When no extra numbers are passed, values is an
    /// empty array, so single-value settings get an empty IntArrValue.
    /// </summary>
    static t_GameSetting Setting(int id, string name, int intValue, params int[] values)
    {
        return new t_GameSetting { ID = id, Name = name, Remarks = name, IntValue = intValue, IntArrValue = values.ToList() };
    }

    /// <summary>
    /// The Name key is 23000 + id and the Desc key is 23100 + id, e.g. offer 1003 gets "24003" and
    /// "24103". items holds flat (item id, count) pairs.
    /// </summary>
    static t_Offers Offer(int id, int type1, string price, string googleID, string condition, params int[] items)
    {
        return new t_Offers { ID = id, Name = (23000 + id).ToString(), Desc = (23100 + id).ToString(), Type1 = type1, Price = price,
            GoogleID = googleID, ConditionParam = condition, ItemIDs = items.ToList() };
    }

    /// <summary>
    /// Unlike Offer, each row grants a single item: ItemID with RewardCount.
    /// </summary>
    static t_Coins Coins(int id, int type1, string price, string googleID, int itemID, int count)
    {
        return new t_Coins { ID = id, Name = (20000 + itemID).ToString(), Type1 = type1, Price = price, GoogleID = googleID, ItemID = itemID, RewardCount = count };
    }

    // (key, English, Chinese)
    static readonly Tuple<int, string, string>[] Texts =
    {
        T(10008, "Only {0}% left to cut! Keep going?", "只差{0}%就过关了！要继续吗？"),
        T(10041, "Swipe across the wood to cut a piece off. Follow the hand!", "在木板上划过就能切掉一块，跟着手势切！"),
        T(10042, "This bar shows how much wood is left. Cut it down to win!", "这条显示剩下的木板，切到底就过关！"),
        T(10043, "Cut through a star to collect it!", "切中星星就能收集它！"),
        T(10044, "Cut a special star to get a bonus!", "切开特殊星星可以获得奖励！"),
        T(10045, "Tap the bonus to use it!", "点击奖励来使用它！"),
        T(10046, "The Power Slash cuts through anything. Try it!", "无双斩可以切开一切，试试看！"),
        T(10052, "OK", "确定"),
        T(10053, "Purchase successful!", "购买成功！"),
        T(10054, "Purchase failed.", "购买失败。"),
        T(10062, "Day {0}", "第{0}天"),
        T(10063, "More levels are coming soon!", "更多关卡敬请期待！"),
        T(10074, "No video is ready. Please try again later.", "暂时没有视频，请稍后再试。"),
        T(10095, "Do you want to quit the game?", "确定要退出游戏吗？"),
        T(10096, "Quit", "退出"),
        T(10097, "Cancel", "取消"),
        T(10098, "Purchased", "已购买"),
        T(10099, "Get more energy to keep playing!", "获取更多体力继续游戏！"),
        T(10102, "Login failed. Please check your network.", "登录失败，请检查网络。"),
        T(10103, "Retry", "重试"),
        // Labels of the sign-in and settings screens ("#key" nodes).
        T(10150, "Daily Reward", "每日签到"),
        T(10151, "Claim", "领取"),
        T(10152, "Settings", "设置"),
        T(10153, "Sound", "音效"),
        T(10154, "Music", "音乐"),
        T(10155, "Language", "语言"),
        T(10156, "Log in", "登录"),
        T(10157, "Rate Us", "给我们评分"),
        T(10158, "Contact Us", "联系我们"),
        T(21001, "Energy", "体力"),
        T(21002, "Diamonds", "钻石"),
        T(21003, "Coins", "金币"),
        T(22001, "Power Slash", "无双斩"),
        T(22002, "Bomb", "炸弹"),
        T(22003, "Zen Time", "禅定时间"),
        T(22004, "Shield", "护盾"),
        T(23001, "No Ads", "去广告"),
        T(24001, "Starter Pack", "新手礼包"),
        T(24002, "Booster Pack", "道具礼包"),
        T(24003, "Free Diamonds", "免费钻石"),
        T(24004, "No Ads", "去广告"),
        T(24101, "Diamonds and boosters for a great start.", "钻石加道具，开局无忧。"),
        T(24102, "One of every booster.", "每种道具各一个。"),
        T(24103, "Watch a video for free diamonds ({0}/{1} left today).", "看视频领免费钻石（今日剩余{0}/{1}次）。"),
        T(24104, "Remove all ads for good.", "永久去除广告。"),
        T(25001, "Cut pieces off the wood,/nbut never touch a star.", "切掉木板，/n但别碰到星星。"),
        T(25002, "The side with the stars stays./nCut the empty side away!", "有星星的一边会留下，/n把空的一边切掉！"),
        T(25003, "Iron obstacles stop a normal cut.", "铁质障碍会挡住普通切割。"),
        T(25004, "Flames and lightning hurt./nWait until they are off!", "火焰和电流会伤人，/n等它们熄灭再切！"),
        T(25005, "A boss beeps before it uses its skill.", "Boss释放技能前会发出警报。"),
    };

    /// <summary>
    /// Tuple.Create infers the three element types, so each Texts entry stays one short call.
    /// </summary>
    static Tuple<int, string, string> T(int id, string en, string zh)
    {
        return Tuple.Create(id, en, zh);
    }
}
