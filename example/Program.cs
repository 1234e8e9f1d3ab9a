// The start: plays the engine's part. It builds one scene in code, runs it frame by frame and prints what each script did.
using System;
using _Scripts.BuildingSystem.MaterialSetterS;
using _Scripts.BuildingSystem.TowerShoots;
using _Scripts.VFX;
using UnityEngine;
using Object = UnityEngine.Object;

// The player, on layer 11, and the camera that follows it
GameObject player = new GameObject("Player") { layer = 11 };
// Layer 11 and the BoxCollider are what the tower's sphere check picks up. Starting at x -15 and
// stepping 0.5 a frame for 60 frames, the player ends at x 15.
player.AddComponent<BoxCollider>();
player.transform.position = new Vector3(-15, 0, 3);
GameObject cameraRig = new GameObject("Camera");
// In the tests, one frame moves the camera an eighth of the way to target plus offset, so here the
// camera trails the player.
CameraController follow = cameraRig.AddComponent<CameraController>();
follow.target = player.transform;
follow.offset = new Vector3(0, 10, -10);
// The shake moves only this child's localPosition around (0, 0), keeping z, so the rig's follow
// position is never changed by it.
GameObject shakeHolder = new GameObject("CameraShake");
shakeHolder.transform.SetParent(cameraRig.transform);
shakeHolder.transform.localPosition = new Vector3(0, 0, -1);
CameraShake shake = shakeHolder.AddComponent<CameraShake>();

// The canvas with its flash panel
CanvasManager canvas = new GameObject("Canvas").AddComponent<CanvasManager>();
canvas.flashPanel = new GameObject("FlashPanel").AddComponent<Animator>();

// The tower with its gun, fire point and line, and the projectile prefab
GameObject projectile = new GameObject("Projectile");
// With fireRate 4 the tower fires at most once every 0.25 s, which at 0.02 s a frame is about one
// shot in 13 frames.
projectile.AddComponent<ProjectileController>().fireRate = 4;
GameObject towerObject = new GameObject("Tower");
GameObject gun = new GameObject("Gun");
gun.transform.SetParent(towerObject.transform);
gun.transform.localPosition = new Vector3(0, 2, 0);
GameObject firePoint = new GameObject("FirePoint");
firePoint.transform.SetParent(gun.transform);
firePoint.transform.localPosition = new Vector3(0, 0, 1);
// The line is on a child, so GetComponentInChildren below finds it through the tower's children.
new GameObject("Line").AddComponent<LineRenderer>().transform.SetParent(towerObject.transform);
Tower tower = towerObject.AddComponent<Tower>();
tower.Vfx.Add(projectile);
tower.FirePoint = firePoint;
tower.RotateProjectile = gun.AddComponent<RotateProjectile>();
LineRenderer line = tower.GetComponentInChildren<LineRenderer>();

// The wall placer and the cursor building
WallPlacer placer = new GameObject("WallPlacer").AddComponent<WallPlacer>();
GameObject cursor = new GameObject("Wall");
// The cursor starts as a trigger with a preview material; walls that are placed lose the trigger
// and the MaterialSetter and take MatDefault.
cursor.AddComponent<BoxCollider>().isTrigger = true;
cursor.AddComponent<Renderer>().material = new Material("Preview");
cursor.AddComponent<MaterialSetter>().MatDefault = new Material("Default");

Console.WriteLine("Camera follow and tower: the player walks past the tower at (0, 0, 0)");
int shots = 0;
for (int frame = 1; frame <= 60; frame++)
{
    player.transform.position += new Vector3(0.5f, 0, 0);
    Engine.Frame();
    // Index 0 is the prefab, made before any clone, so Length - 1 is the number of shots, and new
    // clones come after it in scene order.
    ProjectileController[] projectiles = Object.FindObjectsOfType<ProjectileController>();
    if (projectiles.Length - 1 > shots)
    {
        Transform shot = projectiles[++shots].transform;
        // The expected rotation is aimed from the gun at (0, 2, 0), not from the tower.
        Console.WriteLine($"  t {Time.time:F2}: shot {shots} made at {shot.position}, turned toward the player: {shot.rotation == Quaternion.LookRotation(player.transform.position - gun.transform.position)}, line end {line.GetPosition(1)}");
    }
    if (frame % 10 == 0)
        Console.WriteLine($"  t {Time.time:F2}: player {player.transform.position}, camera {cameraRig.transform.position}, line end {line.GetPosition(1)}");
}
// Once the player is out of range, the line end falls back to the fire point at (0, 2, 1).
Console.WriteLine($"  player gone: {shots} shots, line end {line.GetPosition(1)}, fire point {firePoint.transform.position}");

// The camera stays put while its target is at y -8 or below; the two frames show that it does not
// move.
player.transform.position = new Vector3(15, -10, 3);
Vector3 before = cameraRig.transform.position;
Engine.Frame();
Engine.Frame();
Console.WriteLine($"  player at y -10: camera {before} -> {cameraRig.transform.position}");

Console.WriteLine("Screen shake");
Vector3 rest = shake.transform.localPosition;
// The coroutine runs to its first yield at once, so the first printed position is already shaken.
shake.StartCoroutine(shake.ScreenShake(0.1f, 0.5f));
for (int frame = 0; frame < 8; frame++)
{
    Console.WriteLine($"  local position {shake.transform.localPosition}");
    Engine.Frame();
}
Console.WriteLine($"  after: {shake.transform.localPosition}, was {rest}");

Console.WriteLine("Canvas");
CanvasManager.Instance.flash();
Console.WriteLine($"  flash panel triggers: {string.Join(", ", canvas.flashPanel.triggers)}");
// The second canvas destroys itself, and a destroyed object compares equal to null.
CanvasManager second = new GameObject("Canvas 2").AddComponent<CanvasManager>();
Console.WriteLine($"  second canvas destroyed: {second.gameObject == null}, Instance is the first: {CanvasManager.Instance == canvas}");

// The building code calls WallBuilding every frame with the cursor building
void Build()
{
    // Frame turns a click queued just before into a button that is down, and WallBuilding then
    // sees it during this call.
    Engine.Frame();
    placer.WallBuilding(cursor);
}
void ShowWalls(string title)
{
    Console.WriteLine(title);
    for (int i = 0; i < placer.transform.childCount; i++)
    {
        GameObject wall = placer.transform.GetChild(i).gameObject;
        Console.WriteLine($"  {wall.name} at {wall.transform.position}, turned Euler(-90, 180, 0): {wall.transform.rotation == Quaternion.Euler(-90, 180, 0)}, trigger {wall.GetComponent<BoxCollider>().isTrigger}, material {wall.GetComponent<Renderer>().material.name}, MaterialSetter {wall.GetComponent<MaterialSetter>() != null}");
    }
}

// The first click starts the wall at the origin. Moving the cursor shows one preview piece at x 0,
// and the second click places it and adds the end piece at x 8.
Console.WriteLine("Wall building: click at (0, 0, 0), move the cursor to (8, 0, 0), click");
Input.Click(0);
Build();
cursor.transform.position = new Vector3(8, 0, 0);
Build();
ShowWalls("  preview:");
Input.Click(0);
Build();
ShowWalls("  placed:");

// This click starts a new wall at (8, 0, 0), so the count includes the two placed walls plus the
// preview; the reset removes only the preview.
Console.WriteLine("Wall reset: click at (8, 0, 0), move the cursor to (8, 0, 8), reset");
Input.Click(0);
Build();
cursor.transform.position = new Vector3(8, 0, 8);
Build();
Console.WriteLine($"  walls and preview: {placer.transform.childCount}");
placer.ResetTheWall();
Build();
Build();
Console.WriteLine($"  after reset: {placer.transform.childCount}");
