/*
 * Scrolls the renderer's main texture offset at a constant rate, computing it each frame as
 * Time.time times speedX and speedY, so the texture drifts steadily.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SlideUvs : MonoBehaviour
{
    [SerializeField]
    private Renderer renderer;
    [SerializeField]
    private float speedX;
    [SerializeField]
    private float speedY;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        float offsetX = Time.time * speedX;
        float offsetY = Time.time * speedY;

        renderer.material.mainTextureOffset = new Vector2(offsetX, offsetY);
    }
}
