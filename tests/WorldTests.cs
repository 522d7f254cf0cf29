/*
 * Play-mode tests for map markers, train cargo, camera zoom, joint breaking, movable-object
 * parenting and railway snapping. Each test starts the game with Play, drives it through Run
 * console commands, then asserts on scene objects looked up by path. GameController.Instance and
 * the static GameEvents are shared across tests, so any handler a test adds must be removed before
 * it ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WorldTests : GameTest {
    /// <summary>
    /// Resolves a map marker by its city name under the /Map root.
    /// </summary>
    static UIMissionPoint Marker(string name) { return Find<UIMissionPoint>("/Map/" + name); }

    /// <summary>
    /// Transform positions and scales pick up float rounding, so vectors are compared within 0.01
    /// units, and a failure reports both values.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void MarkersRegisterStartInactiveAndUnregister() {
        Play();
        GameController gc = GameController.Instance;
        // All 16 scene markers register and start in the inactive colour; going to the menu
        // empties the list, and playing again registers all 16 anew.
        Assert.Equal(16, gc.uiMissionPoints.Count);
        Assert.All(gc.uiMissionPoints, m => {
            Assert.Equal(gc.inactiveMissionPointColor, m.sprite.color);
            Assert.Equal(gc.inactiveMissionPointColor, m.cityNameLabel.color);
        });
        Run("call /Canvas/Pause UIPause.GoToMenu");
        Assert.Empty(gc.uiMissionPoints);
        Run("click /Menu/Play");
        Assert.Equal(16, gc.uiMissionPoints.Count);
    }

    [Fact]
    public void SelectionShowsTheModeColoursEndsAndRaisesSelected() {
        Play();
        GameController gc = GameController.Instance;
        // Opening the first passenger mission: ends Westbury and Thornby take the active colour,
        // stops Vale and Upton take the intermediate colour, and Ashford's sprite and label are
        // hidden.
        Run("wait 3", "click /Canvas/Missions/Passengers", "click /Canvas/Missions/List/MissionPasItem(Clone)");
        Assert.False(Marker("Ashford").sprite.gameObject.activeSelf);
        Assert.False(Marker("Ashford").cityNameLabel.gameObject.activeSelf);
        foreach (string end in new[] { "Westbury", "Thornby" }) {
            Assert.Equal(gc.activeMissionPointColor, Marker(end).sprite.color);
            Assert.Equal(gc.activeMissionPointColor, Marker(end).cityNameLabel.color);
        }
        foreach (string mid in new[] { "Vale", "Upton" }) {
            Assert.Equal(gc.intermediateMissionPointColor, Marker(mid).sprite.color);
            Assert.Equal(200, Marker(mid).sprite.transform.localPosition.y);
        }
        // Markers on the route are raised to y 200, while Redhill, not on the route, stays
        // inactive at y 100.
        Assert.Equal(200, Marker("Westbury").sprite.transform.localPosition.y);
        Assert.Equal(gc.inactiveMissionPointColor, Marker("Redhill").sprite.color);
        Assert.Equal(100, Marker("Redhill").sprite.transform.localPosition.y);

        // Switching to the freight tab undoes that selection: Ashford shows again, and Westbury is
        // hidden, inactive in colour and back at y 100.
        Run("click /Canvas/Missions/Freight");
        Assert.True(Marker("Ashford").sprite.gameObject.activeSelf);
        Assert.False(Marker("Westbury").sprite.gameObject.activeSelf);
        Assert.Equal(gc.inactiveMissionPointColor, Marker("Westbury").sprite.color);
        Assert.Equal(100, Marker("Westbury").sprite.transform.localPosition.y);
    }

    [Fact]
    public void CitySelectedCentresTheMapOnItsMarkerOnly() {
        var centred = new List<Transform>();
        // The handler is subscribed before Play so it catches every centring, and the list is
        // cleared after the wait to drop centrings made during startup.
        GameEvents.OnCenterMapOnTransform += centred.Add;
        Play();
        Run("wait 3");
        centred.Clear();
        Run("click /Canvas/Missions/Passengers");
        // Selecting passengers centres the map exactly once, on Westbury's marker transform, and
        // selecting a null city centres nothing.
        Assert.Equal(new[] { Marker("Westbury").transform }, centred);
        centred.Clear();
        GameEvents.Instance.CitySelected(null);
        Assert.Empty(centred);
        // The event is static, so the handler is removed to stop it from collecting events in
        // later tests.
        GameEvents.OnCenterMapOnTransform -= centred.Add;
    }

    [Fact]
    public void LabelScaleFollowsTheMapCameraBetween03And06() {
        Play();
        Transform label = Marker("Salem").cityNameLabel.transform;
        // Sizes 5000 and 50000 give the limits 0.3 and 0.6; 21250 gives the midpoint scale 0.45
        // although it is not the midpoint size.
        foreach (var (size, scale) in new[] { (5000f, 0.3f), (21250f, 0.45f), (50000f, 0.6f) }) {
            Run("call /GameController GameEvents.MapCameraOrthoSizeChanged " + size);
            Near(new Vector3(scale, scale, scale), label.localScale);
        }
    }

    [Fact]
    public void CargoLoadsByProductReplacesUnloadsAndLogsAShortNameList() {
        Play();
        AddWagon("Hopper");
        GameController.Instance.SpawnTrain(Profile.playerSquad);
        WagonCargos cargos = Find<WagonCargos>("/Train/Hopper");
        GameObject off = new GameObject("Off"), on = new GameObject("On");
        off.SetActive(false);
        cargos.emptyWagonMeshesOff = new[] { off };
        cargos.emptyWagonMeshesOn = new[] { on };
        Transform parent = cargos.cargoParentGO.transform;

        // A freshly created product loads nothing: after a short wait no cargo child exists and
        // the empty-wagon "on" mesh stays active.
        cargos.LoadCargo(ScriptableObject.CreateInstance<ProductObject>());
        Run("wait 0.02");
        Assert.Equal(0, parent.childCount);
        Assert.True(on.activeSelf);

        // A second argument of 5 places coal at y -1; loading 55 replaces the old child rather
        // than adding one and lifts it to y -0.5.
        Run("call /Train/Hopper WagonCargos.LoadCargo SO/Products/Coal 5");
        Assert.Equal(-1f, parent.GetChild(0).localPosition.y);
        Run("call /Train/Hopper WagonCargos.LoadCargo SO/Products/Coal 55");
        Assert.Equal(1, parent.childCount);
        Assert.Equal("CoalCargo(Clone)", parent.GetChild(0).name);
        Assert.Equal(-0.5f, parent.GetChild(0).localPosition.y, 3);
        Assert.False(off.activeSelf);
        Assert.True(on.activeSelf);

        // Fuel sits at the origin and swaps the mesh sets, leaving the "off" meshes shown and the
        // "on" meshes hidden, unlike coal.
        Run("call /Train/Hopper WagonCargos.LoadCargo SO/Products/Fuel");
        Assert.Equal("FuelCargo(Clone)", parent.GetChild(0).name);
        Assert.Equal(Vector3.zero, parent.GetChild(0).localPosition);
        Assert.True(off.activeSelf);
        Assert.False(on.activeSelf);

        // Unloading destroys the cargo child and restores the empty-wagon mesh state.
        Run("call /Train/Hopper WagonCargos.UnloadCargo");
        Assert.Equal(0, parent.childCount);
        Assert.False(off.activeSelf);
        Assert.True(on.activeSelf);

        // With entry 1 gone from the Hopper's prefab name list, loading fuel only logs the
        // short-list error and spawns no child.
        Resources.Load<WagonObject>("SO/Vehicles/Hopper").productPrefabsName.RemoveAt(1);
        Run("call /Train/Hopper WagonCargos.LoadCargo SO/Products/Fuel");
        Assert.Contains("Error: Lista nazw prefabow produktow w SO wagonu za mala", Log);
        Assert.Equal(0, parent.childCount);
    }

    [Fact]
    public void WheelMovesTheCamera3UnitsAlongItsForwardPerFrame() {
        Play();
        Transform cam = Find<Camera_Distance>("/Train/Diesel/Camera").transform;
        Vector3 start = cam.position;
        // Each wheel step moves the camera 3 units along its forward, whatever the wheel amount,
        // and waiting adds no further motion.
        Run("scroll 1");
        Near(start + new Vector3(0, 0, 3), cam.position);
        Run("wait 0.1");
        Near(start + new Vector3(0, 0, 3), cam.position);
        // After the 90 degree pitch, forward points straight down, so a negative scroll of -0.5
        // moves the camera 3 units up.
        cam.Rotate(90, 0, 0);
        Run("scroll -0.5");
        Near(start + new Vector3(0, 3, 3), cam.position);
    }

    [Fact]
    public void JointBreaksPast30DegreesEitherWay() {
        Play();
        GameObject barrier = HostConsole.FindPath("/Railway/Barrier");
        GameObject other = new GameObject("Other");
        other.AddComponent<HingeJoint>();
        other.AddComponent<Break_Joint>();
        // At exactly 30 degrees either way both joints survive; at 31 degrees both HingeJoint and
        // Break_Joint are removed from each object.
        barrier.transform.eulerAngles = new Vector3(0, 0, 30);
        other.transform.eulerAngles = new Vector3(0, 0, -30);
        Run("wait 0.1");
        Assert.NotNull(barrier.GetComponent<HingeJoint>());
        Assert.NotNull(other.GetComponent<Break_Joint>());
        barrier.transform.eulerAngles = new Vector3(0, 0, 31);
        other.transform.eulerAngles = new Vector3(0, 0, -31);
        Run("wait 0.02");
        foreach (GameObject go in new[] { barrier, other }) {
            Assert.Null(go.GetComponent<HingeJoint>());
            Assert.Null(go.GetComponent<Break_Joint>());
        }
    }

    [Fact]
    public void MovableObjectsKeepsTheFirstAndAttachesInPlace() {
        Play();
        Transform movable = Find<MovableObjects>("/MovableObjects").transform;
        // A second MovableObjects leaves the first one as Instance.
        new GameObject("Second").AddComponent<MovableObjects>();
        Assert.Equal(movable, MovableObjects.Instance.transform);
        Transform signal = HostConsole.FindPath("/Railway/Signal").transform;
        GameObject barrier = HostConsole.FindPath("/Railway/Barrier");
        Camera_Distance cam = Find<Camera_Distance>("/Train/Diesel/Camera");
        Vector3[] before = { signal.position, barrier.transform.position, cam.transform.position };
        // Signal, barrier and camera are passed as Transform, GameObject and component; each is
        // reparented under the root with its world position kept.
        MovableObjects.AttachTransform(signal);
        MovableObjects.AttachTransform(barrier);
        MovableObjects.AttachTransform(cam);
        Transform[] moved = { signal, barrier.transform, cam.transform };
        for (int i = 0; i < 3; i++) {
            Assert.Equal(movable, moved[i].parent);
            Near(before[i], moved[i].position);
        }
    }

    [Fact]
    public void ObjectOnRailwaySnapsAtStartAndOnEachGameSceneLoaded() {
        Play();
        ObjectOnRailway signal = Find<ObjectOnRailway>("/Railway/Signal");
        // At start the signal snaps to lane point 8 at z 2000.
        Assert.Equal(Find<RailwayLaneController>("/Railway"), signal.info.lane);
        Assert.Equal(8, signal.info.pointIndex);
        Near(new Vector3(0, 0, 2000), signal.transform.position);

        // From (5, 0, 8100) the signal snaps to point 5 at (0, 0, 8000), dropping its sideways
        // offset.
        signal.transform.position = new Vector3(5, 0, 8100);
        Run("call /GameController GameEvents.GameSceneLoaded");
        Assert.Equal(5, signal.info.pointIndex);
        Near(new Vector3(0, 0, 8000), signal.transform.position);

        // While the object is inactive it ignores the event, so its index stays 5 even after it is
        // moved to z 100.
        signal.gameObject.SetActive(false);
        signal.transform.position = new Vector3(5, 0, 100);
        Run("call /GameController GameEvents.GameSceneLoaded");
        Assert.Equal(5, signal.info.pointIndex);
    }
}
