/*
 * Lays tile prefabs end to end along world z, in the order given by the current GameLevel pattern,
 * and keeps a window of tiles around the player. InitGameLevel clears the track and lays the first
 * five tiles; Update then adds the next pattern tile and destroys the oldest whenever the player
 * passes the spawn threshold, until the pattern runs out.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileManager : MonoBehaviour
{
    public static TileManager instance;

    [Header("Fields")]
    public int level = 1;

    public GameObject parentGameObject = null;
    [Header("Design")]
    public Tile[] tiles;
    public List<GameLevel> gameLevels;

    [HideInInspector]
    public float startSpanwZ = -7.82f;
    [HideInInspector]
    public float spanwZ = 0;
    [HideInInspector]
    public float tileLenght = 35;
    [HideInInspector]
    public float safeZone = 40;

    int amountTilesOnScreen = 5;
    int lastPrefabIndex = 0;
    int actualGameLevelIndex;
    int gameLevel;

    List<GameObject> activeTiles = new List<GameObject>();

    private Transform playerTransform;
    private bool startWithTutorial;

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

        playerTransform = GameObject.FindWithTag("Player").transform;

        Debug.Log("(TileManager) gameLevels size = " + gameLevels.Count);

        // Init Game Level
        InitGameLevel(0);
    }

    public void InitGameLevel(int _gameLevel)
    {
        DeleteAllTiles();
        spanwZ = startSpanwZ;
        gameLevel = _gameLevel;
        actualGameLevelIndex = 0;

        // Spawn all tiles
        for (int i = 0; i < amountTilesOnScreen; i++)
        {
            SpawnNext();
        }

        // Deacitvate All Obstacles (for menu mode)
        for (int i = 0; i < activeTiles.Count; i++)
        {
            var obstacles = activeTiles[i].GetComponentsInChildren<Obstacle>();
            foreach (Obstacle o in obstacles)
                o.gameObject.SetActive(false);
        }
    }

    private void SpawnNext()
    {
        if (isMaxLevelIndex())
            return;

        SpawnTile(gameLevels[gameLevel].patternGameLevel[actualGameLevelIndex].tileIndex, actualGameLevelIndex);
        actualGameLevelIndex++;
    }

    void Update()
    {
        if (CanSpawnAndDelete())
        {
            SpawnNext();

            // Once the last pattern entry is placed, no tile is removed any more, so the final
            // tiles stay on the track.
            if (!isMaxLevelIndex())
                DeleteTile();
        }
    }

    bool isMaxLevelIndex()
    {
        return actualGameLevelIndex >= gameLevels[gameLevel].patternGameLevel.Length;
    }

    bool CanSpawnAndDelete()
    {
        // Example with the defaults: after init spanwZ is -7.82 + 5 × 35 = 167.18, so the right
        // side is -7.82 and the first spawn happens once the player's z passes 32.18; each spawn
        // moves that point 35 further.
        return playerTransform.position.z - safeZone > (spanwZ - amountTilesOnScreen * tileLenght);
    }

    void SpawnTile(int _gameLevel, int prefabIndex = -1)
    {
        GameObject tile;

        // SpawnNext always passes a non-negative index, so it takes the pattern branch; only -1
        // picks a random prefab of tile _gameLevel.
        if (prefabIndex == -1)
            tile = Instantiate(tiles[_gameLevel].tilePrefabs[RandomPrefabIndex(_gameLevel)]);
        else
            tile = Instantiate(tiles[_gameLevel].tilePrefabs[gameLevels[gameLevel].patternGameLevel[actualGameLevelIndex].prefabIndex]);

        tile.transform.SetParent(parentGameObject.transform);
        tile.transform.position = Vector3.forward * spanwZ;
        spanwZ += tileLenght;
        activeTiles.Add(tile);
    }

    void DeleteTile()
    {
        Destroy(activeTiles[0]);
        activeTiles.RemoveAt(0);
    }

    void DeleteAllTiles()
    {
        for (int i = 0; i < activeTiles.Count; i++)
            Destroy(activeTiles[i]);

        activeTiles = new List<GameObject>();
    }

    int RandomPrefabIndex(int _gameLevel)
    {
        if (tiles[_gameLevel].tilePrefabs.Length <= 1)
            return 0;

        // Draws from 1 to Length - 1, since the int Random.Range excludes its maximum, so prefab 0
        // is never picked; it redraws until the pick differs from the last one, which is shared
        // across all tile types.
        int randomIndex = lastPrefabIndex;
        while (randomIndex == lastPrefabIndex)
        {
            randomIndex = Random.Range(1, tiles[_gameLevel].tilePrefabs.Length);
        }

        lastPrefabIndex = randomIndex;
        return randomIndex;
    }
}

[System.Serializable]
public class Tile
{
    public string tileName;
    public GameObject[] tilePrefabs;
}

[System.Serializable]
public class GameLevel
{
    public string levelName;

    public PatternGameLevel[] patternGameLevel;

    public int objectifScore = 100;
}

/// <summary>
/// One pattern step: tileIndex selects an entry of tiles, and prefabIndex selects one of that
/// entry's prefabs.
/// </summary>
[System.Serializable]
public class PatternGameLevel
{
    public int tileIndex;

    public int prefabIndex;

    public PatternGameLevel(int _tileIndex, int _prefabIndex)
    {
        tileIndex = _tileIndex;
        prefabIndex = _prefabIndex;
    }
}
