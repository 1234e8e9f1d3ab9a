using System.Collections.Generic;
using System.Linq;
using _Scripts.BuildingSystem.MaterialSetterS;
using _Scripts.BuildingSystem.TowerShoots;
using UnityEngine;

/// <summary>
/// Builds a wall preview in segments between a first click and the moving cursor, then places it on
/// a second click.
/// </summary>
public class WallPlacer : MonoBehaviour
{
    public bool SetTheStartOfTheWall; // has the player set the start of the wall
    // The start and end of the wall
    public Vector3 StartOfTheWall, EndOfTheWall;
    
    
    public List<GameObject> AllPartsOfTheWall; // Need to save the different parts
    private GameObject templateWall; // template wall
    
    // Start is called before the first frame update
    void Start()
    {
        AllPartsOfTheWall = new List<GameObject>(); // save all different building parts
    }


    /// <summary>
    /// Called every frame: the first click fixes the start, frames without a click refresh the
    /// preview, and the next click places it.
    /// </summary>
    public void WallBuilding(GameObject currentSelectedBuilding) // Create and set a wall
    {
        
        if (!SetTheStartOfTheWall && Input.GetMouseButtonDown(0))
        {
            // Set template wall
            templateWall = currentSelectedBuilding;

            // Empty AllPartsOfTheWall before starting placing someting else
            if (AllPartsOfTheWall != null && AllPartsOfTheWall.Count > 0)
            {
                foreach (var TheWall in AllPartsOfTheWall)
                {
                    Destroy(TheWall);
                }
            }
            
            // A new list is made because the destroyed objects would otherwise still be
            // referenced.
            AllPartsOfTheWall = new List<GameObject>();
            
            // The start of the wall
            StartOfTheWall = currentSelectedBuilding.transform.position;
            SetTheStartOfTheWall = true;
        }
        else if(Input.GetMouseButtonDown(0))
        {
            // the end of thw wall
            SetTheWall(currentSelectedBuilding); // Set the wall if the player has pressed left mouse button

        }
        else if (SetTheStartOfTheWall)
        {
            // update the wall 
            UpdateWall(currentSelectedBuilding);
        }
        
    }

    /// <summary>
    /// Rebuilds the preview only when the segment count or some segment position changed, to avoid
    /// recreating objects every frame.
    /// </summary>
    void UpdateWall(GameObject CurrentSelectedBuilding) // Update the "looks" of the wall if the end has moved 
    {
        
        // Get the different parts of the wall
        List<(Vector3, float)> tempWall = GetAllPosBetweenPoints(StartOfTheWall, CurrentSelectedBuilding.transform.position);
        bool updateTheWall = false; // check if the position of the wall has changed

        // if walls have the same amount compare every wall with each other
        if (tempWall.Count == AllPartsOfTheWall.Count)
        {
            for (int i = 0; i < tempWall.Count; i++)
            {
                if (tempWall[i].Item1 != AllPartsOfTheWall[i].transform.position)
                {
                    updateTheWall = true;
                    break;
                }
            }
        }
        
        // Update every wall if one of the walls differ from eather of the lists 
        if (updateTheWall || tempWall.Count != AllPartsOfTheWall.Count)
        {
            // remove walls
            if (AllPartsOfTheWall.Count > 0)
            {
                foreach (var TheWall in AllPartsOfTheWall)
                {
                    Destroy(TheWall);
                }

                AllPartsOfTheWall.Clear();
            }


            foreach (var CurrentWall in tempWall)
            {
                // Create wall
                GameObject NewWall = Instantiate(CurrentSelectedBuilding, CurrentWall.Item1, Quaternion.Euler(-90, CurrentWall.Item2, 0));
                NewWall.transform.SetParent(transform);
                AllPartsOfTheWall.Add(NewWall);
            }

            // Set wall to the same as the wall links to the end.
            if (AllPartsOfTheWall.Count > 0)
            {
                // The cursor building takes the last segment's rotation so the end piece lines up
                // with the wall.
                CurrentSelectedBuilding.transform.rotation = AllPartsOfTheWall.Last().transform.rotation;
            }
        }
    }

    void SetTheWall(GameObject currentSelectedBuilding) // set the wall
    {
        
        // The end piece is placed only if the last preview segment is placeable.
        if (AllPartsOfTheWall.Count > 0 && AllPartsOfTheWall.Last().GetComponent<MaterialSetter>().CanBePlaced)
        {
            PlaceBuilding(currentSelectedBuilding.transform.position,AllPartsOfTheWall.Last().transform.rotation, currentSelectedBuilding);
        }
        // Placeable segments become real walls by making their collider solid, restoring the
        // default material and dropping the material setter; the rest are destroyed.
        foreach (var TheWall in AllPartsOfTheWall)
        {
            // change the parts material to default
            if (TheWall.GetComponent<MaterialSetter>().CanBePlaced)
            {
                TheWall.GetComponent<BoxCollider>().isTrigger = false;
                MaterialSetter mat = TheWall.GetComponent<MaterialSetter>();
                
                mat.SetMaterial(mat.MatDefault);
                
                Destroy(mat);
            }
            else
            {
                Destroy(TheWall);
            }
        }
        AllPartsOfTheWall.Clear(); // remove walls from list

        SetTheStartOfTheWall = false; // stop updating walls and such
        
    }

    /// <summary>
    /// Unlike placement, the list is not cleared here; the next start click clears it after
    /// destroying the same objects again.
    /// </summary>
    public void ResetTheWall() // if the player changes the wall before placing the wall
    {
        foreach (var TheWall in AllPartsOfTheWall)
        {
            Destroy(TheWall);
        }

        SetTheStartOfTheWall = false; // stop updating walls and such
    }

    /// <summary>
    /// Walks from start toward end in unit steps on x and z, one diagonal step while both differ by
    /// more than 0.2, and returns positions with y angles.
    /// </summary>
    List<(Vector3, float)> GetAllPosBetweenPoints(Vector3 sta, Vector3 end) // Get all different positions of the wall
    {
        // starting pos
        Vector3 currentPos = sta;
        
        // Add the start with the rotation
        List<(Vector3, float)> Pos = new List<(Vector3, float)>
        {
            (currentPos, 45)
        };

        // Get all different positions for all different walls
        while (!currentPos.Equals(end))
        {
            float angle = 0;
            
            // If both are too far way
            if (Mathf.Abs(currentPos.x - end.x) > 0.2f && Mathf.Abs(currentPos.z - end.z) > 0.2f)
            {
                // Move and rotate
                if (currentPos.x > end.x)
                {
                    currentPos.x -= 1;
                    if (currentPos.z > end.z)
                    {
                        angle = 135;
                        currentPos.z -= 1;
                    }
                    else
                    {
                        angle=225;
                        currentPos.z += 1;
                    }
                }
                else
                {
                    currentPos.x += 1;
                    if (currentPos.z > end.z)
                    {
                        angle = 225;
                        currentPos.z -= 1;
                    }
                    else
                    {
                        angle=135;
                        currentPos.z += 1;
                    }
                }
                
                
            }
            // Only x difference
            else if (Mathf.Abs(currentPos.x - end.x) > 0.2f)
            {
                if (currentPos.x > end.x)
                {
                    currentPos.x -= 1;
                }
                else
                {
                    currentPos.x += 1;
                }
                angle = 180;
            }
            // Only z difference
            else if (Mathf.Abs(currentPos.z - end.z) > 0.2f)
            {
                if (currentPos.z > end.z)
                {
                    currentPos.z -= 1;
                }
                else
                {
                    currentPos.z += 1;
                }
                angle = 90;
            }

            Pos.Add((currentPos, angle));
            
            // Caps the path at 51 entries whether or not the end was reached.
            if(Pos.Count()>50) // if walls are too close to each other
                break;
        }

        //remove points so walls have enough space 
        for (int i = Pos.Count()-1; i >= 0; i--)
        {
            if (i != 0 && i%4 != 0)
            {
                Pos.RemoveAt(i);
            }
        }
        // remove points on the same layer
        for (int i = Pos.Count()-2; i >= 0; i--)
        {
            // Diagonal neighbours are kept untouched.
            if (Mathf.Abs(Pos[i].Item1.x - Pos[i + 1].Item1.x) > 0.2f && Mathf.Abs(Pos[i].Item1.z - Pos[i+1].Item1.z) > 0.2f)
            {
                continue;
            }
            
            if (Mathf.Abs(Pos[i].Item1.x - Pos[i + 1].Item1.x) > 0.2f || Mathf.Abs(Pos[i].Item1.z - Pos[i + 1].Item1.z) > 0.2f)
            {
                if (i % 4 != 0 && i != 0)
                {
                    Pos.RemoveAt(i);
                }
                continue;
            }
            
        }

        // The start entry always has angle 45, so it takes the second entry's angle to join the
        // segment after it.
        if (Pos.Count() >= 2) // rotate start of the wall so its connected to other way... kinda
        {
            // rotate the startwall
            (Vector3, float) sta1 = Pos.ElementAt(0);
            sta1.Item2 = Pos.ElementAt(1).Item2;
            Pos.RemoveAt(0);
            Pos.Insert(0, sta1);
        }
        // The cursor building itself stands at the end, so the final path point is dropped.
        if (Pos.Count() > 0) // remove the last wall so to save space. the last wall will move foward to where it needs to be. 
        {
            Pos.RemoveAt(Pos.Count()-1);
        }
        return Pos;
    }

    /// <summary>
    /// Places one copy only if the given building reports it can be placed, making it solid with
    /// the default material.
    /// </summary>
    private void PlaceBuilding(Vector3 position, Quaternion rotation, GameObject building)
    {
        
        if (building.GetComponent<MaterialSetter>().CanBePlaced)
        {
            var buildingObj = Instantiate(building, position, rotation);
            buildingObj.transform.SetParent(transform);
            buildingObj.GetComponent<BoxCollider>().isTrigger = false;
            MaterialSetter mat = buildingObj.GetComponent<MaterialSetter>();
            mat.SetMaterial(mat.MatDefault);
            Destroy(mat);
        }

    }

}
