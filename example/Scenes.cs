/*
 * Builds the Menu and Game scenes in code: Register pairs each scene name with a builder, and each
 * builder creates objects, adds the game's components and wires their fields and click listeners.
 * Both builders first call Controller, which makes the persistent GameController only when none
 * exists, so Game can read its mission point lists. Panels go into one PanelsManager through
 * AddPanel, and Item, Platform and Passenger build prefab objects marked by Prefab.Mark. Fill
 * gives each still-null public or serialized engine-widget field a blank child, so it must run
 * after a builder's own assignments and before listeners use its widgets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalnovio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WP = HumanWayPoint.WayPointType;

// The host's part: the Menu and Game scenes, built in code as Unity would load them.
public static class Scenes {
    /// <summary>
    /// Only pairs names with builder methods here; Program loads Menu right after this call.
    /// </summary>
    public static void Register() {
        SceneManager.RegisterScene("Menu", Menu);
        SceneManager.RegisterScene("Game", Game);
    }

    static void Menu() {
        Controller();
        // Panels added below become inactive children of this canvas and entries in pm.panels.
        PanelsManager pm = Go("Canvas").AddComponent<PanelsManager>();
        UIRestoreProfile rp = AddPanel<UIRestoreProfile>(pm, "RestoreProfile");
        // The setup adds the Button before Fill runs inside Item, so the item's button field is
        // already set and gets no blank child.
        rp.restorePointPrefab = Item<RestorePointItem>("RestorePoint", i => i.button = i.gameObject.AddComponent<Button>());
        rp.minScrollRectPos = 0.1f;
        // Runs after restorePointPrefab is set; run earlier, Fill would have put a blank
        // RectTransform child into that still-null field.
        Fill(rp);
        Settings(pm);
        // GemsBox sits under the canvas but is not registered as a panel.
        GemsBox gems = Go("GemsBox", pm.transform).AddComponent<GemsBox>();
        gems.product = Resources.Load<Inapp>("SO/Inapps/Gems100");
        Fill(gems);
        GameObject menu = Go("Menu");
        menu.AddComponent<LoadProfile>();
        Btn(menu.transform, "Play", menu.AddComponent<MainMenu>().PlayClick);
        // Found by the id "Settings", which Settings(pm) gave its panel through AddPanel.
        Btn(menu.transform, "Settings", () => pm.Open(pm.GetPanelById("Settings")));
    }

    static void Game() {
        // Returns at once when the GameController made for Menu survived the load through
        // DontDestroyOnLoad, so its lists are reused.
        Controller();
        GameController gc = GameController.Instance;
        Go("PerksManager").AddComponent<PerksManager>().perksSO = All<PerkObject>("SO/Perks");
        TutorialManager tm = Go("TutorialManager").AddComponent<TutorialManager>();
        tm.dataList = All<TutorialData>("SO/Tutorials");
        tm.display = true;
        tm.lastTutorialPage = Resources.Load<TutorialData>("SO/Tutorials/NextMission");
        GameObject cam = Go("Camera");
        cam.AddComponent<Camera_Distance>();
        // The same Camera goes to CameraManager, which later reparents it onto the spawned train's
        // main loco.
        cam.AddComponent<CameraManager>().mainCamera = cam.AddComponent<Camera>();
        Go("MovableObjects").AddComponent<MovableObjects>();

        Transform map = Go("Map").transform;
        TracksManager tracks = Go("Tracks").AddComponent<TracksManager>();
        tracks.freightMissionPoints = new List<MapMissionPoint>();
        // Each freight point gets two tracks, Track0 at local x 0 and Track1 at x 10, each with a
        // spawn point and start/end triggers.
        foreach (MissionPointObject p in gc.missionPointList) {
            MapMissionPoint mp = Go(p.pointName, tracks.transform).AddComponent<MapMissionPoint>();
            mp.missionPoint = p;
            mp.transform.position = p.position;
            for (int i = 0; i < 2; i++) {
                GameObject t = Go("Track" + i, mp.transform);
                t.transform.localPosition = new Vector3(10 * i, 0, 0);
                mp.tracks.Add(t.AddComponent<TrainSpawnPoint>());
                t.AddComponent<CheckTrack>();
                t.AddComponent<TrainStartMissionPoint>();
                t.AddComponent<TrainEndMissionPoint>();
            }
            tracks.freightMissionPoints.Add(mp);
            // The map marker carries the same MissionPointObject as its track point.
            Marker(map, p.pointName, p.position).freightMissionPointSO = p;
        }
        // Stations lie along z, 2000 m apart as the routes count them; index 9 (the first route's start) at the origin.
        TrainStationPassengersManager sm = Go("Stations").AddComponent<TrainStationPassengersManager>();
        sm.firstPasRoute = Resources.Load<PasRouteObject>("SO/PasRoutes/Route1");
        sm.pasStationTriggerPrefab = Platform();
        sm.pasMapMissionPoints = new List<PasMapMissionPoint>();
        for (int i = 0; i < gc.pasMissionPointList.Count; i++) {
            PasMapMissionPoint mp = Go(gc.pasMissionPointList[i].stationName, sm.transform).AddComponent<PasMapMissionPoint>();
            mp.pasMissionPoint = gc.pasMissionPointList[i];
            // Example: i 0 sits at z 18000, i 9 at 0, and an eleventh point, i 10, at -2000.
            mp.transform.position = new Vector3(0, 0, 2000 * (9 - i));
            sm.pasMapMissionPoints.Add(mp);
            Marker(map, mp.name, mp.transform.position).pasMissionPointSO = mp.pasMissionPoint;
        }
        sm.gameObject.AddComponent<TestDoor>();
        // The line through the stations, a signal that snaps onto it and a barrier that breaks past 30°.
        RailwayLaneController lane = Go("Railway").AddComponent<RailwayLaneController>();
        // The lane points follow list order, so the line runs from the highest z downward.
        lane.points = sm.pasMapMissionPoints.Select(p => p.transform.position).ToList();
        // At x 3 and z 1990 the signal starts 3 m beside, and 10 m from, the station at index 8.
        Go("Signal", lane.transform).AddComponent<ObjectOnRailway>().transform.position = new Vector3(3, 0, 1990);
        GameObject barrier = Go("Barrier", lane.transform);
        barrier.AddComponent<HingeJoint>();
        barrier.AddComponent<Break_Joint>();
        NPCSpawner npc = Go("NPCSpawner").AddComponent<NPCSpawner>();
        npc.malePrefabs = new List<GameObject> { Passenger("Man") };
        npc.femalePrefabs = new List<GameObject> { Passenger("Woman") };
        npc.maleTextures = new List<Texture> { new Texture() };
        npc.femaleTextures = new List<Texture> { new Texture() };
        // The chained assignment sets all four random ranges to 3.
        npc.maleShirtMaxRandomX = npc.malePantsMaxRandomZ = npc.femaleShirtMaxRandomX = npc.femalePantsMaxRandomZ = 3;

        // The Game scene builds its own canvas and PanelsManager.
        PanelsManager pm = Go("Canvas").AddComponent<PanelsManager>();
        Transform canvas = pm.transform;
        // These button, price-button and schedule prefabs are built once and shared by the
        // missions, jobs, pause and workshop panels.
        RectTransform ok = Item<ModalWindowButton>("Button", ModalButton), gray = Item<ModalWindowButton>("GrayButton", ModalButton);
        RectTransform priced = Item<ModalWindowButtonWithPrice>("PriceButton", ModalButton);
        RectTransform header = Item<RectTransform>("ScheduleHeader"), row = Item<PasMissionScheduleBox>("ScheduleRow");
        // Both workshops come from one builder and differ only by id; only the garage is kept, for
        // the missions and jobs panels.
        UIWorkshop garage = Workshop(pm, "SquadGarage", ok, gray, priced);
        Workshop(pm, "ConsistEditor", ok, gray, priced);

        UIMissions ms = AddPanel<UIMissions>(pm, "Missions");
        ms.uIsquadGarage = garage;
        ms.missionPasItemPrefab = Item<MissionPasItem>("MissionPasItem", i => i.toggle = i.gameObject.AddComponent<Toggle>());
        ms.missionFreightItemPrefab = Item<MissionFreightItem>("MissionFreightItem", i => i.toggle = i.gameObject.AddComponent<Toggle>());
        // ok serves both as the modal button prefab and as noMissionButton.
        ms.modalButtonPrefab = ms.noMissionButton = ok;
        ms.modalGrayButtonPrefab = gray;
        ms.MissionPointNameUI = Go("PointName", ms.transform).AddComponent<UIText>();
        ms.missionsListContainer = Go("List", ms.transform).AddComponent<RectTransform>();
        ms.selectMissionButton = Rect(Btn(ms.transform, "Select", ms.SelectMissionClick));
        ms.prevCityButton = Rect(Btn(ms.transform, "Prev", ms.PrevPointClick));
        ms.nextCityButton = Rect(Btn(ms.transform, "Next", ms.NextPointClick));
        // Fill runs after every widget field above is assigned, so only the remaining ones get
        // blank children.
        Fill(ms);
        Btn(ms.transform, "Passengers", () => ms.DisplayPasMissions(-1));
        Btn(ms.transform, "Freight", () => ms.DisplayFreightMissions(-1));
        Btn(ms.transform, "Garage", () => pm.Open(garage));
        Btn(ms.transform, "Drive", ms.ClickDrive);

        UIPasJobs pj = AddPanel<UIPasJobs>(pm, "PasJobs");
        pj.modalButtonPrefab = ok;
        pj.pasMissionItemPrefab = Item<PasJobsSingleMission>("PasJobsItem", i => i.toggle = i.gameObject.AddComponent<Toggle>());
        pj.pasMissionScheduleHeaderItemPrefab = header;
        pj.pasMissionScheduleItemPrefab = row;
        Fill(pj);
        // rideButton exists only after Fill above, so the listener is added afterwards; it calls
        // the garage's Ride.
        pj.rideButton.onClick.AddListener(garage.Ride);
        Btn(pj.transform, "Select", pj.SelectMissionClick);
        Btn(pj.transform, "Back", pm.Back);

        UIPause pause = AddPanel<UIPause>(pm, "Pause");
        pause.PasMissionScheduleHeaderBoxPrefab = header;
        pause.PasMissionScheduleBoxPrefab = row;
        pause.pauseMissionItemPrefab = Item<PauseMissionItem>("PauseMissionItem", i => i.button = i.gameObject.AddComponent<Button>());
        pause.modalButtonPrefab = ok;
        pause.modalButtonWithPricePrefab = priced;
        pause.modalCancelButtonPrefab = gray;
        Fill(pause);
        // Each kind's widgets sit in its container, so the one hidden hides them too.
        foreach (Component c in new Component[] { pause.contentPasMissionSchedule, pause.missionSchedule, pause.scrollRectSchedule, pause.pasDistanceProgressPercent, pause.pasDistanceProgressSlider }) {
            // SetParent with false keeps each widget's local placement under its new container.
            c.transform.SetParent(pause.pasMissionContainer, false);
        }
        foreach (Component c in new Component[] { pause.dropdownContent, pause.destinationUI, pause.cargoUI, pause.distanceUI, pause.freightDistanceProgressPercent, pause.freightDistanceProgressSlider, pause.timeLeftUI, pause.freightDropdownLabelUI }) {
            c.transform.SetParent(pause.freightMissionsContainer, false);
        }
        Btn(pause.transform, "Resume", pause.ResumeGame);
        Btn(pause.transform, "Cancel", pause.ClickCancel);
        Btn(pause.transform, "Menu", pause.GoToMenu);

        UIProfile profile = AddPanel<UIProfile>(pm, "Profile");
        profile.perkItemPrefab = Item<PerkItem>("PerkItem");
        Fill(profile);
        Btn(profile.transform, "Back", pm.Back);
        // Fill returns its argument, so the completed panel can be filled and given its Ok button
        // in one line.
        Btn(Fill(AddPanel<UIPasMissionCompleted>(pm, "PasMissionCompleted")).transform, "Ok", pm.Back);
        // A second Settings panel, this time in the Game canvas's PanelsManager.
        Settings(pm);
        UIProfileObsolete old = AddPanel<UIProfileObsolete>(pm, "ProfileObsolete");
        old.perkPrefab = Item<RectTransform>("Perk");
        Btn(Fill(old).transform, "Close", old.ClosePanel);

        // The modal window sits on the canvas but is not added to pm.panels.
        Fill(Go("ModalWindow", canvas).AddComponent<ModalWindow>());
        UITutorialPopup tp = Go("Tutorial", canvas).AddComponent<UITutorialPopup>();
        // The popup starts inactive; its Text and Close button are created inside it.
        tp.popup = Go("Popup", tp.transform, false);
        tp.text = Go("Text", tp.popup.transform).AddComponent<Text>();
        Btn(tp.popup.transform, "Close", tp.Close);

        // Built last, so these components are added after every panel and widget above exists.
        GameObject init = Go("Init");
        init.AddComponent<InitProfile>();
        init.AddComponent<MissionPanelInit>();
    }

    // The DontDestroyOnLoad controller with the game's lists and the event hubs; made once.
    static void Controller() {
        // Any GameController already present, such as Menu's kept through DontDestroyOnLoad, stops
        // the build here, so its lists and hubs are set only once.
        if (Object.FindObjectOfType<GameController>() != null) {
            return;
        }
        GameObject go = Go("GameController");
        GameController gc = go.AddComponent<GameController>();
        gc.environmentConfiguration = Resources.Load<EnvironmentConfiguration>("SO/EnvironmentConfiguration");
        gc.missionPointList = All<MissionPointObject>("SO/MissionPoints");
        gc.pasMissionPointList = All<PasMissionPointObject>("SO/PasMissionPoints");
        // Both lists load from the same folder; LoadAll<T> returns only assets of type T, so the
        // folder splits into locos and wagons.
        gc.locoList = All<DieselLocoObject>("SO/Vehicles");
        gc.wagonList = All<WagonObject>("SO/Vehicles");
        // The starting squad is the Diesel asset followed by the Coach asset.
        gc.firstSquad = new List<RailVehicleObject> { Resources.Load<RailVehicleObject>("SO/Vehicles/Diesel"), Resources.Load<RailVehicleObject>("SO/Vehicles/Coach") };
        // The event hubs live on the same persistent object, so they survive scene loads with it.
        go.AddComponent<GameEvents>();
        go.AddComponent<TrainEvents>();
        go.AddComponent<HUDEvents>();
    }

    /// <summary>
    /// Called once per scene builder, so each PanelsManager gets its own Settings panel.
    /// </summary>
    static void Settings(PanelsManager pm) {
        UISettings s = Fill(AddPanel<UISettings>(pm, "Settings"));
        // The lambdas drop the slider's float so the parameterless handlers fit onValueChanged.
        s.soundSlider.onValueChanged.AddListener(v => s.SoundChanged());
        s.musicSlider.onValueChanged.AddListener(v => s.MusicChanged());
        Btn(s.transform, "Back", s.Back);
    }

    static UIWorkshop Workshop(PanelsManager pm, string id, RectTransform ok, RectTransform no, RectTransform priced) {
        UIWorkshop w = AddPanel<UIWorkshop>(pm, id);
        w.garageSlotPrefab = Item<GarageSlot>("GarageSlot");
        w.garageDisconectedDividerPrefab = Item<RectTransform>("Divider");
        w.GarageVehicleItemRamkaPrefab = Item<RectTransform>("Frame");
        // The vehicle item gets a FixRefuel child with a Button, and fixRefuelIcon holds that
        // child's GameObject.
        w.GarageVehicleItemTrescPrefab = Item<UIWorkshopVehicleItem>("Vehicle", i => i.fixRefuelIcon = Go("FixRefuel", i.transform).AddComponent<Button>().gameObject);
        w.modalButtonPrefab = ok;
        w.modalNoButtonPrefab = no;
        // One priced prefab serves both the yes and the no priced button.
        w.modalButtonWithPricePrefab = w.modalNoButtonWithPricePrefab = priced;
        w.FixBrakesPerPercentInapp = Resources.Load<Inapp>("SO/Inapps/FixBrakesPerPercent");
        w.FixEnginePerPercentInapp = Resources.Load<Inapp>("SO/Inapps/FixEnginePerPercent");
        w.RefuelPer10GallonsInapp = Resources.Load<Inapp>("SO/Inapps/RefuelPer10Gallons");
        // The popup is created inactive and filled before it is assigned.
        w.WorkshopPopup = Fill(Go("Popup", w.transform, false).AddComponent<UIWorkshopPopup>());
        Btn(w.WorkshopPopup.transform, "Close", w.WorkshopPopup.Close);
        w.squadEditDisabled = Rect(Btn(w.transform, "EditDisabled", w.squadEditDisabledClick));
        w.squadButtScrollRect = Go("SquadArrows", w.transform).AddComponent<HorizontalButtScrollRect>();
        Fill(w);
        // squadScrollRect is created by Fill(w), so it can only be handed to the arrows after that
        // call.
        w.squadButtScrollRect.scrollRect = w.squadScrollRect;
        // Each price sits on its button and hides with it; fixing and refuelling are the garage's (view
        // mode), not the editor's.
        bool view = id == "SquadGarage";
        // Each entry pairs a fix-all button and its price text, both fields Fill has just created,
        // with the matching click handler.
        var fixAll = new (Button b, Text price, UnityAction click)[] {
            (w.locosFixAllEnginesButton, w.locosFixAllEnginesPrice, w.LocosFixAllEnginesClick),
            (w.locosFixAllBrakesButton, w.locosFixAllBrakesPrice, w.LocosFixAllBrakesClick),
            (w.locosRefuelAllButton, w.locosRefuelAllPrice, w.LocosRefuelAllClick),
            (w.wagonsFixAllBrakesButton, w.wagonsFixAllBrakesPrice, w.WagonsFixAllBrakesClick),
            (w.onMapFixAllEnginesButton, w.onMapFixAllEnginesPrice, w.OnMapFixAllEnginesClick),
            (w.onMapFixAllBrakesButton, w.onMapFixAllBrakesPrice, w.OnMapFixAllBrakesClick),
            (w.onMapRefuelAllButton, w.onMapRefuelAllPrice, w.OnMapRefuelAllClick) };
        foreach (var f in fixAll) {
            f.b.onClick.AddListener(f.click);
            f.price.transform.SetParent(f.b.transform, false);
            // In the ConsistEditor workshop every fix-all button is deactivated, and its price
            // with it.
            f.b.gameObject.SetActive(view);
        }
        // The garage gets an Edit button, the editor a Save button.
        Btn(w.transform, view ? "Edit" : "Save", view ? w.EditClick : w.SaveClick);
        Btn(w.transform, "Back", w.CancelOrBackClick);
        Btn(w.transform, "Ride", w.Ride);
        return w;
    }

    // The platform placed at the current stop (PasMission.SelectPlatform), with the passengers' walkways:
    // coming Spawner -> Paths (WalkA or WalkB) -> Gate (one at a time) -> Wait (loops until the doors open,
    // then leads to Doors) -> the nearest of Door1/Door2 (End);
    // leaving: Doors is also where they appear, then the nearest Leave -> Exit (End).
    static GameObject Platform() {
        // Made with new GameObject rather than Go, so the root has no parent.
        GameObject go = new GameObject("Platform");
        Transform t = go.transform;
        // Way's arguments are built first, so Door1 and Door2 exist before Doors lists them as
        // next points.
        HumanWayPoint doors = Way(t, "Doors", WP.NearestContainer, 4, -10, Way(t, "Door1", WP.End, 2, -15), Way(t, "Door2", WP.End, 2, -30));
        doors.register = HumanWayPoint.Register.AsComingWaypointsContainer;
        HumanWayPoint wait = Way(t, "Wait", WP.Regular, 7, -10);
        wait.register = HumanWayPoint.Register.AsFirstComingWaypoint;
        // Wait lists itself as its only next point, which makes the loop.
        wait.nextWayPoints.Add(wait.gameObject);
        HumanWayPoint gate = Way(t, "Gate", WP.Sequencer, 9, -10, wait);
        Way(t, "Spawner", WP.Spawner, 20, -10, Way(t, "Paths", WP.RandomContainer, 20, -10, Way(t, "WalkA", WP.Regular, 14, -9, gate), Way(t, "WalkB", WP.Regular, 14, -11, gate)));
        // register is set on Leave, the waypoint this Way call returns, not on Exit.
        Way(t, "Leave", WP.Regular, 7, -25, Way(t, "Exit", WP.End, 20, -25)).register = HumanWayPoint.Register.AsFirstLevingWaypoint;
        Prefab.Mark(go);
        return go;
    }

    static HumanWayPoint Way(Transform parent, string name, WP type, float x, float z, params HumanWayPoint[] next) {
        // Placed at x and z on the parent's plane with y 0; next points are stored as their
        // GameObjects, in argument order.
        HumanWayPoint w = Go(name, parent).AddComponent<HumanWayPoint>();
        w.transform.localPosition = new Vector3(x, 0, z);
        w.wayPointType = type;
        w.nextWayPoints.AddRange(next.Select(n => n.gameObject));
        return w;
    }

    static GameObject Passenger(string name) {
        GameObject go = new GameObject(name);
        // Layer 20 is set on the root only; the Body child stays on the default layer.
        go.layer = 20;
        go.AddComponent<HumanControl>();
        go.AddComponent<HumanUI>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<Collider>();
        go.AddComponent<Animator>();
        Go("Body", go.transform).AddComponent<SkinnedMeshRenderer>();
        Prefab.Mark(go);
        return go;
    }

    static UIMissionPoint Marker(Transform map, string name, Vector3 at) {
        // Filled first, then moved to the world position at.
        UIMissionPoint m = Fill(Go(name, map).AddComponent<UIMissionPoint>());
        m.transform.position = at;
        return m;
    }

    static void ModalButton(ModalWindowButton b) {
        b.button = b.gameObject.AddComponent<Button>();
    }

    static T AddPanel<T>(PanelsManager pm, string id) where T : Panel {
        // Panels start inactive, and the id is the same string as the object name.
        T p = Go(id, pm.transform, false).AddComponent<T>();
        p.id = id;
        pm.panels.Add(p);
        return p;
    }

    // An item prefab: a RectTransform root with T, set up, its widgets filled, marked as an asset.
    static RectTransform Item<T>(string name, System.Action<T> setup = null) where T : Component {
        GameObject go = new GameObject(name);
        RectTransform rt = go.AddComponent<RectTransform>();
        T c = go.AddComponent<T>();
        // setup runs before Fill, so fields it assigns are kept rather than replaced by blanks.
        setup?.Invoke(c);
        Fill(c);
        Prefab.Mark(go);
        return rt;
    }

    // A blank child for each null engine-widget field (GameObject, Text, Button, RectTransform ...) of c.
    static T Fill<T>(T c) where T : Component {
        Assembly engine = typeof(GameObject).Assembly;
        // Walks from the runtime type up its base types and stops at the first engine type, such
        // as MonoBehaviour, so inherited game fields are filled too.
        for (System.Type t = c.GetType(); t.Assembly != engine; t = t.BaseType) {
            // DeclaredOnly keeps each field to the one class that declares it, so none is visited
            // twice.
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                System.Type ft = f.FieldType;
                // A List<GameObject> or a float field is neither GameObject nor Component, so it
                // is skipped.
                bool widget = ft.Assembly == engine && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft));
                if (widget && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null) {
                    GameObject go = Go(f.Name, c.transform);
                    // A GameObject field takes the child itself; a component field takes a new
                    // component of the field's exact type on that child.
                    f.SetValue(c, ft == typeof(GameObject) ? go : go.AddComponent(ft));
                }
            }
        }
        return c;
    }

    static Button Btn(Transform parent, string name, UnityAction click) {
        Button b = Go(name, parent).AddComponent<Button>();
        b.onClick.AddListener(click);
        return b;
    }

    static GameObject Go(string name, Transform parent = null, bool active = true) {
        GameObject go = new GameObject(name);
        // false keeps local coordinates; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static RectTransform Rect(Component c) {
        return (RectTransform)c.transform;
    }

    static List<T> All<T>(string folder) where T : Object {
        return Resources.LoadAll<T>(folder).ToList();
    }
}
