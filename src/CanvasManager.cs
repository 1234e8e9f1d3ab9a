/*
 * Keeps one scene-wide instance reachable through Instance, destroying any later duplicate in
 * Awake, and plays the flash animation by firing the panel's trigger.
 */
using UnityEngine;

public class CanvasManager : MonoBehaviour
{
    public static CanvasManager Instance { get; private set; }
    public Animator flashPanel;


    public void flash()
    {
        flashPanel.SetTrigger("flashTrigger");
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            
            Destroy(gameObject);

        }
    }

    public void UpdateWeaponMonitor()
    {
       
    }

    
}
