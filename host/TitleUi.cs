// Unity's part for the Title scene's UI (what Title.unity holds): the Canvas under "TitleScene" with the menus,
// shop, number displays, popups and pause toggle that TitleScene, ShopScene and the UI scripts look up, the
// present box, and the TitleScene component's UI fields; buttons get the listeners the scene would hold.
using UnityEngine;
using UnityEngine.UI;
using static UiPrefabs;

static class TitleUi
{
    public static void Build(GameObject root, TitleScene title)
    {
        var canvas = Canvas("Canvas", root);
        Img("AdsInnerFrame", canvas, null);

        var ui = Ui("UI", canvas);
        var progress = Ui("Progress", ui);
        Txt("Text", progress, "");
        Txt("Value", progress, "0%");
        Img("Indicator", progress, null, typeof(p_Rot));
        var offset = Ui("OffsetTargetRoot", ui);
        var android = MainMenu("AndroidMainMenu", offset, title);
        var ios = MainMenu("IOSMainMenu", offset, title);
        Digits<DispDropBlocksMgr>("BestBlockPoint", offset, PointDigits);
        Digits<PreviousDispDistanceMgr>("PrevJourneyPoint", offset, PointDigits);
        Digits<PreviousDispDropBlocksMgr>("PrevBlockPoint", offset, PointDigits);
        Btn("btnPlay", ui, Icon("btn_play"), title.OnPlay);
        Btn("btnShop", ui, Icon("btn_shop"), title.OnShop);
        var timer = Ui("PresentBoxTimer", ui);
        Txt("Timer", timer, "");

        var game = Ui("Game_UI", canvas);
        var gemRoot = Ui("UserGemRoot", game);
        var arrive = Img("GemIcon", gemRoot, null);
        var gems = Ui("UserGemPoint", gemRoot);
        Img("user_Distance_0", gems, GemDigits + "/gem_0");
        var counter = gems.AddComponent<GemCounter>();
        counter.m_ResourcePath = GemDigits;
        counter.m_GemArrivePoint = arrive;
        Digits<DispDistanceMgr>("BestJourneyPoint", game, PointDigits);
        Digits<PointCnt>("DistancePoint", game, PointDigits);
        Digits<PointCnt>("DropBoxPoint", game, PointDigits);
        var newRecord = Img("NewRecord", game, null);
        var pause = Ui("PauseToggle", game);
        var toggle = pause.AddComponent<PauseToggle>();
        Set(toggle, "m_Play", Btn("Play", pause, null, toggle.OnPlay));
        Set(toggle, "m_Pause", Btn("Pause", pause, null, toggle.OnPause));

        var shop = Shop(root, canvas);
        var continueMask = Img("ContinueMask", canvas, null, typeof(Move));   // slid along while the continue waits for a tap
        var gameOverMask = Img("GameOverMask", canvas, null);
        var popup = ContinuePopup(canvas);
        var help = HelpPage(canvas);
        PresentBox(root, counter);

        Set(title, "m_ProgressRoot", progress);
        Set(title, "m_ShopRoot", shop);
        Set(title, "m_GameOverMask_Filter", gameOverMask);
        Set(title, "m_ContinueMask_Filter", continueMask);
        Set(title, "m_MetroAdsPrefab", EngineDriver.Prefab(MetroAdsPath));
        Set(title, "m_PresentBoxTimer", timer);
        Set(title, "m_NewRecord", newRecord);
        Set(title, "m_HelpPage", help);
        Set(title, "m_IOSMainMenuRoot", ios);
        Set(title, "m_AndroidMainMenuRoot", android);
        Set(title, "m_ContinueDialogObj", popup);
        Set(title, "m_PauseToggle", pause);
    }

    static void Set(object target, string field, object value)
    {
        global::Build.Set(target, field, value);
    }

    // The time-zone icons: each button's sprite is swapped for the one of the same name in Common/icon_<zone>.
    public static string Icon(string name)
    {
        return "Common/icon_day/" + name;
    }

    // The main menu bar (one per platform): the service buttons and the sound toggle (the gems show in Game_UI/UserGemRoot).
    static GameObject MainMenu(string name, GameObject parent, TitleScene title)
    {
        var menu = Ui(name, parent);
        Btn("btnAchievement", menu, Icon("btn_achievement"), title.OnAchievement);
        Btn("btnRanking", menu, Icon("btn_ranking"), title.OnRanking);
        Btn("btnShare", menu, Icon("btn_share"), title.OnShare);
        Btn("btnFavorite", menu, Icon("btn_favorite"), title.OnReview);
        Btn("btnAppPlus", menu, Icon("btn_appplus"), title.OnAppAdd);
        Btn("btnNoAds", menu, Icon("btn_noads"), title.OnNoAds);
        Btn("btnRestoreIAP", menu, Icon("btn_restore"), title.OnRestore);
        Btn("btnHelp", menu, Icon("btn_help"), title.OnHelp);
        Btn("btnConfig", menu, null, title.OnConfig);
        var sound = Img("btnSoundConfig", menu, Icon("btn_sound"));
        var bg = Img("backgraund", sound, Icon("btn_sound_bg"));
        Img("Checkmark", bg, Icon("btn_sound_check"));
        var toggle = sound.AddComponent<Toggle>();
        toggle.isOn = false;
        toggle.onValueChanged.AddListener(on => title.OnSoundToggle());
        return menu;
    }

    // The shop: ShopScene on its own canvas (m_ShopRoot; it builds its items at its first Start, then hides itself),
    // and the shop's bar under the title's Canvas (ShopUI, slid in with the camera).
    static GameObject Shop(GameObject root, GameObject canvas)
    {
        var shopRoot = Canvas("ShopScene", root);
        var shop = shopRoot.AddComponent<ShopScene>();
        var view = Ui("ScrollView", shopRoot);
        var content = Ui("Content", view);
        var selector = view.AddComponent<ScrollSnapSelector>();
        Btn("btnLeft", shopRoot, null, selector.Previous);
        Btn("btnRight", shopRoot, null, selector.Next);
        var earn = Btn("EarnRoot", shopRoot, null, shop.OnAdsToGem);
        earn.AddComponent<Animator>();
        var shopUi = Ui("ShopUI", canvas);
        Btn("btnBack", shopUi, null, shop.OnBackButton);
        Digits<KitCnt>("KitCnt", shopUi, PointDigits);
        Set(shop, "m_SceneRoot", shopRoot);
        Set(shop, "m_EarnRoot", earn);
        Set(shop, "m_ItemPosBase", content);
        Set(shop, "m_ScrollView", selector);
        Set(shop, "m_ContentObject", content.GetComponent<RectTransform>());
        return shopRoot;
    }

    // The continue dialog: ad or kit picture, the explanation, Yes (its label says what it does) and No.
    static GameObject ContinuePopup(GameObject canvas)
    {
        var go = Img("ContinuePopup", canvas, null, typeof(Animator));
        var popup = go.AddComponent<ContinuePopup>();
        var ad = Img("AD", go, null);
        var kit = Img("Kit", go, null);
        Digits<KitCnt>("KitCnt", kit, PointDigits);
        var explain = Txt("Explain", go, "").gameObject;
        var yes = Btn("Button", go, null, popup.OnOK);
        Txt("Text", yes, "");
        Btn("btnNo", go, null, popup.OnClose);
        Set(popup, "AD", ad);
        Set(popup, "Kit", kit);
        Set(popup, "Button", yes);
        Set(popup, "Explain", explain);
        return go;
    }

    static GameObject HelpPage(GameObject canvas)
    {
        var go = Img("HelpPage", canvas, null);
        var help = go.AddComponent<HelpPage>();
        Btn("btnFacebook", go, null, help.OnFB);
        Btn("btnOtherApps", go, null, help.OnOtherApps);
        Btn("btnTokusyohou", go, null, help.OnOtherTokusyohou);
        Btn("btnClose", go, null, help.OnClose);
        return go;
    }

    // The present box (a world object): it drops, lands on the ground, and a tap on it opens it.
    static GameObject PresentBox(GameObject root, GemCounter counter)
    {
        var go = global::Build.Go("PresentBox", root, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(Animator));
        go.GetComponent<BoxCollider2D>().size = new Vector2(80, 80);
        var smokeL = global::Build.Go("smokeL", go, typeof(ParticleSystem));
        var smokeR = global::Build.Go("smokeR", go, typeof(ParticleSystem));
        var cursor = global::Build.Go("Cursor", go, typeof(SpriteRenderer));
        var n99 = global::Build.Go("Num99", go, typeof(Animator));
        var n999 = global::Build.Go("Num999", go, typeof(Animator));
        var box = go.AddComponent<PresentBox>();
        Set(box, "smokeL", smokeL.GetComponent<ParticleSystem>());
        Set(box, "smokeR", smokeR.GetComponent<ParticleSystem>());
        Set(box, "m_GemCounter", counter);
        Set(box, "m_Cursor", cursor);
        Set(box, "m_99", NumImg(n99, 2, GemDigits, false));
        Set(box, "m_999", NumImg(n999, 3, GemDigits, false));
        n99.SetActive(false);
        n999.SetActive(false);
        smokeL.SetActive(false);
        smokeR.SetActive(false);
        return go;
    }
}
