/*
 * Keeps a static table of stage layouts keyed by index, each wrapping a serializable
 * StageApperInfo with end heights, pixel length, bar count and an empty flag. Stages are
 * registered with SetStageInfo, and the three Set…StageData methods then rewrite their layout in
 * place. ChainTable builds, once, a list of every stage index that is not marked isSpecifyStage,
 * and GetNextStageIndex picks from that list, so ChainTable must run first. The range checks
 * assume the keys run from 0 to Count-1.
 */
using UnityEngine;
using System.Collections.Generic;


//*****************************
//ステージのプレハブ情報。
//ここに登録したプレハブがステージで使用される。
//*****************************

[System.Serializable]
public struct StageApperInfo
{
    [SerializeField]
    [Tooltip("ステージの左端の高さを入力する（0-4)の範囲で配列化")]
    public int[] leftEnd;

    [SerializeField]
    [Tooltip("ステージの右端の高さを入力する（0-4)の範囲で配列化")]
    public int[] rightEnd;
    public int pixelLength;

    public int blockNum;
    public bool empty;
    public bool isSpecifyStage;
    public enum TERRITORY_GROUP
    {
        ANY = -2,
        ALWAYS = -1,

        A1,
        B1,
        C1,
        D1,
        E1,
        F1,
        G1,
        H1,
        I1,
        J1,

        _MAX
    }

    public bool isEmpty { get { return empty; } }
    /// <summary>
    /// Reads leftEnd[0], so the array needs at least one element.
    /// </summary>
    public int heightIndex { get { return leftEnd[0]; } }
}

public static class StagePrefabTable
{
    private const float STAGE_SIZE = 1000.0f;

    static Dictionary<int, StageInfo> Stage = new Dictionary<int, StageInfo>();
    static List<List<int>> ChainSteps = new List<List<int>>();

    public static int stageNum
    {
        get { return Stage.Count; }
    }

    /// <summary>
    /// Y座標計算
    /// </summary>
    /// <param name="heightIndex"></param>
    /// <returns></returns>
    public static float CalcPosY(int heightIndex)
    {
        const int STAGE_STEP_Y = 120;
        // Each height step is 120 units: index 0 gives y 0, and index 4 gives 480.
        return (float)(heightIndex*STAGE_STEP_Y);
    }
    
    public static StageInfo GetStageInfo(int stageIdx)
    {
        return Stage[stageIdx];
    }

    /// <summary>
    /// 通常ステージ初期化
    /// </summary>
    /// <returns></returns>
    public static void SetStageData(int stageIdx, int heightIdx, int num, bool empty)
    {
        if (stageIdx < 0) return;
        // The entry is read, changed and stored back, so the dictionary keeps the new values.
        if (Stage.Count <= stageIdx) return;
        var v = Stage[stageIdx];
        v.Apper.blockNum = num;
        // Allows 20 units per bar, so 50 bars give 1000, the same as STAGE_SIZE and the flag stage
        // length.
        v.Apper.pixelLength = (num * 20);
        v.Apper.empty = empty;
        // leftEnd and rightEnd are arrays, so writing index 0 also changes the array that any
        // earlier copy of this StageApperInfo holds.
        v.Apper.leftEnd[0] = heightIdx;
        v.Apper.rightEnd[0] = heightIdx;
        Stage[stageIdx] = v;
    }

    /// <summary>
    /// タイトルステージ初期化
    /// </summary>
    /// <returns></returns>
    public static void SetTitleStageData(int stageIdx)
    {
        if (stageIdx < 0) return;
        if (Stage.Count <= stageIdx) return;
        var v = Stage[stageIdx];
        v.Apper.blockNum = 0;
        v.Apper.pixelLength = 0;
        v.Apper.empty = false;
        v.Apper.leftEnd[0] = 2;
        v.Apper.rightEnd[0] = 2;
        Stage[stageIdx] = v;
    }

    /// <summary>
    /// フラッグステージ初期化
    /// </summary>
    /// <returns></returns>
    public static void SetFlagStageData(int stageIdx, int heightIdx)
    {
        if (stageIdx < 0) return;
        if (Stage.Count <= stageIdx) return;
        var v = Stage[stageIdx];
        v.Apper.blockNum = 50;
        v.Apper.pixelLength = 1000;
        v.Apper.empty = false;
        v.Apper.leftEnd[0] = heightIdx;
        v.Apper.rightEnd[0] = heightIdx;
        Stage[stageIdx] = v;
    }

    public static float GetStageLength(int stageIdx)
    {
        // Indices outside the table fall back to STAGE_SIZE.
        if (stageIdx < 0) return STAGE_SIZE;
        if (Stage.Count <= stageIdx) return STAGE_SIZE;
        var v = Stage[stageIdx];
        return v.Apper.pixelLength;
    }

    public static void SetStageInfo(int idx, StageApperInfo stage_apper)
    {
        StageInfo stageInfo = new StageInfo();
        stageInfo.Apper = stage_apper;
        // Dictionary.Add throws when the index is already registered.
        Stage.Add(idx, stageInfo);
    }

    public static void ChainTable(uint game_difficult)
    {
        // The list is built only while ChainSteps is empty, so later calls, and stages registered
        // after the first call, do not change it.
        if (ChainSteps.Count == 0)
        {
            ChainSteps.Add(new List<int>());
            for(int idx = 0; idx < Stage.Count; ++idx)
            {
                var stage_apper = Stage[idx];
                if (stage_apper.Apper.isSpecifyStage) continue;
                ChainSteps[0].Add(idx);
            }
        }
    }

    public static List<int> GetChainTable(int index)
    {
        // Out-of-range indices are logged and return null.
        if (index < 0 || ChainSteps.Count <= index)
        {
            Debug.Log("Not Chain Stage:" + index);
            return null;
        }
        return ChainSteps[index];
    }

    public static int[] GetChainEnd(int index)
    {
        if (index < 0 || Stage.Count <= index) return null;
        // The array itself is returned, so changes the caller makes reach the table.
        return Stage[index].Apper.rightEnd;
    }

    public static int GetHeightIndex(int index)
    {
        if (index < 0 || Stage.Count <= index) return 0;
        return Stage[index].Apper.heightIndex;
    }

    public static bool IsEmptyStage(int index)
    {
        if (index < 0 || Stage.Count <= index) return false;
        return Stage[index].Apper.isEmpty;
    }

    public static int GetNextStageIndex(int[] exclusive_indexs)
    {
        // Returns the first chained stage, in table order, that is not in exclusive_indexs, which
        // makes the choice deterministic. With chain 0, 1, 2 and exclusions {0}, the result is 1.
        for (int cnt = 0; cnt < ChainSteps[0].Count; ++cnt)
        {
            bool flag = false;
            for (int cntE = 0; cntE < exclusive_indexs.Length; ++cntE)
            {
                if (exclusive_indexs[cntE] == ChainSteps[0][cnt])
                {
                    flag = true;
                    break;
                }
            }

            if (flag) continue;

            return ChainSteps[0][cnt];
        }

        // 【異常】ここまで来てないはず
        Debug.LogError("Fatal Error: GetNextStageIndex()");
        // When every chained stage is excluded, the error is logged and 0 is returned.
        return 0;
    }
}
