/*
 * Each frame, an activated tower searches a radius of 9 for colliders on the masked layer and aims
 * at the first one found. It stretches its line renderer to that target and fires a copy of the
 * first Vfx prefab at that prefab's fire rate. Start must run first, because it fills the buffer
 * and picks the effect.
 */
using System.Collections.Generic;
using _Scripts.BuildingSystem.TowerShoots;
using _Scripts.VFX;
using UnityEngine;


public class Tower : _Scripts.BuildingSystem.Building
{
    public List<GameObject> Vfx = new List<GameObject>();
    public GameObject FirePoint;
    private GameObject effectToSpawn;
    public RotateProjectile RotateProjectile;
    private Collider[] playersNearby;
   private double timeToFire;
   [HideInInspector]public LineRenderer lineDrawer;
    void Start()
    {
        isActivated = true;
        effectToSpawn = Vfx[0];
        playersNearby = new Collider[5];

        
        lineDrawer = GetComponentInChildren<LineRenderer>();
        if (lineDrawer != null)
        {
            lineDrawer.SetPosition(0, FirePoint.transform.position);
            lineDrawer.SetPosition(1, FirePoint.transform.position);
        }
    }
    
    void Update()
    {
       if (isActivated)
       {
           // Writes the hits into the five-slot buffer without allocating. Mask 2048 keeps only
           // layer 11, and index 0 is whichever hit Unity returns first.
           int playersFound = Physics.OverlapSphereNonAlloc(transform.position, 9, playersNearby, 2048);
           if (playersFound > 0)
           {
               RotateProjectile.RotateGun(playersNearby[0].gameObject);
               // A hit on the child named MeleeCollider is traced to its parent, so the line ends
               // at the parent's position.
               if (playersNearby[0].gameObject.name.Equals("MeleeCollider"))
               {
                   lineDrawer.SetPosition(1, playersNearby[0].transform.parent.gameObject.transform.position);
               }
               else
               {
                   lineDrawer.SetPosition(1, playersNearby[0].gameObject.transform.position);
               }

               if (Time.time >= timeToFire)
               {
                   // The next shot time is one over fireRate seconds ahead; for example, a
                   // fireRate of 2 gives a shot every 0.5 s.
                   timeToFire = Time.time + 1 / effectToSpawn.GetComponent<ProjectileController>().fireRate;
                   SpawnVfx();
               }

               
           }
           else
           {
               // With no target, the line collapses back onto the fire point.
               lineDrawer.SetPosition(1, FirePoint.transform.position);
           }
       }
    }

    void SpawnVfx()
    {
        if (FirePoint != null)
        {
            RotateProjectile.RotateToGameObject(playersNearby[0].gameObject);

            GameObject vfx = Instantiate(effectToSpawn, FirePoint.transform.position, Quaternion.identity);
            if (RotateProjectile != null)
            {
                vfx.transform.localRotation = RotateProjectile.GetRotation();
            }
        }
    }
}
