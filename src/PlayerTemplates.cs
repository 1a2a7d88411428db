/*
 * Serializable data: PlayerTemplate describes a wheel's model and unlock costs, PlayerData holds
 * saved progress, and PlayerFeature describes an upgradeable feature and its price. CorrectionData
 * pads the saved lists to at least one entry per game level in TileManager and per wheel template,
 * and marks wheel 0 unlocked. It never shortens a list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[System.Serializable]
public class PlayerTemplate {
  public string name;
  public GameObject ModelPrefab;
  public int deblockWatchAdsCost;
  public int deblockCostGems;
  public int deblockCostCrown;
}

[System.Serializable]
public class PlayerData {
  public int gems;
  public int crowns;
  public int hightScore;
  public int matchVictorys;
  public int matchDefeats;

  public int selectedWheelIndex;

  public List<int> gameLevelsStars;
  public List<int> gameLevelsScores;
  public List<bool> wheelsDeblocked;
  public List<int> watchedAdsWheelsDeblock;

  public Dictionary<int, Dictionary<int, int>> levelFeatures; //dict[ wheelInxed, dict<featerID, level>>

   public void CorrectionData() {
    //compare the play data tamplate and correct the number of elements
    var gameLevelCountOriginal = TileManager.instance.gameLevels.Count -1;
    if (gameLevelsStars == null) {
      gameLevelsStars = new List<int>();
    }
    // Starting at Count - 1 adds entries until Count reaches the level count. With 3 levels and an
    // empty list, i runs from -1 to 1 and adds 3 zeros.
    for (int i = gameLevelsStars.Count - 1; i < gameLevelCountOriginal; i++) {
      gameLevelsStars.Add(0);
    }

    if (gameLevelsScores == null) {
      gameLevelsScores = new List<int>();
    }
    for (int i = gameLevelsScores.Count - 1; i < gameLevelCountOriginal; i++) {
      gameLevelsScores.Add(0);
    }

    var wheelCountOriginal = SaveSystem.instance.playerTemplates.Length - 1;

    if (wheelsDeblocked == null) {
      wheelsDeblocked = new List<bool>();
    }
    for (int i = wheelsDeblocked.Count - 1; i < wheelCountOriginal; i++) {
      wheelsDeblocked.Add(false);
    }
    wheelsDeblocked[0] = true; // first wheel unlocked

    if (watchedAdsWheelsDeblock == null) {
      watchedAdsWheelsDeblock = new List<int>();
    }

    for (int i = watchedAdsWheelsDeblock.Count - 1; i < wheelCountOriginal; i++) {
      watchedAdsWheelsDeblock.Add(0);
    }
  }
}

//pour acceder au feature de facon genrique
[System.Serializable]
public class PlayerFeature {
  public string name;
  public string description;
  public int cost;
  public ResourceType costRessourceType;

  public int GetUpgradeCost(int level) {
    // The price grows linearly: with a cost of 100, upgrading from level 0 costs 100 and from
    // level 3 costs 400.
    var tmpCost = (level + 1) * cost;
    return tmpCost;
  }
}
