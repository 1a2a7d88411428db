/*
 * Holds a fireworks object that starts hidden and is switched on or off through Fireworks.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bonefire : MonoBehaviour
{
    public GameObject fireworks;    

    private void Awake() 
    {
        Fireworks(false);
    }

    public void Fireworks(bool activate)
    {
        fireworks.SetActive(activate);
    }
}
