/*
 * Holds a fixed table of fifteen difficulty levels and maps a difficulty number to one of them.
 * diff2level turns the number into a table index, and GetLevelData clamps that index into range.
 * Each LevelData then rolls per-stage layout choices with Unity's Random: how many empty, damage,
 * rock, enemy and gem items to place, and the next stage's height. Rates are percentages compared
 * against a roll from 0 to 100.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerritoryData : Singleton <TerritoryData>
{
    public class LevelData
    {
        public int rank;
        internal float spd;
        public float jump;

        public int blockNum;
        /// <summary>
        /// Half the bar count, rounded down, so 15 bars give 7.
        /// </summary>
        public int gemNum { get { return blockNum >> 1; } }

        public float emptyRate;
        public int emptyNum;

        public float damageRate;
        public int damageNum;

        public float rockRate;

        public float enemyRate;

        public float gemRate;
        public float gRushRate;

        public float GetScrollSpeed() { return spd; }

        public int LotNormalBlock()
        {
            // Twice blockNum, so 8 gives 16.
            return blockNum << 1;
        }
        public int LotEmptyBlock(bool prevEmpty)
        {
            // 空洞の直後は出ない
            if (prevEmpty) return 0;

            // A roll below emptyRate returns emptyNum. A rate of 30 hits about 30 percent of the
            // time, and a rate of 0 never hits, because the roll is never negative.
            float lotRnd = Random.Range(0f, 100f);
            if (lotRnd < emptyRate) return emptyNum;
            return 0;
        }

        public int LotDamageBlock()
        {
            float lotRnd = Random.Range(0f, 100f);
            // Uses the same percentage test with damageRate, and on a hit returns the fixed
            // damageNum.
            if (lotRnd < damageRate) return damageNum;
            return 0;
        }

        /// <summary>
        /// 岩罠配置数
        /// </summary>
        /// <returns></returns>
        public int LotRockTrap()
        {
            float lotRnd = Random.Range(0f, 100f);
            // Yields only 0 or 1.
            if (lotRnd < rockRate) return 1;
            return 0;
        }

        /// <summary>
        /// 敵罠配置数
        /// </summary>
        /// <returns></returns>
        public int LotEnemyTrap()
        {
            float lotRnd = Random.Range(0f, 100f);
            if (lotRnd < enemyRate) return 1;
            return 0;
        }

        /// <summary>
        /// _Gem配置数
        /// </summary>
        /// <returns></returns>
        public int LotGem()
        {
			float lotRnd = Random.Range(0f, 100f);
            


            // This roll decides whether any gems appear at all.
            lotRnd = Random.Range(0f, 100f);
            if (lotRnd < gemRate)
            {
                // The integer overload excludes its maximum, so the result runs from half of
                // gemNum up to gemNum; with gemNum 7 it is 3 to 7.
                return Random.Range(gemNum >> 1, gemNum+1);
            }
            return 0;
		}

        /// <summary>
        /// Picks the next stage's height index, from fallMin to highMax inclusive.
        /// </summary>
        public int LotNextStageHeight(int prevHeight, bool prevEmpty, bool flag = false)
        {
            // 急上昇最大値
            int highMax = Mathf.Min(4, prevHeight+1);

            // 急落最大値
            const int FallMaxHighRank = 3;
            const int FallMaxMidRank = 5;
            const int FallHighLv = 4;
            const int FallMidLv = 2;
            const int FallLowLv = 1;
            // Higher ranks allow deeper drops: ranks 1 to 3 fall at most 1, ranks 4 and 5 at most
            // 2, and higher ranks at most 4.
            int fallMax = FallHighLv;
            if (rank <= FallMaxHighRank) fallMax = FallLowLv;
            else if (rank <= FallMaxMidRank) fallMax = FallMidLv;
            // Clamped at 0, so the height never goes below the lowest level.
            int fallMin = Mathf.Max(0, prevHeight - fallMax);

            // 空洞では変化しない
            if(prevEmpty) highMax = prevHeight;

            // The integer Random.Range excludes its maximum, hence the +1. Rank 6 with prevHeight
            // 2 gives 0 to 3, or 0 to 2 after an empty stretch.
            return Random.Range(fallMin, highMax + 1);
        }
    }

    /// <summary>
    /// Entries are ordered by rank from 1 to 15, so the index is rank - 1. spd is read through
    /// GetScrollSpeed, the rates are percentages for the Lot methods, and gemNum and LotNormalBlock
    /// are derived from blockNum.
    /// </summary>
    static readonly List<LevelData> m_LevelData = new List<LevelData>
    {
        new LevelData
        {
            rank = 1,       // NORMAL1
            spd = 480,
            jump = 900*100,
            
            blockNum = 8,

            emptyRate = 0,
            emptyNum = 0,

            damageRate = 0,
            damageNum = 0,

            rockRate = 0,

            enemyRate = 0,

            gemRate = 30f,

            gRushRate = 0.5f,
        },
        new LevelData
        {
            rank = 2,       //NORMAL2
            spd = 520,
            jump = 900*100,
            
            blockNum = 8,
            
            emptyRate = 30,
            emptyNum = 4*2,
            
            damageRate = 0,
            damageNum = 0,
            
            rockRate = 0,

            enemyRate = 0,

            gemRate = 12.0f,

            gRushRate = 0.5f,
        },
        new LevelData
        {
            rank = 3,       //damage1
            spd = 560,
            jump = 900*100,
            
            blockNum = 10,

            
            emptyRate = 0,
            emptyNum = 0,
            
            
            damageRate = 10,
            damageNum = 2,
            
            rockRate = 0,

            enemyRate = 0,

            gemRate = 4f,

            gRushRate = 0.5f,
        },
        new LevelData
        {
            rank = 4,       //soft mix
            spd = 600,
            jump = 900*100,
            
            blockNum = 12,
            
            emptyRate = 20,
            emptyNum = 8,
            
            damageRate = 10,
            damageNum = 0,
            
            rockRate = 5,

            enemyRate = 0,

            gemRate = 4f,

            gRushRate = 0.5f,
        },
        new LevelData
        {
            rank = 5,       //damage2
            spd = 600,
            jump = 900*100,
            
            blockNum = 15,
            
            emptyRate = 50,
            emptyNum = 10,
            
            damageRate = 25,
            damageNum = 1*2,
            
            rockRate = 0,

            enemyRate = 0,

            gemRate = 4f,

            gRushRate = 0.5f,
        },
        new LevelData
        {
            rank = 6,       //enemy
            spd = 650,
            jump = 900*100,
            
            blockNum = 15,
            
            emptyRate = 20,
            emptyNum = 10,
            
            damageRate = 10,
            damageNum = 1*2,
            
            rockRate = 5,

            enemyRate = 5,

            gemRate = 10f,

            gRushRate = 0.75f,
        },
        new LevelData
        {
            rank = 7,       //hard mix
            spd = 650,
            jump = 900*100,
            
            blockNum = 15,
            
            emptyRate = 15,
            emptyNum = 10,
            
            damageRate = 10,
            damageNum = 1*2,
            
            rockRate = 5,

            enemyRate = 5,

            gemRate = 10f,

            gRushRate = 0.75f,
        },
        new LevelData
        {
            rank = 8,       //super mix 1
            spd = 700,
            jump = 900*100,
            
            blockNum = 15,
            
            emptyRate = 20,
            emptyNum = 10,
            
            damageRate = 10,
            damageNum = 2*2,
            
            rockRate = 5,

            enemyRate = 5,

            gemRate = 12f,

            gRushRate = 1.0f,
        },
        new LevelData
        {
            rank = 9,      //super mix 2
            spd = 700,
            jump = 900*100,
            
            blockNum = 18,
            
            emptyRate = 20,
            emptyNum = 10,
            
            damageRate = 15,
            damageNum = 2*2,
            
            rockRate = 5,

            enemyRate = 5,

            gemRate = 12f,

            gRushRate = 1f,
        },
        new LevelData
        {
            rank = 10,      //super mix 3
            spd = 750,
            jump = 900*100,
            
            blockNum = 18,
            
            emptyRate = 15,
            emptyNum = 11,
            
            damageRate = 15,
            damageNum = 2*2,
            
            rockRate = 10,

            enemyRate = 10,

            gemRate = 15f,

            gRushRate = 1,
        },
        new LevelData
        {
            rank = 11,
            spd = 750,
            jump = 900*100,
            
            blockNum = 18,
            
            emptyRate = 33,
            emptyNum = 11,
            
            damageRate = 15,
            damageNum = 2*3,
            
            rockRate = 10,

            enemyRate = 10,

            gemRate = 15f,

            gRushRate = 1.25f,
        },
        new LevelData
        {
            rank = 12,
            spd = 750,
            jump = 900*100,
            
            blockNum = 20,
            
            emptyRate = 100,
            emptyNum = 11,
            
            damageRate = 25,
            damageNum = 2*3,
            
            rockRate = 0,

            enemyRate = 0,

            gemRate = 15f,

            gRushRate = 1.25f,
        },
        new LevelData
        {
            rank = 13,
            spd = 800,
            jump = 900*100,
            
            blockNum = 20,
            
            emptyRate = 33,
            emptyNum = 11,
            
            damageRate = 20,
            damageNum = 2*3,
            
            rockRate = 10,

            enemyRate = 10,

            gemRate = 20f,

            gRushRate = 1.5f,
        },
        new LevelData
        {
            rank = 14,
            spd = 800,
            jump = 900*100,
            
            blockNum = 20,
            
            emptyRate = 25,
            emptyNum = 12,
            
            damageRate = 25,
            damageNum = 2*3,
            
            rockRate = 10,

            enemyRate = 10,

            gemRate = 20f,

            gRushRate = 1.5f,
        },
        new LevelData
        {
            rank = 15,    //最上位ランク
            spd = 800,
            jump = 900*100,
            
            blockNum = 20,
            
            emptyRate = 33,
            emptyNum = 12,
            
            damageRate = 25,
            damageNum = 2*3,
            
            rockRate = 10,

            enemyRate = 15,

            gemRate = 20f,

            gRushRate = 1.5f,
        },
    };

    /// <summary>
    /// Difficulty 0 gives index 0, 1 and 2 give 1, and 3 to 5 give 2. From 6 up the index is (d -
    /// 9) / 3 + 3 with truncating division, so 6 gives 2, 7 to 11 give 3, 12 to 14 give 4, and 42
    /// reaches index 14, the last entry.
    /// </summary>
    public static int diff2level(int difficulty_0toX)
    {
        const int levelNo0 = 6;
        if (difficulty_0toX < levelNo0) {
            if (difficulty_0toX < 1) return 0;
            if (difficulty_0toX < 3) return 1;
            return 2;
        }

        const int levelPowStart = 9;
        int lv_ = difficulty_0toX - levelPowStart;
        return (lv_ / 3) + 3;
    }

    public static LevelData GetLevelData(int diff_0toX)
    {
        int level_0 = diff2level(diff_0toX);
        if (level_0 < 0) return m_LevelData[0];
        // Indices past the end of the table reuse the highest rank.
        if (level_0 >= m_LevelData.Count) return m_LevelData[m_LevelData.Count-1];
        return m_LevelData[level_0];
    }
}
