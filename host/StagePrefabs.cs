// Unity's part for the game world's prefabs (what Unity reads from .prefab files), registered under their
// Resources paths: blocks, effects, the trail, enemies, falling rocks and the stage parts the Title scene lays out.
using System.Collections.Generic;
using UnityEngine;

public static class StagePrefabs
{
    public const float BlockSize = 20f;
    public const int NormalStageBlocks = 40;   // the most a level asks for (TerritoryData: blockNum << 1)
    public const int FlagStageBlocks = 50;     // StagePrefabTable.SetFlagStageData
    public static readonly string[] NormalStages = { "stage_01", "stage_02", "stage_03", "stage_04", "stage_05", "stage_06", "stage_07", "stage_08" };
    public static readonly string[] SpecialStages = { "STAGE_START", "STAGE_Flag0", "STAGE_Flag1" };

    public static void Register()
    {
        EngineDriver.RegisterPrefab("Stage/Block/Block_red", () => DamageBlock(null));
        EngineDriver.RegisterPrefab("Stage/Block/DamagedEffect", () => Effect("DamagedEffect"));
        EngineDriver.RegisterPrefab("Stage/parts/effect/GemParticle", () => Effect("GemParticle"));
        EngineDriver.RegisterPrefab("Stage/Object/LandingEffect", () => Build.Go("LandingEffect", null, typeof(ParticleSystem)));
        EngineDriver.RegisterPrefab("Stage/Object/RockEffect", () => Effect("RockEffect"));
        EngineDriver.RegisterPrefab("Trail", () => Build.Go("Trail", null, typeof(LineRenderer)));
        EngineDriver.RegisterPrefab("Stage/Object/Enemy", Enemy);
        EngineDriver.RegisterPrefab("Stage/Object/FallingRock", Rock);
        foreach (var name in SpecialStages) EngineDriver.RegisterPrefab("Stage/parts/" + name, () => StagePart(name, null));
        foreach (var name in NormalStages) EngineDriver.RegisterPrefab("Stage/parts/" + name, () => StagePart(name, null));
    }

    static Sprite Art(string name)
    {
        return Resources.Load<Sprite>("common/stage/" + name);
    }

    static GameObject Body(string name, GameObject parent, string tag, string sprite, float w, float h)
    {
        var go = Build.Go(name, parent, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
        go.tag = tag;
        go.GetComponent<SpriteRenderer>().sprite = Art(sprite);
        go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        go.GetComponent<Rigidbody2D>().isKinematic = true;
        return go;
    }

    static GameObject Effect(string name)
    {
        return Build.Go(name, null, typeof(ParticleSystem), typeof(ParticleAutoDestroy));
    }

    static GameObject DamageBlock(GameObject parent)
    {
        var go = Body("Block_red", parent, "Damage", "Block_Damage", BlockSize, BlockSize);
        go.AddComponent<Block_Damage>();
        return go;
    }

    // A walking enemy: its body kills the player (tag Damage); the two feet tell it where the floor ends.
    static GameObject Enemy()
    {
        var go = Body("Enemy", null, "Damage", "Enemy", 40, 40);
        go.GetComponent<Rigidbody2D>().isKinematic = false;
        Build.Go("graphic", go, typeof(SpriteRenderer), typeof(CharaAnim_Walk)).GetComponent<SpriteRenderer>().sprite = Art("Enemy");
        foreach (var side in new[] { "ColR", "ColL" })
        {
            var foot = Build.Go(side, go, typeof(BoxCollider2D), typeof(EnemyFloorCol));
            foot.transform.localPosition = new Vector3(side == "ColR" ? 20 : -20, -25, 0);
            foot.GetComponent<BoxCollider2D>().isTrigger = true;
        }
        go.AddComponent<EnemyState>();
        return go;
    }

    static GameObject Rock()
    {
        var go = Body("FallingRock", null, "Rock", "Rock", 60, 60);
        Build.Set(go.AddComponent<FallingRock>(), "prefabEffect", EngineDriver.Prefab("Stage/Object/RockEffect"));
        return go;
    }

    // A stage part: StageBasePoint holding the ground it lays out (StageApperInfo) and, as its first child,
    // STAGE_BasePoint with the blocks (tag Bar, 20 px apart) it shows as many of as the level asks for.
    public static GameObject StagePart(string name, GameObject parent)
    {
        bool start = name == "STAGE_START", flag = name.Contains("Flag");
        int count = start ? 67 : flag ? FlagStageBlocks : NormalStageBlocks;
        var go = Build.Go(name, parent);
        var basePoint = Build.Go("STAGE_BasePoint", go);
        bool rotating = name == "stage_04" || name == "stage_07";
        for (int i = 0; i < count; i++)
        {
            var block = Body("Block_" + i.ToString("00"), basePoint, "Bar", "Block_Normal", BlockSize, BlockSize);
            block.transform.localPosition = new Vector3(i * BlockSize, start ? StagePrefabTable.CalcPosY(2) : 0, 0);
            if (rotating)
            {
                Build.Go("rot", block, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Art("Block_Normal");
                block.AddComponent<Block_Rot>();
            }
            else
            {
                block.AddComponent<Block_normal>();
            }
        }
        if (flag) FlagBlock(basePoint);
        var info = new StageApperInfo
        {
            leftEnd = new[] { start ? 2 : 0 }, rightEnd = new[] { start ? 2 : 0 },
            pixelLength = (int)(count * BlockSize), blockNum = count, isSpecifyStage = start || flag,
        };
        go.AddComponent<StageBasePoint>().SetStageAppearInfo(info);
        return go;
    }

    // The flag a flag stage carries: the block it stands on (tag Flag) and the flag (a trigger) with its number.
    static void FlagBlock(GameObject basePoint)
    {
        var block = Body("Block_Flag", basePoint, "Flag", "Block_Normal", BlockSize, BlockSize);
        block.transform.localPosition = new Vector3(FlagStageBlocks * BlockSize * 0.5f, BlockSize, 0);
        var flag = Body("flag", block, "Untagged", "Flag", 20, 80);
        flag.transform.localPosition = new Vector3(0, 50, 0);
        flag.GetComponent<BoxCollider2D>().isTrigger = true;
        var number = Build.Go("number", flag);
        UiPrefabs.NumImg(number, 2, "Number/flag", false);
        flag.AddComponent<FlagJump>();
        block.AddComponent<Block_Flag>();
    }
}
