/*
 * Describes one level: its number, scene object, how many blocks must break, and the breakable
 * blocks and active coins found under that object at construction.
 */
using UnityEngine;
[System.Serializable]
public class Level {
    public int levelNum;
    public GameObject levelGo;
    public int coinsInLevel;
    public int blocksNeeded;
    public int totalBlocks;
    public Level (int num, GameObject lvlGo, int neededAmount) {
        levelNum = num;
        levelGo = lvlGo;
        blocksNeeded = neededAmount;
        GetTotalBlocks ();
        GetTotalCoins ();
    }
    /// <summary>
    /// Leaves blocksNeeded at 0.
    /// </summary>
    public Level (int num, GameObject lvlGo) {
        levelNum = num;
        levelGo = lvlGo;
        GetTotalBlocks ();
        GetTotalCoins ();
    }
    public Level (LevelScript levelInfo, GameObject lvlGo) {
        levelGo = lvlGo;
        levelNum = levelInfo.level.levelNum;
        blocksNeeded = levelInfo.level.blocksNeeded;
        GetTotalBlocks ();
        GetTotalCoins ();
    }
    public void GetTotalBlocks () {
        totalBlocks = 0;
        foreach (IBlock block in levelGo.GetComponentsInChildren<IBlock> ()) {
            // Indestructible blocks are left out, so the fraction LevelComplete compares covers
            // only blocks that can break.
            if (block is IndestructibleBlock) {
                continue;
            }
            totalBlocks++;
        }
    }
    public void GetTotalCoins () {
        coinsInLevel = 0;
        CoinScript[] cArray = levelGo.GetComponentsInChildren<CoinScript> ();
        foreach (CoinScript item in cArray) {
            // Coins inactive at construction are not counted.
            if (item.gameObject.activeSelf) {
                coinsInLevel++;
            }
        }
    }

}
