using System.Linq;
using _Scripts.BuildingSystem.MaterialSetterS;
using _Scripts.BuildingSystem.TowerShoots;
using _Scripts.VFX;
using UnityEngine;
using Xunit;

// The stand-in keeps one scene, the time and the canvas Instance for the whole run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this runs before each one; every GameObject
    /// has a Transform, so destroying the owner of each Transform removes all objects that earlier
    /// tests left behind.
    /// </summary>
    public JobTests()
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            Object.Destroy(t.gameObject);
    }

    /// <summary>
    /// Layer 11 is the layer the tower reacts to (see TowerIgnoresOtherLayers…), and the
    /// BoxCollider is what the stub's sphere check finds, by its position alone.
    /// </summary>
    static GameObject Player(Vector3 position, int layer = 11, string name = "Player")
    {
        GameObject player = new GameObject(name) { layer = layer };
        player.AddComponent<BoxCollider>();
        player.transform.position = position;
        return player;
    }

    // A tower at the origin, its gun at (0, 2, 0) and fire point at (0, 2, 1), firing four shots a second
    static Tower MakeTower()
    {
        // The prefab stays in the scene with its ProjectileController, so Shots subtracts one for
        // it.
        GameObject projectile = new GameObject("Projectile");
        projectile.AddComponent<ProjectileController>().fireRate = 4;
        Tower tower = new GameObject("Tower").AddComponent<Tower>();
        GameObject gun = new GameObject("Gun");
        // SetParent keeps the world position, and only then is localPosition set; the stub adds
        // parent positions without rotation, so the gun ends at (0, 2, 0) and the fire point at
        // (0, 2, 1) in world space.
        gun.transform.SetParent(tower.transform);
        gun.transform.localPosition = new Vector3(0, 2, 0);
        tower.FirePoint = new GameObject("FirePoint");
        tower.FirePoint.transform.SetParent(gun.transform);
        tower.FirePoint.transform.localPosition = new Vector3(0, 0, 1);
        // The line sits on a child, so it is found only through the child search of
        // GetComponentInChildren (the test reads it as tower.lineDrawer).
        new GameObject("Line").AddComponent<LineRenderer>().transform.SetParent(tower.transform);
        tower.Vfx.Add(projectile);
        tower.RotateProjectile = gun.AddComponent<RotateProjectile>();
        return tower;
    }

    static int Shots() => Object.FindObjectsOfType<ProjectileController>().Length - 1;

    /// <summary>
    /// Shared static instance, so the wall test can check that placed walls got exactly this
    /// material object.
    /// </summary>
    static readonly Material MatDefault = new Material("Default");

    static GameObject Cursor()
    {
        GameObject cursor = new GameObject("Wall");
        cursor.AddComponent<BoxCollider>().isTrigger = true;
        cursor.AddComponent<Renderer>().material = new Material("Preview");
        cursor.AddComponent<MaterialSetter>().MatDefault = MatDefault;
        return cursor;
    }

    // A frame in which the building code calls WallBuilding, the button clicked or not
    static void Build(WallPlacer placer, GameObject cursor, bool click = false)
    {
        // Frame moves queued clicks into the down set, so the click must be queued before the
        // frame for WallBuilding to see it.
        if (click)
            Input.Click(0);
        Engine.Frame();
        placer.WallBuilding(cursor);
    }

    // Clicks at the origin, then moves the cursor to end
    static WallPlacer Preview(GameObject cursor, Vector3 end)
    {
        // Cursor() leaves the cursor at the origin, so the first clicked Build starts the wall at
        // (0, 0, 0).
        WallPlacer placer = new GameObject("WallPlacer").AddComponent<WallPlacer>();
        Build(placer, cursor, true);
        cursor.transform.position = end;
        Build(placer, cursor);
        return placer;
    }

    static GameObject[] Walls(WallPlacer placer) =>
        Enumerable.Range(0, placer.transform.childCount).Select(i => placer.transform.GetChild(i).gameObject).ToArray();

    [Fact]
    public void CameraMovesSmoothSpeedOfTheWayToTargetPlusOffset()
    {
        CameraController camera = new GameObject("Camera").AddComponent<CameraController>();
        camera.target = new GameObject("Target").transform;
        camera.target.position = new Vector3(8, 0, 0);
        camera.offset = new Vector3(0, 8, 0);
        Engine.Frame();
        // Target plus offset is (8, 8, 0); after one frame the camera has gone one eighth of the
        // way there from the origin, to (1, 1, 0).
        Assert.True(camera.transform.position == new Vector3(1, 1, 0));
    }

    [Fact]
    public void CameraStaysWhileTargetIsAtMinusEightOrBelow()
    {
        CameraController camera = new GameObject("Camera").AddComponent<CameraController>();
        camera.target = new GameObject("Target").transform;
        camera.target.position = new Vector3(8, -8, 0);
        Engine.Frame();
        // A target at y -8 already counts as at or below -8, so the camera does not move from the
        // origin.
        Assert.True(camera.transform.position == new Vector3(0, 0, 0));
    }

    [Fact]
    public void ShakeJumpsAroundLocalOriginKeepingZThenReturns()
    {
        GameObject holder = new GameObject("Shake");
        holder.transform.SetParent(new GameObject("Camera").transform);
        // The shake puts x and y within 0.5 of zero, not of (3, 3), and keeps z; the first check
        // comes before any frame because StartCoroutine runs the routine to its first yield at
        // once.
        holder.transform.localPosition = new Vector3(3, 3, -1);
        CameraShake shake = holder.AddComponent<CameraShake>();
        shake.StartCoroutine(shake.ScreenShake(0.1f, 0.5f));
        for (int frame = 0; frame < 4; frame++)
        {
            Vector3 local = holder.transform.localPosition;
            Assert.True(Mathf.Abs(local.x) <= 0.5f && Mathf.Abs(local.y) <= 0.5f && local.z == -1);
            Engine.Frame();
        }
        // These frames let the routine end, after which the local position must be back at (3, 3,
        // -1).
        for (int frame = 0; frame < 4; frame++)
            Engine.Frame();
        Assert.True(holder.transform.localPosition == new Vector3(3, 3, -1));
    }

    [Fact]
    public void FlashSetsThePanelTrigger()
    {
        CanvasManager canvas = new GameObject("Canvas").AddComponent<CanvasManager>();
        canvas.flashPanel = new GameObject("FlashPanel").AddComponent<Animator>();
        CanvasManager.Instance.flash();
        Assert.Equal(new[] { "flashTrigger" }, canvas.flashPanel.triggers);
    }

    [Fact]
    public void CanvasKeepsItsFirstInstanceAndDestroysALaterOne()
    {
        CanvasManager first = new GameObject("Canvas").AddComponent<CanvasManager>();
        CanvasManager second = new GameObject("Canvas").AddComponent<CanvasManager>();
        Assert.True(CanvasManager.Instance == first);
        Assert.True(second.gameObject == null);
    }

    [Fact]
    public void TowerAimsAndShootsAtPlayerInRangeThenCollapsesTheLine()
    {
        Tower tower = MakeTower();
        GameObject player = Player(new Vector3(5, 0, 0));
        Engine.Frame();
        // The aim starts at the gun at (0, 2, 0), not at the tower, so the direction to the player
        // at (5, 0, 0) is (5, -2, 0).
        Quaternion toPlayer = Quaternion.LookRotation(new Vector3(5, -2, 0));
        Assert.True(tower.RotateProjectile.transform.rotation == toPlayer);
        Assert.True(tower.lineDrawer.GetPosition(1) == new Vector3(5, 0, 0));
        Transform shot = Object.FindObjectsOfType<ProjectileController>().Last().transform;
        Assert.Equal(1, Shots());
        // The clone is made at the fire point's world position and given the same rotation as the
        // gun.
        Assert.True(shot.position == new Vector3(0, 2, 1) && shot.rotation == toPlayer);

        // At x 20 the player is out of range, and the line end falls back to the fire point.
        player.transform.position = new Vector3(20, 0, 0);
        Engine.Frame();
        Assert.True(tower.lineDrawer.GetPosition(1) == new Vector3(0, 2, 1));
    }

    [Fact]
    public void TowerIgnoresOtherLayersAndCollidersBeyondNine()
    {
        Tower tower = MakeTower();
        // The first player is in range but on layer 10; the second is on layer 11 but 9.5 from the
        // tower. Two frames give a started tower a full Update.
        Player(new Vector3(3, 0, 0), 10);
        Player(new Vector3(9.5f, 0, 0));
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(0, Shots());
        Assert.True(tower.lineDrawer.GetPosition(1) == new Vector3(0, 2, 1));
    }

    [Fact]
    public void TowerLineAimsAtAMeleeCollidersParent()
    {
        Tower tower = MakeTower();
        // The enemy has no collider of its own; its child collider stays at (4, 0, 0) after
        // SetParent, yet the line must end at the parent's (3, 0, 0).
        GameObject enemy = new GameObject("Enemy");
        enemy.transform.position = new Vector3(3, 0, 0);
        GameObject melee = Player(new Vector3(4, 0, 0), 11, "MeleeCollider");
        melee.transform.SetParent(enemy.transform);
        Engine.Frame();
        Assert.True(tower.lineDrawer.GetPosition(1) == new Vector3(3, 0, 0));
    }

    [Fact]
    public void TowerFiresAgainOnlyAfterOneOverFireRate()
    {
        MakeTower();
        Player(new Vector3(5, 0, 0));
        // With fireRate 4 the gap is 0.25 s at 0.02 s a frame: frames 2 to 13 come at most 0.24 s
        // after the first shot in frame 1, and frame 14 comes 0.26 s after it.
        for (int frame = 0; frame < 13; frame++)
            Engine.Frame();
        Assert.Equal(1, Shots());
        Engine.Frame();
        Assert.Equal(2, Shots());
    }

    [Fact]
    public void WallPreviewFollowsTheCursorAndTheNextClickPlacesIt()
    {
        GameObject cursor = Cursor();
        WallPlacer placer = Preview(cursor, new Vector3(8, 0, 0));
        Quaternion along = Quaternion.Euler(-90, 180, 0);
        // While the preview follows the cursor to x 8, it holds one trigger segment at x 0, and
        // the segments and the cursor are turned Euler(-90, 180, 0) along the wall.
        Assert.Equal(new[] { 0f }, Walls(placer).Select(w => w.transform.position.x));
        Assert.All(Walls(placer), w => Assert.True(w.transform.rotation == along && w.GetComponent<BoxCollider>().isTrigger));
        Assert.True(cursor.transform.rotation == along);

        // The second click adds the end piece at x 8 and makes every piece solid: not a trigger,
        // the default material, and no MaterialSetter left.
        Build(placer, cursor, true);
        Assert.Equal(new[] { 0f, 8f }, Walls(placer).Select(w => w.transform.position.x));
        Assert.All(Walls(placer), w => Assert.True(w.transform.rotation == along && !w.GetComponent<BoxCollider>().isTrigger
            && w.GetComponent<Renderer>().material == MatDefault && w.GetComponent<MaterialSetter>() == null));
    }

    [Fact]
    public void DiagonalWallStepsBothAxesKeepingEveryFourthPoint()
    {
        // A diagonal of 8 along both x and z gives just two pieces, at the origin and at (4, 0,
        // 4), each yawed 135 degrees.
        WallPlacer placer = Preview(Cursor(), new Vector3(8, 0, 8));
        GameObject[] walls = Walls(placer);
        Assert.Equal(2, walls.Length);
        Assert.True(walls[0].transform.position == new Vector3(0, 0, 0) && walls[1].transform.position == new Vector3(4, 0, 4));
        Assert.All(walls, w => Assert.True(w.transform.rotation == Quaternion.Euler(-90, 135, 0)));
    }

    [Fact]
    public void UnplaceableLastSegmentIsDestroyedAndNoEndPiecePlaced()
    {
        GameObject cursor = Cursor();
        WallPlacer placer = Preview(cursor, new Vector3(8, 0, 8));
        // Marking the last preview segment unplaceable makes the click destroy it and place no end
        // piece, which leaves only the origin piece.
        placer.AllPartsOfTheWall.Last().GetComponent<MaterialSetter>().CanBePlaced = false;
        Build(placer, cursor, true);
        Assert.True(Walls(placer).Single().transform.position == new Vector3(0, 0, 0));
    }

    [Fact]
    public void ResetDestroysThePreviewAndStopsFollowing()
    {
        GameObject cursor = Cursor();
        WallPlacer placer = Preview(cursor, new Vector3(8, 0, 0));
        placer.ResetTheWall();
        // After the reset, moving the cursor and running another Build must not bring back a
        // preview, so the placer has no children.
        cursor.transform.position = new Vector3(0, 0, 8);
        Build(placer, cursor);
        Assert.Empty(Walls(placer));
    }
}
