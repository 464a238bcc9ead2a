/*
 * Manages one stage segment's GameObject tree. Awake caches the shared gem particle prefab,
 * collects block, flag, damage, rotating-block and enemy components from the first child's
 * subtree, lists every "Bar"-tagged object under STAGE_BasePoint sorted from left to right, and
 * creates a pool of ten hidden damage blocks. SetupStageBlock then loads the segment's
 * StageApperInfo from StagePrefabTable, shows only the first blockNum bars and positions the
 * segment. SetDamageBlock and SetGemBlock work on that same x-ordered bar list and blockNum.
 * ResetStage restores every pooled and collected block so the segment can be set up again.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ステージ基点クラス
/// ステージに配置されている障害物などのスクリプトの管理
/// </summary>
public class StageBasePoint : MonoBehaviour
{
    private static System.Comparison<GameObject> mv;

    /// <summary>
    /// 破壊エフェクトプレハブ
    /// </summary>
    private static GameObject prefabGemEffect = null;

    /// <summary>
    /// 破片エフェクト発動
    /// </summary>
    /// <returns></returns>
    public static GameObject instantiateGemPartcle()
    {
        // Clones the prefab that the first Awake of any StageBasePoint loaded; the field is
        // static, so all stages share one loaded prefab.
        return GameObject.Instantiate(prefabGemEffect);
    }

    /// <summary>
    /// ブロックコンポ
    /// </summary>
    private List<Block_normal> m_Blocks = new List<Block_normal>();
    /// <summary>
    /// These lists are filled once by RecursiveBlockCompo in Awake and walked by ResetStage; an
    /// object that carries several of these components appears in several lists.
    /// </summary>
    private List<Block_Flag> m_Flag = new List<Block_Flag>();
    private List<Block_Rot> m_RotBlock = new List<Block_Rot>();
    private List<Block_Damage> m_Damage = new List<Block_Damage>();
    private List<EnemyState> m_Enemy = new List<EnemyState>();

    /// <summary>
    /// 主ブロック
    /// </summary>
    private List<GameObject> m_NormalBlocks = new List<GameObject>();

    /// <summary>
    /// ステージの地面の情報
    /// </summary>
    [SerializeField]
    private StageApperInfo m_StageApper = new StageApperInfo() {
        leftEnd = new int[1], rightEnd = new int[1],
        empty = false, pixelLength = 1000,
    };

    /// <summary>
    /// DAMAGEブロック
    /// </summary>
    private List<GameObject> m_DamageBlockObject = new List<GameObject>();

    /// <summary>
    /// ステージの地面の情報を取得する
    /// </summary>
    /// <param name="info"></param>
    public void GetStageAppearInfo(ref StageApperInfo info)
    {
        // Struct assignment copies the fields, but leftEnd and rightEnd are arrays, so the
        // caller's copy still shares them with this stage.
        info = m_StageApper;
    }

    /// <summary>
    /// ステージの地面の情報を設定する
    /// </summary>
    public void SetStageAppearInfo(StageApperInfo info)
    {
        m_StageApper = info;
    }

    /// <summary>
    /// 主ブロック(BlockType.NORMAL)解析
    /// </summary>
    /// <param name="root"></param>
    private void ListupNormalBlocks(Transform root)
    {
        // Walks all descendants depth-first; the children of a "Bar" object are searched too, so
        // nested bars are also listed.
        for (int i = 0; i < root.childCount;  ++i) {
            Transform child = root.GetChild(i);
            if (child.gameObject.tag == "Bar") {
                m_NormalBlocks.Add(child.gameObject);
            }
            if (child.childCount > 0) {
                ListupNormalBlocks(child);
            }
        }
    }

    /// <summary>
    /// 主ブロックの解析
    /// </summary>
    public void SetupNormalBlockList()
    {
        // The search runs only while the list is empty, so a second call cannot add each bar
        // twice.
        if (m_NormalBlocks.Count > 0) return;

        Transform basePoint = transform.FindChild("STAGE_BasePoint");
        ListupNormalBlocks(basePoint);

        // Sorting by world x puts the leftmost bar at index 0, and the index arithmetic in
        // SetDamageBlock, SetGemBlock and SetupStageBlock relies on this order.
        m_NormalBlocks.Sort((a,b)=>a.transform.position.x.CompareTo(b.transform.position.x));
    }

    /// <summary>
    /// 開始
    /// </summary>
    void Awake()
    {
        // The prefab is loaded only while the field is null, so later instances reuse the one
        // loaded by the first Awake.
        if (prefabGemEffect == null) {
            prefabGemEffect = Resources.Load("Stage/parts/effect/GemParticle") as GameObject;
        }
        // The component lists come only from the subtree of the first child.
        RecursiveBlockCompo(transform.GetChild(0).gameObject);

        SetupNormalBlockList();

        InstantiateDamageBlock();
    }

    void Start ()
    {
    }

    private void InstantiateDamageBlock()
    {
        GameObject damageRes = Resources.Load<GameObject>("Stage/Block/Block_red");

        // Ten inactive copies are made in advance, and SetDamageBlock clamps its count to this
        // pool size.
        const int DAMAGE_BLOCK_NUM = 10;
        for (int no = 0; no < DAMAGE_BLOCK_NUM; ++no) {
            GameObject newObj = GameObject.Instantiate(damageRes);
            newObj.SetActive(false);
            // Pooled blocks start under this stage. ReplaceToDamageBlock reparents them, and
            // ResetStage only hides them again.
            newObj.transform.SetParent(transform);
            m_DamageBlockObject.Add(newObj);
        }
    }

    private GameObject GetUnusedDamageBlock()
    {
        foreach (var block in m_DamageBlockObject) {
            // The first inactive pool entry counts as free; null means all entries are in use.
            if (block.activeSelf == false) return block;
        }
        return null;
    }
    
    private void ReplaceToDamageBlock(int normalBlockIndex)
    {
        // With no visible bars there is nothing to replace, and the wrap below would have no
        // range.
        if (m_StageApper.blockNum <= 0) return;

        // Indices wrap by blockNum, not by the list size. With blockNum 8, index -2 becomes 6, so
        // a run that starts below zero continues from the right end of the visible bars.
        if (normalBlockIndex < 0) {
            normalBlockIndex += m_StageApper.blockNum;
        }
        // An index at or past the list size is pulled back by blockNum; indices between blockNum
        // and the list size are left unchanged.
        if (m_NormalBlocks.Count <= normalBlockIndex) {
            normalBlockIndex -= m_StageApper.blockNum;
        }
        GameObject normalBlock = m_NormalBlocks[normalBlockIndex];
        // Bars that are already hidden are left alone, whether they lie outside blockNum or were
        // already replaced.
        if (normalBlock.activeSelf == false) return;

        GameObject damageBlock = GetUnusedDamageBlock();
        // When the pool is exhausted, the replacement is skipped.
        if (damageBlock == null) return;

        // Taking the bar's parent and local position puts the damage block exactly where the bar
        // was, and hiding the bar keeps two blocks from filling one slot.
        damageBlock.transform.SetParent(normalBlock.transform.parent);
        damageBlock.transform.localPosition = normalBlock.transform.localPosition;
        damageBlock.SetActive(true);
        normalBlock.SetActive(false);
    }

    /// <summary>
    /// Records where a damage run was placed; SetDamageBlock returns one of these values and takes
    /// the previous one back as prevPattern.
    /// </summary>
    public enum DamageBlockPattern
    {
        None = 0,
        Edge,
        LeftEdge,
        RightEdge,
        Middle,
    }

    /// <summary>
    /// _DAMAGEブロックを生成する
    /// </summary>
    public DamageBlockPattern SetDamageBlock(int damageBlockNum, DamageBlockPattern prevPattern)
    {
        if (m_NormalBlocks.Count <= 0) return DamageBlockPattern.None;
        if (damageBlockNum == 0) return DamageBlockPattern.None;
        if (m_StageApper.isEmpty) return DamageBlockPattern.None;

        // A count equal to or above the pool size is logged and clamped to the pool size.
        if (damageBlockNum >= m_DamageBlockObject.Count) {
            Debug.LogError("SetDamageBlock(): damageBlockNum が最大数を超過("+damageBlockNum+"/"+m_DamageBlockObject.Count+")");
            damageBlockNum = m_DamageBlockObject.Count;
        }

        int normalBlockNum = m_StageApper.blockNum; // 主ブロックの数
		// The count is changed to match the parity of blockNum, so a centred run has the same
		// number of bars on each side. With 15 bars a count of 2 becomes 1, and with 8 bars a
		// count of 3 becomes 4.
		if ((damageBlockNum & 1) != (normalBlockNum & 1)) {
            if ((normalBlockNum & 1) == 1) {
                --damageBlockNum;
            } else {
                ++damageBlockNum;
            }
        }


		// flagEnd is set when the previous run ended at the right end, or was an Edge run while
		// this run has four or more blocks. Patterns 0 and 1, which touch the left end, are then
		// rerolled, so a left-end run does not follow a right-end one.
		bool flagEnd = false;
		if (prevPattern == DamageBlockPattern.RightEdge) {
			flagEnd |= true;
		} else if (prevPattern == DamageBlockPattern.Edge && damageBlockNum >= 4) {
			flagEnd |= true;
		}


        var nextPattern = DamageBlockPattern.Middle;


        int centerNo = normalBlockNum >> 1;// 中心のDAMAGEブロックの配置は
        // Unity's integer Random.Range excludes its maximum, so the result is 0 to 3, and the
        // value 2 falls to the default (centre) case.
        int edgeRand = Random.Range(0, 4);
        bool looperr = false;
        int setIndex = 0;
        // Cases 0 and 1 reroll with continue while flagEnd is set, whereas cases 2 and 3 always
        // accept; the loop ends once a case reaches its break.
        while (!looperr)
        {
            switch(edgeRand)
            {
                case 0: // 両端
                    if (flagEnd) {
                            edgeRand = Random.Range(0, 4);
                            continue;
                        } else {
                        // Starts half the run to the left of index 0. With 8 bars and 4 damage
                        // blocks, indices -2 to 1 wrap to 6, 7, 0 and 1, which covers both ends.
                        setIndex = -(damageBlockNum>>1);
                        nextPattern = DamageBlockPattern.Edge;
                    }
                    break;
                case 1: // 左端
                    if (flagEnd) {
                            edgeRand = Random.Range(0, 4);
                            continue;
                        } else {
                        setIndex = 0;
                        nextPattern = DamageBlockPattern.LeftEdge;
                    }
                    break;
                default: // 中心
                    // With 8 bars and 4 damage blocks, centreNo is 4 and the start is 2, so bars 2
                    // to 5 are replaced.
                    setIndex = centerNo - (damageBlockNum>>1);
                    nextPattern = DamageBlockPattern.Middle;
                    break;
                case 3: // 右端
                    // Ends the run on the last visible bar: 8 - 4 = 4 gives bars 4 to 7.
                    setIndex = (normalBlockNum-damageBlockNum);
                    nextPattern = DamageBlockPattern.RightEdge;
                    break;
            }

            looperr = true;
        }

        int endIndex = setIndex + damageBlockNum;
        for (int blockNo = setIndex; blockNo < endIndex; ++blockNo) {
            ReplaceToDamageBlock(blockNo);
        }

        // Returned so that the next call can receive it as prevPattern.
        return nextPattern;
    }

    /// <summary>
    /// _Gemブロックを生成する。一つだけ
    /// </summary>
    public void SetGemBlock(int gem)
    {
        // Nothing is placed for a zero or negative count, a stage without bars, or an empty stage.
        if (gem <= 0) return;
        if (m_NormalBlocks.Count <= 0) return;
        if (m_StageApper.isEmpty) return;

        int gemNum = gem;

        // idxRange leaves room for the whole run after its start. With 8 bars and 3 gems, idxRange
        // is 5, and because the integer Random.Range excludes its maximum, the start runs from 0
        // to 4 and the run ends at index 6 at the latest. When gem exceeds blockNum, the run is
        // cut to blockNum and starts at 0.
        int idxRange = m_StageApper.blockNum - gemNum;
        if (idxRange < 0) {
            idxRange = 0;
            gemNum = m_StageApper.blockNum;
        }

        int idx = Random.Range(0, idxRange);
        Block_normal block = m_NormalBlocks[idx].GetComponent<Block_normal>();
        if(block != null)
        {
            // ジェム
            m_NormalBlocks[idx].GetComponent<Block_normal>().ChangeBlock(Block_normal.BlockType.Gem);

            // 連続
            int checkEnd = idx + gemNum;
            // Each following bar joins the run only if it is visible, lies less than 25 units
            // horizontally from the previous bar, and is either within 100 units in height or has
            // at least four run slots still remaining; the first failure ends the run.
            for (int checkIdx = idx + 1; checkIdx < checkEnd; ++checkIdx)
            {
                if (m_NormalBlocks[checkIdx].activeSelf == false)
                {
                    Debug.Log("SetGemBloc(): !activeSelf");
                    break;
                }

                // 横の距離を比較する
                float distX = m_NormalBlocks[checkIdx].transform.position.x - m_NormalBlocks[checkIdx - 1].transform.position.x;
                distX = ((distX < 0.0f) ? (-1.0f * distX) : distX);

                // 高さの違いを比較する
                float distY = m_NormalBlocks[checkIdx].transform.position.y - m_NormalBlocks[checkIdx - 1].transform.position.y;
                distY = ((distY < 0.0f) ? (-1.0f * distY) : distY);
                if (distX < 25.0f)
                {
                    // Height is ignored early in a long run. With checkEnd 10, bars up to index 6
                    // join at any height, while bars 7 to 9 need a height change under 100.
                    if (distY < 100.0f || checkEnd - checkIdx >= 4)
                    {
                        m_NormalBlocks[checkIdx].GetComponent<Block_normal>().ChangeBlock(Block_normal.BlockType.Gem);
                    }
                    else
                    {
                        Debug.Log("break; B");
                        break;
                    }
                }
                else
                {
                    Debug.Log("break; A(dista_x:" + distX+ ")");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ブロック生成
    /// </summary>
    private void RecursiveBlockCompo(GameObject parent)
    {
        // Visits every descendant of parent, but not parent itself, and checks each one for all
        // five component types.
        for (int cnt = 0; cnt < parent.transform.childCount; ++cnt) {
            GameObject tr = parent.transform.GetChild(cnt).gameObject;
            
            Block_normal block = tr.GetComponent<Block_normal>();
            if (block != null) {
                m_Blocks.Add(block);
            }

            Block_Flag flag = tr.GetComponent<Block_Flag>();
            if (flag != null) {
                m_Flag.Add(flag);
            }

            Block_Damage damage = tr.GetComponent<Block_Damage>();
            if (damage != null) {
                m_Damage.Add(damage);
            }

            EnemyState enemy = tr.GetComponent<EnemyState>();
            if (enemy != null) {
                m_Enemy.Add(enemy);
            }

            Block_Rot rot = tr.GetComponent<Block_Rot>();
            if (rot != null) {
                m_RotBlock.Add(rot);
            }

            RecursiveBlockCompo(tr);
        }
    }

    /// <summary>
    /// 毎フレームの更新処理
    /// </summary>
    void Update ()
    {
    }

    public void SetFlagNumber(int num)
    {
        // Only the first collected flag receives the number, and a stage without a Block_Flag
        // throws here.
        m_Flag[0].SetFlagNumber(num);
    }

    public void ResetStage()
    {
        // Pooled damage blocks are reset and hidden first. Every Block_normal is then made visible
        // again, which undoes the bar hiding done by ReplaceToDamageBlock.
        for (int cnt = 0; cnt < m_DamageBlockObject.Count; ++cnt) {
            m_DamageBlockObject[cnt].GetComponent<Block_Damage>().ResetBlock();
            m_DamageBlockObject[cnt].SetActive(false);
        }

        for (int cnt = 0; cnt < m_Blocks.Count; ++cnt) {
            m_Blocks[cnt].gameObject.SetActive(true);
            m_Blocks[cnt].ResetBlock();
        }
        for (int cnt = 0; cnt < m_Flag.Count; ++cnt) {
            m_Flag[cnt].ResetBlock();
        }
        for (int cnt = 0; cnt < m_Damage.Count; ++cnt) {
            m_Damage[cnt].ResetBlock();
        }
        for (int cnt = 0; cnt < m_Enemy.Count; ++cnt) {
            m_Enemy[cnt].ResetBlock();
        }
        for (int cnt = 0; cnt < m_RotBlock.Count; ++cnt) {
            m_RotBlock[cnt].ResetBlock();
        }
    }

    public void ContinueStage()
    {
        // Calls LeaveEnemy on each collected enemy, without the full block reset that ResetStage
        // does.
        for (int cnt = 0; cnt < m_Enemy.Count; ++cnt) {
            m_Enemy[cnt].LeaveEnemy();
        }
    }

    public StageApperInfo GetStageApperInfo()
    {
        // Returns a copy of the struct, whose arrays are still shared with this stage.
        return m_StageApper;
    }

    public void SetupStageBlock(int prefab_index, float xOffset,bool flag=false)
    {
        // This is a dictionary lookup, so an index that was never registered through
        // StagePrefabTable.SetStageInfo throws.
        var stageInfo = StagePrefabTable.GetStageInfo(prefab_index);
        m_StageApper = stageInfo.Apper;

        for (int idx = 0; idx < m_NormalBlocks.Count; ++idx)
        {
            // A true flag shows every bar. Otherwise a non-empty stage shows only its first
            // blockNum bars in left-to-right order, for example 8 of 50, and an empty stage shows
            // none.
            bool is_active = flag || (m_StageApper.isEmpty == false && idx < m_StageApper.blockNum);
            m_NormalBlocks[idx].gameObject.SetActive(is_active);

            Block_normal blockScr = m_NormalBlocks[idx].GetComponent<Block_normal>();
            if(blockScr != null)
            {
                blockScr.ResetBlock();
            }
        }

        Vector3 pos = this.transform.localPosition;
        pos.x = xOffset;
        // A height index of 2 gives y = 240 through CalcPosY.
        pos.y = StagePrefabTable.CalcPosY(m_StageApper.heightIndex);
        this.transform.localPosition = pos;
        this.transform.localScale = new Vector3(1,1,1);
    }
}
