/*
 * Shows one upgrade card for the feature FeatureId on the currently selected wheel. Refresh reads
 * the feature's level from PlayerLevels and its name, description and currency from SaveSystem's
 * feature templates. It then shows the matching icon, the cost in gems or crowns, and one lit pip
 * per level. OnClickUpgrade charges the cost through UIManger and raises the level through
 * PlayerLevels, which also saves. It then redraws and plays the animation, or opens the purchase
 * menu when funds are short. OnEnable refreshes the card each time it is shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerFeatureButton : MonoBehaviour {
  [Header("Param")]
  public int FeatureId;
  private int selectedWheelIndex;
  private int featureLevel;
  private int upgradeCost;
  private ResourceType ressourceType;

  [Header("Fields")]
  public List<GameObject> featuresIcons;
  public TextMeshProUGUI titleText;
  public TextMeshProUGUI descriptionText;
  public TextMeshProUGUI costGemsText;
  public TextMeshProUGUI costCrownsText;
  public GameObject gemsIcon;
  public GameObject crownsIcon;
  public GameObject buttonUpgrade;
  public Image[] levelsIcons;

  private Animator animtor;

  private void OnEnable() {
    if (PlayerLevels.instance == null) {
      // animtor is only assigned after this check, so a card enabled before PlayerLevels exists
      // has no Animator until it is enabled again.
      return;
    }

    animtor = GetComponent<Animator>();
    Refresh();
  }

  public void Refresh() {
    selectedWheelIndex = PlayerLevels.instance.playerData.selectedWheelIndex;
    featureLevel = PlayerLevels.instance.GetPlayerFeatureLevel(selectedWheelIndex, FeatureId);
    ressourceType = SaveSystem.instance.playerFeaturesTemplate[FeatureId].costRessourceType;
    titleText.text = SaveSystem.instance.playerFeaturesTemplate[FeatureId].name;
    descriptionText.text = SaveSystem.instance.playerFeaturesTemplate[FeatureId].description;

    for (int i = 0; i < featuresIcons.Count; i++) {
      featuresIcons[i].SetActive(false);
    }
    // A FeatureId past the end of the icon list leaves every icon hidden.
    if (featuresIcons.Count > FeatureId) {
      featuresIcons[FeatureId].SetActive(true);
    }

    if (ressourceType == ResourceType.Gems) {
      gemsIcon.SetActive(true);
      crownsIcon.SetActive(false);
    } else if (ressourceType == ResourceType.Crowns) {
      gemsIcon.SetActive(false);
      crownsIcon.SetActive(true);
    }

    // At level 4 or above the button is hidden and upgradeCost keeps whatever value it last had.
    if (featureLevel >= 4) {
      buttonUpgrade.SetActive(false);
    } else {
      buttonUpgrade.SetActive(true);
      upgradeCost = PlayerLevels.instance.GetUpgradeFeatureCost(selectedWheelIndex, FeatureId);
      if (ressourceType == ResourceType.Gems) {
        costGemsText.gameObject.SetActive(true);
        costCrownsText.gameObject.SetActive(false);
        costGemsText.text = upgradeCost.ToString();
      } else if (ressourceType == ResourceType.Crowns) {
        costGemsText.gameObject.SetActive(false);
        costCrownsText.gameObject.SetActive(true);
        costCrownsText.text = upgradeCost.ToString();
      }
    }

    // levelsIcons needs maxFeatureLevel + 1 images. With the default 4 and a level of 2, pips 0 to
    // 2 get white100 and pips 3 and 4 get white25. Pip 0 is always lit.
    for (int level = 0; level <= PlayerLevels.instance.maxFeatureLevel; level++) {
      if (level <= featureLevel) {
        levelsIcons[level].color = Global.instance.white100;
      } else {
        levelsIcons[level].color = Global.instance.white25;
      }
    }
  }

  public void OnClickUpgrade() {
    AudioManager.instance.CreateClickSound();

    // The cost and currency used below are the ones cached by the last Refresh.
    if (featureLevel >= PlayerLevels.instance.maxFeatureLevel) {
      buttonUpgrade.SetActive(false);
      return;
    }

    // A currency that is neither gems nor crowns leaves paid false, so the purchase menu opens.
    var paid = false;
    if (ressourceType == ResourceType.Gems) {
      if (upgradeCost > PlayerLevels.instance.playerData.gems) {
        paid = false;
      } else {
        paid = true;
        UIManger.instance.SubstactGem(upgradeCost);
      }
    } else if (ressourceType == ResourceType.Crowns) {
      if (upgradeCost > PlayerLevels.instance.playerData.crowns) {
        paid = false;
      } else {
        paid = true;
        UIManger.instance.SubstactCrown(upgradeCost);
      }
    }

    if (paid) {
      PlayerLevels.instance.UpgradeFeaturelevel(selectedWheelIndex, FeatureId);
      Refresh();
      Animate();
    } else {
      Purchase.instance.ShowMenu(0);
    }
  }

  public void Animate() {
    animtor.SetTrigger("Upgraded");
  }
}
