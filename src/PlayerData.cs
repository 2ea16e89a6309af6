/*
 * Save record that GameManager stores through ES2: level progress, currency, shop selections and
 * owned item IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class PlayerData {
    public int lastLevel;
    /// <summary>
    /// Both constructors overwrite this 5000, with 0 or the given amount.
    /// </summary>
    public int currency = 5000;
    public int selectedPlatform = 0;
    public int selectedBall = 0;
    public int selectedTrail = 0;
    public List<int> ownedItems = new List<int> ();
    public bool showAds = true;
    public PlayerData () {
        lastLevel = 1;
        currency = 0;
        ownedItems = new List<int> ();
    }
    public PlayerData (int lastLvl, int currencyAmount) {
        lastLevel = lastLvl;
        currency = currencyAmount;
        ownedItems = new List<int> ();
    }
}
