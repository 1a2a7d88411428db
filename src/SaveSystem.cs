/*
 * Stores the player's progress in a binary file under the persistent data path and mirrors each
 * save to PlayFab. Loading falls back to fresh default data when the file is missing or lacks
 * levelFeatures or gameLevelsStars. The loaded data is published to PlayerLevels, a coroutine
 * initializes the player once the GameManager exists, and the cloud copy is then requested and may
 * later replace the local one.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveSystem : MonoBehaviour
{
    public static SaveSystem instance;

    /// <summary>
    /// The lengths of these arrays set the shape of levelFeatures: one entry per player template,
    /// each with one value per feature.
    /// </summary>
    [Header("Game play")]
    public PlayerTemplate[] playerTemplates;
    public PlayerFeature[] playerFeaturesTemplate;


    string path;
    public IEnumerator InitPlayerCoroutine;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }

        path = Application.persistentDataPath + "/plyr.d";

        // Only creates the coroutine without starting it; LoadPlayerData creates a fresh one and
        // starts that.
        InitPlayerCoroutine = StartInitPlayer();
    }

    /// <summary>
    /// With no argument, saves PlayerLevels.instance.playerData. FileMode.Create truncates any
    /// existing file, and each save also sends the data to PlayFab, which skips it when not logged
    /// in.
    /// </summary>
    public void SavePlayer(PlayerData playerData = null)
    {
        BinaryFormatter formatter = new BinaryFormatter();
        using FileStream stream = new FileStream(path, FileMode.Create);

        if (playerData == null)
        {
            playerData = PlayerLevels.instance.playerData;
        }

        formatter.Serialize(stream, playerData);
        stream.Close();

        PlayfabManager.instance.UpdatePlayerData(playerData);
        Debug.Log("(SaveSystem) Player local Data Saved!");
    }

    public PlayerData LoadPlayerData()
    {
        PlayerData data;
        if (File.Exists(path))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using FileStream stream = new FileStream(path, FileMode.Open);

            data = formatter.Deserialize(stream) as PlayerData;
            stream.Close();
        }
        else
        {
            Debug.Log("(SaveSystem) Save file not found !!");
            data = CreateNewPlayerData();
        }

        // Data missing either collection is discarded and replaced by new defaults, which
        // CreateNewPlayerData saves at once.
        if (data.levelFeatures == null || data.gameLevelsStars == null)
        {
            PlayerLevels.instance.playerData = data = CreateNewPlayerData();
            Debug.Log("<b><color=red>(SaveSystem) Error: Local playerData format incorect !</color></b>");
        }
        else
        {
            PlayerLevels.instance.playerData = data;

            if (GameManager.instance == null)
            {
                Debug.Log("<b>GameManager.instance == null</b>");
            }
        }
        InitPlayerCoroutine = StartInitPlayer();
        StartCoroutine(InitPlayerCoroutine);

        PlayerLevels.instance.playerData.CorrectionData();
        Debug.Log("(SaveSystem) Player local Data Loaded! ");

        // Requested last, so the cloud copy applied by its callback overwrites the local data just
        // loaded.
        PlayfabManager.instance.GetPlayerData();

        return data;
    }

    public IEnumerator StartInitPlayer()
    {
        UIManger.instance.ShowLoadingUI();
        yield return new WaitUntil(() => GameManager.instance != null);
        GameManager.instance.playerMotor.InitPlayer();
        UIManger.instance.HideLoadingUI();
    }

    public PlayerData CreateNewPlayerData()
    {
        PlayerData data = new PlayerData();
        data.hightScore = 0;
        // New players start with 1500 gems, 50 crowns and every feature at 0; the result is saved
        // immediately, locally and to the cloud.
        data.gems = 1500;
        data.crowns = 50;
        data = ResetPlayerDataLevelFeatures(data);

        Debug.Log("TileManager.instance.gameLevels.Count - 1 = " + (TileManager.instance.gameLevels.Count - 1));

        data.CorrectionData();
        SavePlayer(data);
        Debug.Log("(SaveSystem) Create New Player Data !!");

        return data;
    }

    public PlayerData ResetPlayerDataLevelFeatures(PlayerData data)
    {
        // Example: 3 player templates and 4 features give outer keys 0 to 2, each mapping inner
        // keys 0 to 3 to 0.
        data.levelFeatures = new Dictionary<int, Dictionary<int, int>>();
        for (int playerTypeIndex = 0; playerTypeIndex < instance.playerTemplates.Length; playerTypeIndex++)
        {
            data.levelFeatures.Add(playerTypeIndex, new Dictionary<int, int>());
            for (int playerFeatureIndex = 0; playerFeatureIndex < instance.playerFeaturesTemplate.Length; playerFeatureIndex++)
            {
                data.levelFeatures[playerTypeIndex].Add(playerFeatureIndex, 0);
            }
        }

        return data;
    }
}
