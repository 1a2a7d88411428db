/*
 * Singleton that owns the player's PlayerData and answers questions about it: per-wheel feature
 * levels and their upgrade costs, unlocked wheels, and per-level stars and scores. Awake registers
 * the instance and has SaveSystem load the data, so readers of playerData depend on that having
 * run. Feature methods treat a wheel index of -1 as the selected wheel. Upgrading increments the
 * stored level, refreshes the player's armor display and saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerLevels : MonoBehaviour {
  public static PlayerLevels instance;
  [Header("player Data")]
  public PlayerData playerData;
  [Header("Prefabs")]
  public GameObject playerFeatureButtonPrefab;

  [Header("Param")]
  public int maxFeatureLevel = 4;

  private void Awake() {
    if (instance == null) {
      instance = this;
    } else if (instance != this) {
      Destroy(gameObject);
      return;
    }

    SaveSystem.instance.LoadPlayerData();
  }

  // return number of avaiable upgrade
  public int GetUpgradesAvailable(int selectedWheelIndex = -1) {

    if (selectedWheelIndex == -1) {
      selectedWheelIndex = playerData.selectedWheelIndex;
    }

    // Greedy count in template order, spending from local copies of the balances so later features
    // see less. With 10 gems and features costing 6 gems, 5 gems and 3 crowns while holding 2
    // crowns, only the first is counted. Costs are computed regardless of level, so features
    // already at maxFeatureLevel still count.
    var result = 0;
    var gems = playerData.gems;
    var crowns = playerData.crowns;
    for (int i = 0; i < SaveSystem.instance.playerFeaturesTemplate.Length; i++) {
      var cost = GetUpgradeFeatureCost(selectedWheelIndex, i);
      if (SaveSystem.instance.playerFeaturesTemplate[i].costRessourceType == ResourceType.Gems && cost <= gems) {
        gems -= cost;
        result++;
      } else if (SaveSystem.instance.playerFeaturesTemplate[i].costRessourceType == ResourceType.Crowns && cost <= crowns) {
        crowns -= cost;
        result++;
      }
    }
    return result;
  }

  //recupere le cout de l'amelioration de la feature level 
  public int GetUpgradeFeatureCost(int selectedWheelIndex = -1, int FeatureId = 0) {

    if (selectedWheelIndex == -1) {
      selectedWheelIndex = playerData.selectedWheelIndex;
    }

    var cost = 0;

    // A FeatureId outside the templates costs 0; otherwise the cost is the template cost times
    // (level + 1).
    if (SaveSystem.instance.playerFeaturesTemplate.Length > FeatureId) {
      cost = SaveSystem.instance.playerFeaturesTemplate[FeatureId].GetUpgradeCost(GetPlayerFeatureLevel(selectedWheelIndex, FeatureId));
    }

    return cost;
  }

  public int GetPlayerFeatureLevel(int selectedWheelIndex = -1, int FeatureId = 0) {

    if (selectedWheelIndex == -1) {
      selectedWheelIndex = playerData.selectedWheelIndex;
    }

    Dictionary<int, int> tmpDict = null;
    var featureLevel = 0;
    var level = 0;

    //pour eviter les erreurs ---------------------
    if (playerData.levelFeatures.Count == 0) {
      // An empty feature table is rebuilt by SaveSystem before the lookup.
      playerData = SaveSystem.instance.ResetPlayerDataLevelFeatures(playerData);
      Debug.Log("(PlayerLevels) ResetPlayerDataLevelFeatures()");
    }

    // A missing wheel or feature entry yields level 0.
    if (playerData.levelFeatures.TryGetValue(selectedWheelIndex, out tmpDict)) {
      if (playerData.levelFeatures[selectedWheelIndex].TryGetValue(FeatureId, out featureLevel)) {
        level = featureLevel;
      }
    }

    return level;
  }

  public void UpgradeFeaturelevel(int selectedWheelIndex = -1, int FeatureId = 0) {
    if (selectedWheelIndex == -1) {
      selectedWheelIndex = playerData.selectedWheelIndex;
    }
    // Both keys must already exist here, since the indexer does not create them.
    playerData.levelFeatures[selectedWheelIndex][FeatureId] += 1;
    GameManager.instance.playerMotor.Refresh();
    SaveSystem.instance.SavePlayer();
  }

  //pour augmenter certaine valeur en fonction du niveau
  public float CalcFeatureIncraseBylevel(float _value, int _level) {
    // Growth is linear in the level. With maxFeatureLevel 4 and a value of 1, level 2 gives 1 + 1
    // × 0.5 = 1.5, and level 4 doubles the value.
    if (_level == 0) {
      return _value;
    }
    else {
      return _value + _value * ((float)_level / (float)maxFeatureLevel);
    }
  }

  public bool IsWheelDeblocked(int wheelIndex) {
    return playerData.wheelsDeblocked[wheelIndex];
  }

  public int GetPlayerGameLevel() {
    // The first game level with no stars is the current one. If every level has stars, the last
    // level is.
    for (int i = 0; i < playerData.gameLevelsStars.Count; i++) {
      if (playerData.gameLevelsStars[i] == 0) {
        return i;
      }
    }
    return playerData.gameLevelsStars.Count - 1;
  }

  public void Victory(int _gameLevel, int victoryStars, int victoryScore) {
    // Overwrites stars and score whatever they were before; nothing is saved here.
    playerData.gameLevelsStars[_gameLevel] = victoryStars;
    playerData.gameLevelsScores[_gameLevel] = victoryScore;
  }

  internal int GetVictoryStars(int _gameLevel) {
    return playerData.gameLevelsStars[_gameLevel];
  }

  public void ConfirmWatchedAdsUnlockWheel() {
    // Each confirmed ad adds one view for the selected wheel. Once the count reaches the
    // template's deblockWatchAdsCost, the wheel unlocks and the animation object is switched off
    // then on to restart it. The data is saved either way.
    var wheelIndex = instance.playerData.selectedWheelIndex;
    instance.playerData.watchedAdsWheelsDeblock[wheelIndex]++;
    if (instance.playerData.watchedAdsWheelsDeblock[wheelIndex] >= SaveSystem.instance.playerTemplates[wheelIndex].deblockWatchAdsCost) {
      instance.playerData.wheelsDeblocked[wheelIndex] = true;
      UIManger.instance.unlockWheelAnimationUI.SetActive(false);
      UIManger.instance.unlockWheelAnimationUI.SetActive(true);
    }
    SaveSystem.instance.SavePlayer();

    UIManger.instance.PreviewWheel(wheelIndex); //refresh
  }
}
