// The shop and the present box driven through the host's start as a player would.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class ShopTests
{
    const string Shop = "/TitleScene/ShopScene/";
    const string Items = Shop + "ScrollView/Content/";

    /// <summary>
    /// Clicks the shop's arrow button the given number of times back to back and waits one second
    /// only once at the end, so the scroll settles after the whole run of clicks before the next
    /// item path is used.
    /// </summary>
    static void Browse(string button, int times)
    {
        for (int i = 0; i < times; i++) Do("click " + Shop + button);
        Do("wait 1");
    }

    /// <summary>
    /// Reads the save back through SaveDataMgr instead of the in-memory UserData.savedata, so each
    /// assertion checks what was actually written to disk.
    /// </summary>
    static UserData.SaveData Saved()
    {
        return SaveDataMgr.Load<UserData.SaveData>();
    }

    // the title's menu after boot, with the given gems saved
    static void ToTitle(uint gems)
    {
        ToMenu();
        // The gems are set in memory and then saved; without the Save the copy on disk, which
        // Saved() reads, would keep its old value.
        UserData.savedata.gem = gems;
        SingletonMono<UserData>.I().Save();
    }

    [Fact]
    public void Job10_ShopBuysKitsAndAvatarsChoosesOwnedEarnsByVideoAndGoesBack()
    {
        ToTitle(2500);
        Do("click /TitleScene/Canvas/UI/btnShop");
        Do("wait 2");
        // The 2D camera sits at -1334 while the shop is open and returns to 0 on the way back.
        Assert.Equal(-1334f, Go("2DCamera").transform.localPosition.x);
        Assert.NotNull(Go("/TitleScene/Canvas/ShopUI/btnBack"));

        // a repair kit for 2000 gems; kits for money: the unpaid store refuses
        Browse("btnLeft", 3);
        // 2500 gems minus the kit's 2000 leaves the 500 checked next, with one kit owned.
        Do("click " + Items + "RepairKit1(Clone)/scaler/byGem");
        Assert.Equal(1, Saved().continue_kit);
        Assert.Equal(500u, Saved().gem);
        Browse("btnRight", 1);
        Do("click " + Items + "RepairKit3(Clone)/scaler/byMoney");
        // The OK confirms the purchase prompt; the store refuses, so the kit count stays at 1 both
        // on disk and on the KitCnt display.
        Do("dialog ok");
        Assert.Contains("purchase journey.continuekit3 failed", Do("wait 1"));
        Assert.Equal(1, Saved().continue_kit);
        Do("wait 0.5");
        Assert.Equal("1", Shows("/TitleScene/Canvas/ShopUI/KitCnt"));

        // avatar 1 for 300 gems; avatar 2 (500) with too few gems is refused
        Browse("btnRight", 4);
        // The #n suffix tells the cloned shop items apart; 500 minus 300 leaves 200 gems, and the
        // bought avatar is worn at once, so avatar_id becomes 1.
        Do("click " + Items + "shopitem(Clone)#2/scaler/image");
        Assert.Equal(200u, Saved().gem);
        Assert.Equal(1, Saved().avatar_id);
        Assert.Null(Go(Items + "shopitem(Clone)#2/scaler/lock"));
        Browse("btnRight", 1);
        // With 200 gems against a price of 500, the click's output must contain this message and
        // the save stays unchanged.
        Assert.Contains("ng__DM-CGS-22", Do("click " + Items + "shopitem(Clone)#3/scaler/image"));
        Assert.False(Saved().avatar_unlocked[2]);
        Assert.Equal(1, Saved().avatar_id);

        // owned avatars are chosen, not bought again
        Browse("btnLeft", 3);
        // Items #0 and #2 are already owned, so clicking them only changes avatar_id; the gem
        // count stays at 200.
        Do("click " + Items + "shopitem(Clone)#0/scaler/image");
        Assert.Equal(0, Saved().avatar_id);
        Browse("btnRight", 2);
        Do("click " + Items + "shopitem(Clone)#2/scaler/image");
        Assert.Equal(1, Saved().avatar_id);
        Assert.Equal(200u, Saved().gem);

        // the video ad (AdColony's shop zone) gives 50 gems; they fly to the counter
        Do("click " + Shop + "EarnRoot");
        Do("wait 6");
        Assert.Contains(HostGame.Log, l => l.Contains("video shown (YOUR_ADCOLONY_ANDROID_V4VC_SHOP_ZONE_ID, V4VC)"));
        // 200 plus the 50 from the video gives 250, both saved and shown on the counter.
        Assert.Equal(250u, Saved().gem);
        Assert.Equal("250", Shows("/TitleScene/Canvas/Game_UI/UserGemRoot/UserGemPoint"));

        // back: the camera slides home and the player wears the chosen avatar
        Do("click /TitleScene/Canvas/ShopUI/btnBack");
        Do("wait 2");
        Assert.Equal(0f, Go("2DCamera").transform.localPosition.x);
        Assert.Null(Go(Shop));
        Assert.NotNull(Go("/TitleScene/Canvas/UI/btnPlay"));
        Assert.Equal("Journey_ROBO_03", Go("Player/Player_graphic/body").GetComponent<SpriteRenderer>().sprite.name);
        Assert.DoesNotContain(HostGame.Log, l => l.Contains("Exception") || l.StartsWith("Error"));
    }

    [Fact]
    public void Job11_DuePresentBoxDropsLandsOpensOnATapAndGivesGems()
    {
        ToTitle(10);
        // A box time four hours in the past makes the box due; the save and the restart with
        // keepData make the new start read it.
        UserData.savedata.present_box_time = DateTime.Now.AddHours(-4).Ticks;
        SingletonMono<UserData>.I().Save();
        HostGame.Start(keepData: true);
        Do("wait 6");
        var box = Go("/TitleScene/PresentBox");
        Assert.NotNull(box);
        Assert.Null(Go("/TitleScene/Canvas/UI/btnPlay"));
        Assert.Null(Go("/TitleScene/PresentBox/smokeL"));     // no smoke before it lands

        Do("collide enter /TitleScene/PresentBox FIRST_STAGE");
        Assert.Contains("soundeffect-lab_question1", Do("wait 3"));
        Assert.NotNull(Go("/TitleScene/PresentBox/Cursor"));
        Assert.NotNull(Go("/TitleScene/PresentBox/smokeL"));
        var at = Camera.main.WorldToScreenPoint(box.transform.position);
        // InvariantCulture keeps the decimal point as a dot on any machine culture, so the command
        // parser reads the coordinates.
        Do(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
        Do("wait 6");

        Assert.Null(Go("/TitleScene/PresentBox"));
        uint gems = Saved().gem;
        // The 10 gems saved first are included, so the gift itself falls between 80 and 119.
        Assert.InRange(gems, 90u, 129u);
        Assert.Equal(gems.ToString(), Shows("/TitleScene/Canvas/Game_UI/UserGemRoot/UserGemPoint"));
        Assert.False(SingletonMono<UserData>.I().isAvailablePresentBox);
        Assert.StartsWith("0", Go("/TitleScene/Canvas/UI/PresentBoxTimer/Timer").GetComponent<UnityEngine.UI.Text>().text);
        Assert.NotNull(Go("/TitleScene/Canvas/UI/btnPlay"));
        NoException();
    }
}
