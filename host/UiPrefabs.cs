// Unity's part for the UI: the UI prefabs the scripts load or instantiate (what Unity reads from .prefab files),
// registered under their Resources paths, and the small helpers the UI scene builders share.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class UiPrefabs
{
    public const string PointDigits = "Number/point";
    public const string GemDigits = "Number/gem";
    public const string ResultDigits = "Number/result";
    public const string MetroAdsPath = "ADS/MetroAds";

    public static void Register()
    {
        EngineDriver.RegisterPrefab("Stage/user_Distance_", () => Img("user_Distance_", null, null));
        EngineDriver.RegisterPrefab("Stage/Block/Gem", Gem);
        EngineDriver.RegisterPrefab("PlayerShop/shopitem", ShopItemPrefab);
        EngineDriver.RegisterPrefab("PlayerShop/RepairKit1", () => RepairKit("RepairKit1", false));
        EngineDriver.RegisterPrefab("PlayerShop/RepairKit3", () => RepairKit("RepairKit3", true));
        EngineDriver.RegisterPrefab("PlayerShop/RepairKit15", () => RepairKit("RepairKit15", true));
        foreach (var item in AvatarInfo.ItemList.Values)
        {
            string name = "Player_ROBO_" + item.image_id.ToString("00");
            string sprite = item.sprite;
            EngineDriver.RegisterPrefab("PlayerShop/avater/" + name, () => Avatar(name, sprite));
        }
        EngineDriver.RegisterPrefab(MetroAdsPath, MetroAdsPrefab);
    }

    // A UI object: a RectTransform under parent, with the given components.
    public static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    public static GameObject Img(string name, GameObject parent, string sprite, params Type[] components)
    {
        var go = Ui(name, parent, components);
        var image = go.AddComponent<Image>();
        if (sprite != null) image.sprite = Resources.Load<Sprite>(sprite);
        return go;
    }

    public static Text Txt(string name, GameObject parent, string text)
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static GameObject Btn(string name, GameObject parent, string sprite, UnityAction onClick)
    {
        var go = Img(name, parent, sprite);
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return go;
    }

    public static GameObject Canvas(string name, GameObject parent)
    {
        return Ui(name, parent, typeof(Canvas), typeof(GraphicRaycaster));
    }

    // A number shown by digit images (DispNumMgr and its kinds): the first digit child, the rest made at run time.
    public static T Digits<T>(string name, GameObject parent, string digits) where T : DispNumMgr
    {
        var go = Ui(name, parent);
        Img("user_Distance_0", go, digits + "/" + Last(digits) + "_0");
        var num = go.AddComponent<T>();
        num.m_ResourcePath = digits;
        return num;
    }

    // A NumImgCtrl with a fixed number of digit objects (images in the UI, sprites in the world).
    public static NumImgCtrl NumImg(GameObject go, int keta, string digits, bool ui)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < keta; i++)
        {
            var d = ui ? Img("d" + i, go, null) : Build.Go("d" + i, go, typeof(SpriteRenderer));
            d.transform.localPosition = new Vector3(-24 * i, 0, 0);
            list.Add(d);
        }
        var num = go.AddComponent<NumImgCtrl>();
        num.m_Target = ui ? NumImgCtrl.Target.UIImage : NumImgCtrl.Target.Sprite;
        num.m_NumObjects = list;
        num.m_ResourcePath = digits;
        return num;
    }

    static string Last(string path)
    {
        return path.Substring(path.LastIndexOf('/') + 1);
    }

    // A gem flying to the gem counter (GemCounter.GemUnit): a sprite, and a sound when it arrives.
    static GameObject Gem()
    {
        var go = Build.Go("Gem", null, typeof(SpriteRenderer), typeof(AudioSource));
        go.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("common/stage/Gem");
        return go;
    }

    static GameObject ShopItemPrefab()
    {
        var go = Ui("shopitem", null, typeof(ShopItem));
        var scaler = Ui("scaler", go);
        Img("image", scaler, null, typeof(Button));
        var lockIcon = Img("lock", scaler, "Common/continue3/shop_lock_error");
        NumImg(lockIcon, 4, GemDigits, true).m_Align = NumImgCtrl.Align.Center;
        Img("you", scaler, null);
        return go;
    }

    static GameObject RepairKit(string name, bool byMoney)
    {
        var go = Ui(name, null, typeof(ShopItem));
        var scaler = Ui("scaler", go);
        Img("image", scaler, null, typeof(Button));
        Txt("FixValue", Btn("byGem", scaler, null, null), "");
        if (byMoney) Txt("Price", Btn("byMoney", scaler, null, null), "");
        return go;
    }

    // The player's graphic: parts that break apart on death (PlayerMgr.BreakPlayer), a turning wheel.
    static GameObject Avatar(string name, string sprite)
    {
        var go = Build.Go(name, null, typeof(Rigidbody2D));
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        var body = Build.Go("body", go, typeof(SpriteRenderer), typeof(PlayerPartsAdditionalInfo));
        body.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Stage/Player/Journey_ROBO01/" + sprite);
        var wheel = Build.Go("wheel", go, typeof(SpriteRenderer), typeof(PlayerPartsAdditionalInfo), typeof(PlayerRot));
        Build.Set(wheel.GetComponent<PlayerPartsAdditionalInfo>(), "CircleColliderOnBreak", PlayerPartsAdditionalInfo.ClliderTypeOnBreak.Circle);
        wheel.transform.localPosition = new Vector3(0, -20, 0);
        return go;
    }

    // House ads (MetroAds): a dark filter, the app's picture (a tap opens its store page) and a close button.
    static GameObject MetroAdsPrefab()
    {
        var go = Ui("MetroAds", null);
        var filter = Img("Blackfilter", go, null);
        var ads = go.AddComponent<MetroAds>();
        var content = Btn("Content", go, null, ads.OnClickStore);
        var close = Btn("btnClose", go, null, ads.OnClickClose);
        Build.Set(ads, "m_Content", content);
        Build.Set(ads, "m_ColorCtrl", new List<GameObject> { filter, content, close });
        ads.m_URLs.Add(new MetroAds.AppUrl { image = Resources.Load<Sprite>("ADS/metro_app"), android = "YOUR_HOUSE_APP_ANDROID_ID", ios = "YOUR_HOUSE_APP_IOS_ID", weight = 1 });
        return go;
    }
}
