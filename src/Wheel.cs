using UnityEngine;

/// <summary>
/// Sits on a wheel model prefab and holds the parts that the player scripts show, animate and fire
/// from.
/// </summary>
public class Wheel : MonoBehaviour
{
    [Header("Armor, one piece per feature level")]
    public GameObject[] armorsGO;

    [Header("Visuals")]
    public Animator animator;
    public GameObject deathGO;
    public GameObject invencibleGO;
    public MeshRenderer meshRenderer;

    [Header("Shooting")]
    public Transform[] firePoints;
    public GameObject bulletPrefab;
}
