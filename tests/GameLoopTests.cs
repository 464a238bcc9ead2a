// The boot, the title's setup and the run driven through the host's start as a player would: typed commands, then what is shown or saved.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class GameLoopTests
{
    /// <summary>
    /// A leading "/" makes GameObject.Find match from a scene root, so Menu reaches the title's
    /// menu buttons and GameUi the displays shown during a run.
    /// </summary>
    const string Menu = "/TitleScene/Canvas/UI/";
    const string GameUi = "/TitleScene/Canvas/Game_UI/";

    /// <summary>
    /// Returns the label of a button or record line; passing true lets GetComponentInChildren also
    /// find a Text on an inactive child.
    /// </summary>
    static string TextOf(GameObject go)
    {
        return go.GetComponentInChildren<Text>(true).text;
    }

    /// <summary>
    /// The invariant culture writes the seconds with a dot, such as "0.5", whatever culture the
    /// test runs under.
    /// </summary>
    static void Play(float seconds)
    {
        Do("click " + Menu + "btnPlay");
        Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Counts only the active children of the stage's STAGE_BasePoint tagged Bar or Damage, so
    /// inactive blocks and children with any other tag are left out of the count.
    /// </summary>
    static int ActiveBlocks(GameObject stage)
    {
        var basePoint = stage.transform.Find("STAGE_BasePoint");
        return Enumerable.Range(0, basePoint.childCount).Select(i => basePoint.GetChild(i).gameObject)
            .Count(b => b.activeSelf && (b.tag == "Bar" || b.tag == "Damage"));
    }

    [Fact]
    public void Job1_FirstBootMarksSendsSavesAndLoadsTheTitle()
    {
        // A start without keepData is the first boot: at 0.3 s the boot scene is still up and the
        // mark is unset; by 1.3 s the title has replaced it, the mark is set and the analytics
        // event is logged.
        HostGame.Start();
        Do("wait 0.3");
        Assert.NotNull(Go("/BootScene"));
        Assert.False(UserData.savedata.mark_1stboot);
        Do("wait 1");
        Assert.Null(Go("/BootScene"));
        Assert.NotNull(Go("/TitleScene"));
        Assert.True(UserData.savedata.mark_1stboot);
        Assert.True(Logged("[Analytics] CustomEvent User 1stboot=1"));

        // Starting again on the same data keeps the mark, and the log begins anew, so no "1stboot"
        // line may appear this time.
        HostGame.Start(keepData: true);
        Assert.True(UserData.savedata.mark_1stboot);
        Do("wait 1.5");
        Assert.NotNull(Go("/TitleScene"));
        Assert.False(Logged("1stboot"));
        NoException();
    }

    [Fact]
    public void Job2_TitleSetupRunsTo100PercentCompleteThenTheMenu()
    {
        HostGame.Start();
        // At 1.5 s the setup is partway: the value reads like "NN%", and with '%' trimmed it must
        // lie strictly between 0 and 100 while no play button exists yet.
        Do("wait 1.5");
        Assert.Equal("Stage Setup", Go(Menu + "Progress/Text").GetComponent<Text>().text);
        int percent = int.Parse(Go(Menu + "Progress/Value").GetComponent<Text>().text.TrimEnd('%'));
        Assert.InRange(percent, 1, 99);
        Assert.Null(Go(Menu + "btnPlay"));
        Assert.Equal(11, StagePrefabTable.stageNum);
        // By 3 s the setup reads complete at 100%; two seconds later the progress display is gone,
        // the menu buttons are up, and the store and sign-in report ready.
        Do("wait 1.5");
        Assert.Equal("complete", Go(Menu + "Progress/Text").GetComponent<Text>().text);
        Assert.Equal("100%", Go(Menu + "Progress/Value").GetComponent<Text>().text);
        Do("wait 2");
        Assert.Null(Go(Menu + "Progress"));
        Assert.NotNull(Go(Menu + "btnPlay"));
        Assert.NotNull(Go(Menu + "btnShop"));
        Assert.NotNull(Go(Menu + "OffsetTargetRoot/AndroidMainMenu/btnAchievement"));
        Assert.True(SingletonMono<PurchaseMgr>.I().isReady);
        Assert.True(SingletonMono<ElnebexGameCenter>.I().isSignin);
        // Before any play the title stage and all five normal stage parts are already placed in
        // the scene.
        Assert.NotNull(Go("STAGE_START/STAGE_BasePoint"));
        Assert.Equal(5, StagePrefabs.NormalStages.Count(n => Go(n) != null));
        NoException();
    }

    [Fact]
    public void Job3_PlayScrollsGeneratedStagesAndShowsDistanceBlocksAndRecordLines()
    {
        ToMenu();
        // Values written into the saved data before Play are the ones the run shows: 300, 200 and
        // 100 on the three record lines and 7 on the block counter.
        UserData.savedata.play_count = 1;
        UserData.savedata.migration_length = 300;
        UserData.savedata.migration_length_daily = 200;
        UserData.savedata.migration_length_prev = 100;
        UserData.savedata.step_box_total = 7;
        Play(4);
        Assert.Null(Go(Menu + "btnPlay"));
        uint distance = SingletonMono<UserData>.I().migration_length;
        // Four seconds of running cover between 40 and 55; the distance display may trail the
        // value by one, so it is checked within distance - 1 to distance.
        Assert.InRange(distance, 40u, 55u);
        Assert.InRange(uint.Parse(Shows(GameUi + "DistancePoint")), distance - 1, distance);
        Assert.Equal("7", Shows(GameUi + "DropBoxPoint"));
        Assert.Equal("Best\n300", TextOf(Go(GameUi + "RecordLine/best")));
        Assert.Equal("Daily Best\n200", TextOf(Go(GameUi + "RecordLine/daily")));
        Assert.Equal("Previous\n100", TextOf(Go(GameUi + "RecordLine/prev")));

        // the title stage has gone by; the first flag stage came in its place; level 0 lays 16 blocks a stage
        Assert.Null(Go("STAGE_START/STAGE_BasePoint"));
        Assert.Equal("1", Shows("STAGE_Flag0/STAGE_BasePoint/Block_Flag/flag/number"));
        foreach (var name in StagePrefabs.NormalStages.Where(n => Go(n) != null)) Assert.Equal(16, ActiveBlocks(Go(name)));

        // at difficulty 3 (level 2) the stages generated from then on lay 20 blocks, some of them red
        SingletonMono<UserData>.I().game_difficult = 3;
        // Eight more seconds let the title-era stages scroll away, so each normal stage still
        // present was generated after the difficulty change and must lay 20 blocks.
        Do("wait 8");
        var stages = StagePrefabs.NormalStages.Select(Go).Where(s => s != null).ToList();
        Assert.NotEmpty(stages);
        foreach (var stage in stages) Assert.Equal(20, ActiveBlocks(stage));
        NoException();
    }

    [Fact]
    public void Job4_ATapJumpsOnlyFromABlock()
    {
        ToMenu();
        Play(1);
        var player = Go("Player");
        var body = player.GetComponent<Rigidbody2D>();
        // A tap before any block contact must not lift the player: its vertical velocity stays
        // zero or falls.
        Do("tap");
        Do("wait 0.1");
        Assert.True(body.velocity.y <= 0);
        // Touching any Bar block plays the landing sound; the contact is held, so the tap that
        // follows starts a jump.
        Do("collide enter Player @Bar");
        Do("wait 0.2");
        Assert.True(Logged("[Sound] Play soundarbour_landing1"));
        Do("tap");
        Do("wait 0.5");
        Assert.True(body.velocity.y > 1);   // the held contact ends as the player rises: no landing cancels the jump
        Assert.True(player.GetComponent<BoxCollider2D>().isTrigger);   // rising through the blocks
        NoException();
    }

    [Fact]
    public void Job5_BlocksLeftFallAndCountAndGemBlocksSendGems()
    {
        ToMenu();
        Play(1);
        // One Bar block is taken and its path kept, so the same block can be touched by command
        // and then checked.
        var block = HostGame.Find("@Bar");
        string path = HostGame.PathOf(block.transform);
        Do("collide enter Player " + path);
        Do("wait 0.1");
        // Entering then leaving a block counts it (step_box 1) and lets it fall: no longer
        // kinematic, its collider off and already moving.
        Do("collide exit Player " + path);
        Do("wait 0.2");
        Assert.Equal(1u, SingletonMono<UserData>.I().step_box);
        Assert.False(block.GetComponent<Rigidbody2D>().isKinematic);
        Assert.False(block.GetComponent<Collider2D>().enabled);
        Assert.Equal("1", Shows(GameUi + "DropBoxPoint"));
        var body = block.GetComponent<Rigidbody2D>();
        Assert.NotEqual(Vector2.zero, body.velocity);

        var gem = Go("stage_01/STAGE_BasePoint/Block_03");
        // Block_03 of stage_01 becomes a gem block; a frame later its sprite is named Gem.
        gem.GetComponent<Block_normal>().ChangeBlock(Block_normal.BlockType.Gem);
        Do("wait 0.1");
        Assert.Equal("Gem", gem.GetComponent<SpriteRenderer>().sprite.name);
        path = HostGame.PathOf(gem.transform);
        Do("collide enter Player " + path);
        Do("collide exit Player " + path);
        Do("wait 0.1");
        // The gem block adds 1 to add_gem and still counts as a step (step_box 2); the gem display
        // stays at 0 at once and shows 1 only after 3 s.
        Assert.Equal(1u, SingletonMono<UserData>.I().add_gem);
        Assert.Equal(2u, SingletonMono<UserData>.I().step_box);
        Assert.Equal("0", Shows(GameUi + "UserGemRoot/UserGemPoint"));
        Do("wait 3");
        Assert.Equal("1", Shows(GameUi + "UserGemRoot/UserGemPoint"));
        // Polls for at most 15 s (30 × 0.5) until the first block is kinematic again, then expects
        // it fully at rest.
        for (int i = 0; i < 30 && !body.isKinematic; i++) Do("wait 0.5");   // its stage has gone by: set back, still
        Assert.True(body.isKinematic);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(0f, body.angularVelocity);
        NoException();
    }

    [Fact]
    public void Job6_AFlagGivesGemsAndRaisesTheDifficultyAndTheFlagNumber()
    {
        ToMenu();
        Play(4);
        Do("trigger enter Player STAGE_Flag0/STAGE_BasePoint/Block_Flag/flag");
        Do("wait 3");
        var user = SingletonMono<UserData>.I();
        // One flag moves difficulty and flag count from 0 to 1, gives one gem and plays the strike
        // sound; 5 s later the next flag stage shows 2.
        Assert.Equal(1u, user.game_difficult);
        Assert.Equal(1u, user.now_flag_count);
        Assert.Equal(1u, user.add_gem);
        Assert.Equal("1", Shows(GameUi + "UserGemRoot/UserGemPoint"));
        Assert.True(Logged("[Sound] Play soundeffectlab__strike1"));
        Do("wait 5");
        Assert.Equal("2", Shows("STAGE_Flag1/STAGE_BasePoint/Block_Flag/flag/number"));

        var number = Go("STAGE_Flag1/STAGE_BasePoint/Block_Flag/flag/number").GetComponent<NumImgCtrl>();
        number.SetVisible(false);                       // a hidden number stays hidden when it changes
        number.Set(12);
        var copy = Object.Instantiate(number.gameObject);   // and one made hidden starts hidden
        // After a frame both the changed number and its copy show an empty string.
        Do("wait 1");
        Assert.Equal("", HostGame.Shown(number.gameObject));
        Assert.Equal("", HostGame.Shown(copy));
        NoException();
    }

    [Fact]
    public void Job7_EnemiesWalkAndAreResetRocksFallAndAnEnemyKills()
    {
        ToMenu();
        Play(1);
        var user = SingletonMono<UserData>.I();
        user.game_difficult = 30;     // as after 30 flags: enemies, rocks and red blocks come
        EnemyState enemy = null;
        FallingRock rock = null;
        // Polls for at most 30 s (60 × 0.5); each of enemy and rock is kept by ?? once found, so
        // the loop ends as soon as both exist.
        for (int i = 0; i < 60 && (enemy == null || rock == null); i++)
        {
            Do("wait 0.5");
            // Only an enemy whose parent is STAGE_BasePoint counts, that is one placed on a stage
            // rather than waiting under EnemyMgr.
            enemy = enemy ?? Object.FindObjectsOfType<EnemyState>().FirstOrDefault(e => e.transform.parent.name == "STAGE_BasePoint");
            rock = rock ?? Object.FindObjectsOfType<FallingRock>().FirstOrDefault(r => r.transform.parent != null);
        }
        Assert.NotNull(enemy);
        Assert.True(Logged("[Sound] Play kurage_metal03_enemy_signal"));
        Assert.NotNull(rock);
        Assert.True(Logged("[Sound] Play sml_rock_rustle_01"));
        Assert.False(rock.GetComponent<Rigidbody2D>().isKinematic);   // let go: it falls

        // on the floor the enemy walks; when its stage has gone by it is taken back
        string feet = HostGame.PathOf(enemy.transform);
        // Both foot colliders staying on a Bar block count as floor; within 0.3 s the enemy's
        // local x must change.
        Do("collide stay " + feet + "/ColL @Bar");
        Do("collide stay " + feet + "/ColR @Bar");
        float x = enemy.transform.localPosition.x;
        Do("wait 0.3");
        Assert.NotEqual(x, enemy.transform.localPosition.x);
        // Waits at most 10 s for the enemy to be moved back under EnemyMgr, which logs "Reset by
        // -x.".
        for (int i = 0; i < 20 && enemy.transform.parent.name != "EnemyMgr"; i++) Do("wait 0.5");
        Assert.Equal("EnemyMgr", enemy.transform.parent.name);
        Assert.True(Logged("Reset by -x."));

        // a rock that hits a block breaks it; an enemy that touches the player kills it
        var block = HostGame.Find("@Bar");
        // A rock hitting a plain block deactivates it and plays the rock sound.
        Do("collide enter " + HostGame.PathOf(rock.transform) + " " + HostGame.PathOf(block.transform));
        Do("wait 0.1");
        Assert.False(block.activeSelf);
        Assert.True(Logged("[Sound] Play rock__umbrella_def3"));
        // The first active Block_Damage is a red block; hit by the rock it moves, and ResetBlock
        // must zero both velocity and spin.
        var red = Object.FindObjectsOfType<Block_Damage>().First(b => b.gameObject.activeInHierarchy);
        var redBody = red.GetComponent<Rigidbody2D>();
        Do("collide enter " + HostGame.PathOf(rock.transform) + " " + HostGame.PathOf(red.transform));
        Do("wait 0.1");
        Assert.NotEqual(Vector2.zero, redBody.velocity);
        red.ResetBlock();                                               // as its stage does when it has gone by
        Assert.Equal(Vector2.zero, redBody.velocity);
        Assert.Equal(0f, redBody.angularVelocity);
        var bar = HostGame.Find("@Bar").transform;
        var stage = bar.parent.parent.gameObject;
        // A new enemy is set on the stage of a Bar block at that block's x, starting MoveRight.
        Object.FindObjectOfType<EnemyMgr>().SetEnemy(stage, bar.localPosition.x, 390, EnemyState.SubState.MoveRight);
        // Found again by the same parent and exactly the same local x as the block.
        var walker = Object.FindObjectsOfType<EnemyState>().First(e => e.transform.parent == bar.parent && e.transform.localPosition.x == bar.localPosition.x);
        feet = HostGame.PathOf(walker.transform);
        Do("collide stay " + feet + "/ColL @Bar");
        Do("collide stay " + feet + "/ColR @Bar");
        x = walker.transform.localPosition.x;
        Do("wait 0.3");
        Assert.True(walker.transform.localPosition.x > x);             // it starts the way it was set
        // The player touching an enemy sets miss and spawns a DamagedEffect clone.
        Do("collide enter Player EnemyMgr/Enemy(Clone)");
        Do("wait 0.1");
        Assert.True(user.miss);
        Assert.NotNull(Go("DamagedEffect(Clone)"));
        NoException();
    }

    const string Popup = "/TitleScene/Canvas/ContinuePopup";

    // Continuing over blocks: the safe area rests on blocks, then a block comes into the seeker (or the block is in
    // the seeker first); a tap starts the run.
    static void ContinueOnTheBlocks(bool seekerFirst = false)
    {
        // The order decides which case is driven: with seekerFirst the block enters
        // seek_continue_point before the area rests on blocks, otherwise after; either way the
        // continue mask and the player graphic must be up before the tap starts the run.
        if (seekerFirst)
        {
            Do("trigger enter seek_continue_point @Bar");
            Do("wait 0.1");
        }
        Do("trigger stay seek_continue_point/seek_safe_area @Bar");
        Do("wait 0.1");
        if (!seekerFirst) Do("trigger enter seek_continue_point @Bar");
        Do("wait 0.1");
        Assert.NotNull(Go("/TitleScene/Canvas/ContinueMask"));
        Assert.NotNull(Go("Player/Player_graphic"));
        Do("tap");
        Do("wait 0.2");
    }

    [Fact]
    public void Job8_DeathOffersAContinueByKitsThenBuyingKitsElseTheResult()
    {
        ToMenu();
        UserData.savedata.migration_length = 10;   // a best to come near: a continue is offered past 65% of it
        // Two kits are saved before the run; Save writes them so the reload at the later check
        // sees the spent one.
        UserData.savedata.continue_kit = 2;
        SingletonMono<UserData>.I().Save();
        Play(3);
        var user = SingletonMono<UserData>.I();
        // Key D ends the run as a death: miss is set and the body part is no longer kinematic, so
        // the robot falls apart.
        Do("key D");
        Do("wait 0.1");
        Assert.True(user.miss);
        Assert.False(Go("Player/Player_graphic/body").GetComponent<Rigidbody2D>().isKinematic);   // broken apart
        Do("wait 1.5");
        // After 1.5 s the popup asks for 1 kit; using it leaves 1 saved kit, and the continue
        // clears miss and resumes play.
        Assert.Equal("Use 1 kits, to continue", Go(Popup + "/Explain").GetComponent<Text>().text);
        Assert.Equal("Continue !", TextOf(Go(Popup + "/Button")));
        Do("click " + Popup + "/Button");
        Do("wait 1.5");
        Assert.Null(Go(Popup));
        Assert.Equal(1, SaveDataMgr.Load<UserData.SaveData>().continue_kit);
        ContinueOnTheBlocks();
        Assert.False(user.miss);
        Assert.True(Go("Player").GetComponent<PlayerMgr>().isPlaying);
        Assert.Null(Go("/TitleScene/Canvas/ContinueMask"));

        // just after a continue an enemy does no harm; later it kills; 2 kits are asked now and 1 is left: buy them?
        Do("collide enter Player EnemyMgr/Enemy(Clone)");
        // Right after a continue the enemy contact does no harm; after 3 s of leaving it, a new
        // contact kills.
        Do("wait 0.1");
        Assert.False(user.miss);
        Do("collide exit Player EnemyMgr/Enemy(Clone)");
        Do("wait 3");
        Do("collide enter Player EnemyMgr/Enemy(Clone)");
        Do("wait 1.6");
        Assert.True(user.miss);
        // Two kits are now needed and only one is left, so the button offers to buy kits; clicking
        // opens the platform dialog, answered with ok.
        Assert.Equal("Need 2 kits, to continue", Go(Popup + "/Explain").GetComponent<Text>().text);
        Assert.StartsWith("Buy Repair kits - ", TextOf(Go(Popup + "/Button")));
        Do("click " + Popup + "/Button");
        Do("wait 1.5");
        Assert.True(PlatformDialog.IsShowing);
        Do("dialog ok");
        Do("wait 2");
        Assert.Equal(1, UserData.savedata.continue_kit);   // the unpaid store sold nothing
        Assert.NotNull(Go("/ResultScene"));
        NoException();
    }

    [Fact]
    public void Job8_WithoutKitsAVideoContinuesAndOfflineADeathGoesStraightToTheResult()
    {
        ToMenu();
        UserData.savedata.migration_length = 10;
        SingletonMono<UserData>.I().Save();
        Play(3);
        Do("key F");
        Do("wait 1.6");
        // No kits are saved, so key F's death offers a video instead; 5 s after it is shown the
        // run can continue over blocks.
        Assert.Equal("View movie, to continue", Go(Popup + "/Explain").GetComponent<Text>().text);
        Do("click " + Popup + "/Button");
        Do("wait 1.5");
        Assert.True(Logged("[AdColony] video shown (YOUR_ADCOLONY_ANDROID_V4VC_ZONE_ID, V4VC)"));
        Do("wait 5");
        ContinueOnTheBlocks(true);                  // a block already in the seeker when the safe area rests on blocks
        Assert.False(SingletonMono<UserData>.I().miss);

        // Offline, a death shows no popup and leads to the result within 2 s.
        Do("offline");
        Do("key D");
        Do("wait 2");
        Assert.Null(Go(Popup));
        Assert.NotNull(Go("/ResultScene"));
        NoException();
    }
}
