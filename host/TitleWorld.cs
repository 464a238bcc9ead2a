// Unity's part for the "Title" scene (what Title.unity holds): the root "TitleScene" with TitleScene_Script and
// the game rule (RunRULE), the stage world (stage parts under PartsRoot, the player, continue seekers, traps),
// cameras, background and scroll background; the UI under the Canvas comes from TitleUi.
using UnityEngine;
using static UiPrefabs;

static class TitleWorld
{
    public static void Build()
    {
        var root = global::Build.Go("TitleScene");
        var scriptGo = global::Build.Go("TitleScene_Script", root);
        var title = scriptGo.AddComponent<TitleScene>();    // first: its Start sets the camera the others read
        var rule = global::Build.Go("GameRule", scriptGo);

        var cam = global::Build.Go("2DCamera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -10);
        var uiCam = global::Build.Go("UICamera", null, typeof(Camera));
        foreach (var c in new[] { cam, uiCam }) c.GetComponent<Camera>().orthographic = true;
        uiCam.GetComponent<Camera>().orthographicSize = 667;    // the UI is laid out for 750 x 1334

        var background = global::Build.Go("BackgroundImage", null, typeof(SpriteRenderer), typeof(ImageWidthScaler));
        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Stage/bg/bg_day_beta");
        global::Build.Go("DeviceWall", null, typeof(SpriteRenderer), typeof(DeviceWallScaler));
        var scroll = global::Build.Go("ScrollBG");
        var materials = new Material[6];
        string[] mats = { "BG_cloud", "BG_A", "BG_B", "BG_C", "BG_D", "BG_E" };
        for (int i = 0; i < mats.Length; i++) materials[i] = Resources.Load<Material>("Stage/bg/mat/" + mats[i]);
        global::Build.Set(scroll.AddComponent<ScrollBG2>(), "m_Material", materials);

        var stageSet = global::Build.Go("STAGE_SET");
        var sprite = global::Build.Go("STAGE_SPRITE", stageSet);
        var parts = global::Build.Go("PartsRoot", sprite);
        parts.transform.localPosition = new Vector3(-667, -300, 0);   // local 0 is the screen's left edge
        foreach (var name in StagePrefabs.SpecialStages) StagePrefabs.StagePart(name, parts);
        foreach (var name in StagePrefabs.NormalStages) StagePrefabs.StagePart(name, parts);
        parts.SetActive(false);                                       // RunRULE shows it when it lists the stages
        global::Build.Go("FIRST_STAGE", sprite, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("common/stage/Start");

        var seek = global::Build.Go("seek_continue_point", sprite, typeof(BoxCollider2D), typeof(ColContinuePoint));
        seek.GetComponent<BoxCollider2D>().isTrigger = true;
        var safe = global::Build.Go("seek_safe_area", seek, typeof(BoxCollider2D), typeof(ColSafeArea));
        safe.GetComponent<BoxCollider2D>().isTrigger = true;
        safe.GetComponent<BoxCollider2D>().size = new Vector2(200, 40);

        var player = global::Build.Go("Player", sprite, typeof(Rigidbody2D), typeof(BoxCollider2D));
        player.tag = "Player";
        player.transform.localPosition = new Vector3(-300, -10, 0);
        player.GetComponent<BoxCollider2D>().size = new Vector2(40, 50);
        global::Build.Go("smork", player, typeof(ParticleSystem));
        global::Build.Set(player.AddComponent<PlayerMgr>(), "prefabLandingEffect", EngineDriver.Prefab("Stage/Object/LandingEffect"));

        global::Build.Go("FallingRock", stageSet, typeof(FallingRockMgr));
        global::Build.Go("EnemyMgr", stageSet, typeof(EnemyMgr));

        var runRule = rule.AddComponent<RunRULE>();
        global::Build.Set(runRule, "PartsRoot", parts);
        global::Build.Set(runRule, "StartStage", parts.transform.Find("STAGE_START").gameObject);
        global::Build.Set(title, "m_GameRuleRoot", rule);
        global::Build.Set(title, "m_Background", background.AddComponent<BackgroundImage>());

        TitleUi.Build(root, title);

        // The record lines over the run (prev / daily best / best), and the jump button under all the UI:
        // a tap on the screen jumps (PlayerMgr.ScreenTouchOn), starts a continued run, and ends a pause.
        var canvas = root.transform.Find("Canvas").gameObject;
        var lines = Ui("RecordLine", canvas.transform.Find("Game_UI").gameObject);
        foreach (var name in new[] { "prev", "daily", "best" }) Txt("Text", Img(name, lines, null), "");
        global::Build.Set(runRule, "m_RecordLine", lines);
        var jump = Btn("JumpButton", canvas, null, player.GetComponent<PlayerMgr>().ScreenTouchOn);
        jump.transform.SetAsFirstSibling();
        jump.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(title.OnContinuePlay);
        jump.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(canvas.transform.Find("Game_UI/PauseToggle").GetComponent<PauseToggle>().OnJumpButton);
    }
}
