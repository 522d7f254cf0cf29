/*
 * Drives the squad garage and the consist editor: how owned vehicles are grouped and numbered,
 * bulk repair and refuel prices and purchases, editing the train and cancelling back to a
 * snapshot, refusals while missions are on or while the train is moving or away from a station,
 * and respawning the train on Ride. Helpers add vehicles to the current Profile before the garage
 * opens, and Groups and Icons read the built UI back as short strings for comparison.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorkshopTests : GameTest {
    /// <summary>
    /// G is the path prefix of the garage and E that of the consist editor.
    /// </summary>
    const string G = "/Canvas/SquadGarage/", E = "/Canvas/ConsistEditor/";
    /// <summary>
    /// First is the first vehicle of the squad container; Remove is appended to a vehicle path to
    /// reach its remove button.
    /// </summary>
    const string First = "squadContainer/Frame(Clone)/Vehicle(Clone)", Remove = "/removeButton";

    /// <summary>
    /// Adds a Diesel to the owned locos only, not to the train; by default the brakes are 100 and
    /// the fuel is 1000.
    /// </summary>
    static PlayerDieselLoco Loco(int brake = 100, float fuel = 1000) {
        var l = new PlayerDieselLoco(Resources.Load<DieselLocoObject>("SO/Vehicles/Diesel")) { brakeState = brake, fuel = fuel };
        Profile.playerLocos.Add(l);
        return l;
    }

    static PlayerWagon Wagon(string model, int brake = 100, long unlock = 0) {
        // The wagon is added outside the train, so the tests later find it in the wagons
        // container.
        PlayerWagon w = AddWagon(model, false);
        w.brakeState = brake;
        w.unlockTime = unlock;
        return w;
    }

    static List<PlayerRailVehicle> Train { get { return Profile.playerSquad.playerRailVehicles; } }
    /// <summary>
    /// The first owned loco, which after start is the loco in the squad.
    /// </summary>
    static PlayerDieselLoco Main { get { return (PlayerDieselLoco)Profile.playerLocos[0]; } }
    static int Coins { get { return Profile.profileData.coins; } }

    static void Click(params string[] paths) { Run(paths.Select(p => "click " + p).ToArray()); }
    static void Garage() { Run("wait 3.1", "click /Canvas/Missions/Garage"); }
    /// <summary>
    /// Reads a bulk button's price: "locosFixAllBrakes" reads G +
    /// "locosFixAllBrakesButton/locosFixAllBrakesPrice".
    /// </summary>
    static string Sum(string name) { return Text(G + name + "Button/" + name + "Price"); }

    /// <summary>
    /// Records only the state changes raised while act runs.
    /// </summary>
    static List<GameController.GameState> States(System.Action act) {
        var states = new List<GameController.GameState>();
        GameEvents.GameStateAction add = states.Add;
        GameEvents.OnGameStateChange += add;
        act();
        GameEvents.OnGameStateChange -= add;
        return states;
    }

    // Each frame of a container as its model and the numbers shown, e.g. "Hopper 411V:1,2".
    static string[] Groups(string container) {
        // GarageSlot children are drop targets, not frames, so they are skipped; each frame is
        // named after its first item.
        return HostConsole.FindPath(container).transform.Cast<Transform>().Where(f => f.GetComponent<GarageSlot>() == null)
            .Select(f => f.GetComponentsInChildren<UIWorkshopVehicleItem>()).Select(items => items[0].nameLabel.text + ":" +
                string.Join(",", items.Select(i => i.countValueUI.text))).ToArray();
    }

    static string[] Icons(string container) {
        return HostConsole.FindPath(container).GetComponentsInChildren<UIWorkshopVehicleItem>().Where(i => i.fixRefuelIcon.activeSelf)
            .Select(i => i.nameLabel.text).ToArray();
    }

    [Fact]
    public void ViewGroupsAndNumbersVehiclesWithIconsAndPriceSums() {
        Play();
        Loco(70); Loco();
        Wagon("Hopper", 100, 5); Wagon("Hopper"); Wagon("Coach", 90); Wagon("Hopper");
        Main.engineState = 80; Main.fuel = 500;
        var states = States(Garage);
        // The loco in the squad is not in the owned list; the two added locos share one frame,
        // numbered 1 and 2.
        Assert.Equal(new[] { "SM42 Diesel:1,2" }, Groups(G + "locosContainer"));
        // The three hoppers end up in two frames, of two and one.
        Assert.Equal(new[] { "Coach 112A:1", "Hopper 411V:1,2", "Hopper 411V:1" }, Groups(G + "wagonsContainer"));
        Assert.Equal(new[] { "SM42 Diesel:", "Coach 112A:" }, Groups(G + "squadContainer"));
        // Icons mark the loco at brake 70, the coach at 90 and Main, whose engine and fuel are
        // low.
        Assert.Equal(new[] { "SM42 Diesel", "Coach 112A", "SM42 Diesel" }, Icons(G));
        // These prices work out to 5 coins per missing brake point (70 → 150, 90 → 50) and 10 per
        // missing engine point (80 → 200).
        Assert.Equal("150", Sum("locosFixAllBrakes"));
        Assert.False(Active(G + "locosFixAllEnginesButton") || Active(G + "locosRefuelAllButton") || Active(G + "onMapFixAllBrakesButton"));
        Assert.Equal("50", Sum("wagonsFixAllBrakes"));
        Assert.Equal("200", Sum("onMapFixAllEngines"));
        Assert.Equal("150", Sum("onMapRefuelAll"));
        // Opening the garage leaves the game in the Garage state, with the squad scrolled to its
        // right end.
        Assert.Equal(GameController.GameState.Garage, states.Last());
        Assert.Equal(1f, Find<ScrollRect>(G + "squadScrollRect").horizontalNormalizedPosition);
        Assert.Equal("PRESS EDIT TO CHANGE YOUR CONSIST.", Text("/Canvas/Tutorial/Popup/Text"));
    }

    [Fact]
    public void FixAndRefuelBuyPerVehicleWithTheBalanceLeft() {
        Play();
        var a = Loco(50, 995); var b = Loco(70); Loco();
        Main.engineState = 90; Main.fuel = 0;
        Profile.profileData.coins = 200;
        bool refuelled = false;
        TrainEvents.TrainAction onRefuel = () => refuelled = true;
        TrainEvents.OnRefuelTrain += onRefuel;
        Garage();
        // The brakes need 50 + 30 missing points, which at 5 coins each gives 400.
        Assert.Equal("400", Sum("locosFixAllBrakes"));
        // Vehicles are paid one at a time while the balance lasts: with 200 coins, a (250) is
        // skipped and b (150) is fixed, leaving 50, and a's 250 is still on the button.
        Click(G + "locosFixAllBrakesButton");
        Assert.Equal(new[] { 50, 100 }, new[] { a.brakeState, b.brakeState });
        Assert.Equal(50, Coins);
        Assert.Equal("250", Sum("locosFixAllBrakes"));
        Assert.Equal(50, Saved.profileData.coins);
        // The engine repair costs 100, more than the 50 left, so nothing changes.
        Click(G + "onMapFixAllEnginesButton");
        Assert.Equal(90, Main.engineState);
        Assert.Equal(50, Coins);

        Assert.Equal("3", Sum("locosRefuelAll"));
        Click(G + "locosRefuelAllButton");
        Assert.Equal(1000f, a.fuel);
        // Topping up a's last 5 fuel costs 3 and does not raise the refuel event.
        Assert.Equal(47, Coins);
        Assert.False(refuelled);
        Assert.Equal("300", Sum("onMapRefuelAll"));
        // Refuelling the train on the map raises the refuel event and goes through even with 47
        // coins, saving a balance of -253; the button then hides.
        Click(G + "onMapRefuelAllButton");
        TrainEvents.OnRefuelTrain -= onRefuel;
        Assert.True(refuelled);
        Assert.Equal(1000f, Main.fuel);
        Assert.Equal(-253, Saved.profileData.coins);
        Assert.False(Active(G + "onMapRefuelAllButton"));
    }

    [Fact]
    public void EditConnectsAndDisconnectsAndCancelRestoresTheSnapshot() {
        Play();
        var hopper = Wagon("Hopper", 50);
        var coach = (PlayerWagon)Train[1];
        coach.pasMission = new PasMission();
        Main.brakeState = 50;
        Garage();
        // Going back with no change asks nothing.
        Click(G + "Edit", E + "Back");
        Assert.True(Active(G));
        Assert.False(Active("/Canvas/ModalWindow"));
        Click(G + "Edit");
        Assert.False(Active(G));
        Assert.Empty(Icons(E));
        // The squad has one slot at its front and one at its end.
        Assert.Equal(new[] { true, false }, Find<RectTransform>(E + "squadContainer").GetComponentsInChildren<GarageSlot>().Select(s => s.begin));
        // Dropping the hopper on the front slot puts it ahead of Main and marks the squad as
        // changed.
        Click(E + "wagonsContainer/Frame(Clone)/Vehicle(Clone)", E + "squadContainer/GarageSlot(Clone)");
        Assert.Equal(new PlayerRailVehicle[] { hopper, Main, coach }, Train);
        Assert.True(Profile.playerSquad.squadChanged);
        // Dropping the first vehicle on the end slot moves it behind the coach.
        Click(E + First, E + "squadContainer/GarageSlot(Clone)[1]");
        Assert.Equal(new PlayerRailVehicle[] { Main, coach, hopper }, Train);

        // Removing the coach clears its passenger mission, detaches the camera and saves the two
        // remaining vehicles; the coach goes back to the wagons list.
        Click(E + "squadContainer/Frame(Clone)[1]/Vehicle(Clone)" + Remove);
        Assert.Equal(new PlayerRailVehicle[] { Main, hopper }, Train);
        Assert.Null(coach.pasMission);
        Assert.Null(CameraManager.Instance.mainCamera.transform.parent);
        Assert.Equal(2, Saved.playerSquad.playerRailVehicles.Count);
        Assert.Equal(new[] { "Coach 112A:1" }, Groups(E + "wagonsContainer"));

        Click(E + "Back");
        Assert.Equal("This will abandon any changes made to the consist. Continue?", ModalText);
        // After the abandon prompt, the No answer brings back the snapshot taken on Edit, even
        // though the removal had been saved, and clears the changed flag.
        Run(No);
        Assert.Equal(new PlayerRailVehicle[] { Main, coach }, Train);
        Assert.False(Profile.playerSquad.squadChanged);
        Assert.True(Active(G));
        Assert.False(Active(E));
        // A consist saved in the editor but never ridden is still dropped when the garage is left
        // through the prompt.
        Click(G + "Edit", E + "wagonsContainer/Frame(Clone)/Vehicle(Clone)", E + "squadContainer/GarageSlot(Clone)[1]", E + "Save", G + "Back");
        Assert.Equal("This will abandon any changes made to the consist. Continue?", ModalText);
        Run(No);
        Assert.True(Active("/Canvas/Missions"));
        Assert.Equal(new PlayerRailVehicle[] { Main, coach }, Train);
    }

    [Fact]
    public void DisconnectIsRefusedWhileACargoOrAPassengerMissionIsOn() {
        Play();
        PickPasMission();
        Profile.currentPasMission.currentElementIndex = 1;
        var hopper = AddWagon("Hopper");
        var points = GameController.Instance.missionPointList;
        hopper.mission = new MissionSlot { id = MissionSlot.NextId(), profit = 400, missionPoint = points[0], destination = points[1],
            product = Resources.Load<ProductObject>("SO/Products/Coal"), missionState = MissionSlot.MissionState.TrainLoaded };
        Profile.CurrentMissions.Add(hopper.mission);
        var stray = Loco();
        // The same stray loco is put in two extra squads for the last step.
        Profile.playerSquads.Add(new PlayerSquad { playerRailVehicles = { stray } });
        Profile.playerSquads.Add(new PlayerSquad { playerRailVehicles = { stray } });
        Open("SquadGarage");
        Click(G + "Edit");
        string hopperRemove = E + "squadContainer/Frame(Clone)[2]/Vehicle(Clone)" + Remove;

        // Removing a loaded car asks first and shows a price of 100; No keeps the mission.
        Click(hopperRemove);
        Assert.Equal("This car is loaded, removing it will cancel the mission for its cargo. Continue?", ModalText);
        Assert.Equal("100", Text(Price));
        Run(No);
        Assert.Same(hopper.mission, Profile.CurrentMissions.Single());
        Click(hopperRemove);
        // The priced answer cancels the cargo mission for 100 coins (5000 → 4900) but keeps the
        // car in the train.
        Run(PricedYes);
        Assert.Contains(hopper, Train);
        Assert.Null(hopper.mission);
        Assert.Empty(Profile.CurrentMissions);
        Assert.Equal(4900, Coins);

        Click(E + First + Remove);
        // With a passenger mission on, the removal instead offers to cancel the mission; paying
        // 100 more cancels it and leaves all 3 vehicles.
        Assert.StartsWith("You can't modify the consist with an active Passenger mission.", ModalText);
        Run(PricedYes);
        Assert.Null(Profile.currentPasMission);
        Assert.Equal(4800, Coins);
        Assert.Equal(3, Train.Count);

        // Removing the stray loco from the owned list empties every squad in playerSquads, without
        // marking the current squad as changed.
        Click(E + "locosContainer/Frame(Clone)/Vehicle(Clone)" + Remove);
        Assert.All(Profile.playerSquads, s => Assert.Empty(s.playerRailVehicles));
        Assert.False(Profile.playerSquad.squadChanged);
    }

    [Fact]
    public void RideRefusesAnEmptyOrLoclessTrainAndRespawnsAChangedOne() {
        Play();
        var old = GameController.Instance.CurrentTrainSquad;
        Garage();
        Click(G + "Ride");
        // Ride with no change logs a refusal and keeps the same train.
        Assert.Contains("Consist has not changed!", Log);
        Assert.Same(old, GameController.Instance.CurrentTrainSquad);
        Open("SquadGarage");
        Click(G + "Edit", E + First + Remove, E + First + Remove, E + "Save");
        Assert.Equal("You can't save an empty consist", ModalText);
        // Saving an empty consist is refused, and a consist without a loco is refused on Ride,
        // with the editor staying open.
        Run(Yes);
        Click(E + "wagonsContainer/Frame(Clone)/Vehicle(Clone)", E + "squadContainer/GarageSlot(Clone)", E + "Ride");
        Assert.Equal("You need to have at least one locomotive in your consist", ModalText);
        Assert.True(Active(E));
        // Unity's == treats a destroyed object as null, so this shows that the old train still
        // exists.
        Assert.True(old != null);
        Run(Yes);
        Click(E + "locosContainer/Frame(Clone)/Vehicle(Clone)", E + "squadContainer/GarageSlot(Clone)");
        // Time is stopped here to show that Ride sets the time scale back to 1.
        Time.timeScale = 0;
        var states = States(() => Click(E + "Ride"));
        var train = GameController.Instance.CurrentTrainSquad;
        // The old train has been destroyed and a new one spawned, Diesel first then Coach, with
        // the camera parented to its main loco.
        Assert.True(old == null);
        Assert.Equal(new[] { "Diesel", "Coach" }, train.transform.Cast<Transform>().Select(t => t.name));
        Assert.Same(train.GetMainLoco.transform, CameraManager.Instance.mainCamera.transform.parent);
        Assert.False(Profile.playerSquad.squadChanged);
        Assert.Contains(GameController.GameState.Game, states);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Active(G) || Active(E));
    }

    [Fact]
    public void EditNeedsAStoppedTrainAtAStationUnlessCheatsAndAwayOffersDisassemble() {
        Play();
        // A speed of -5 disables Edit and shows the stop message.
        Run("set /Train TrainEngine.currentSpeed -5");
        Garage();
        Click(G + "EditDisabled");
        Assert.Equal("You have to stop the train to service your train", ModalText);
        Run(Yes);
        Click(G + "Back");
        // With cheats on, the same moving train may be edited.
        Run("set /GameController GameController.cheatsEnabled true", "click /Canvas/Missions/Garage");
        Assert.False(Active(G + "EditDisabled"));
        Click(G + "Back");
        // A speed of 0.05 already counts as stopped.
        Run("set /GameController GameController.cheatsEnabled false", "set /Train TrainEngine.currentSpeed 0.05", "click /Canvas/Missions/Garage");
        Assert.False(Active(G + "EditDisabled"));
        Click(G + "Back");

        PickPasMission();
        // Moving the train to x = 600 puts it away from any station.
        GameController.Instance.CurrentTrainSquad.transform.position = new Vector3(600, 0, 0);
        Open("SquadGarage");
        Click(G + "EditDisabled");
        Assert.Equal("You have to be at a station or a freight yard to service your train", ModalText);
        Run(No);
        // Declining the station message leads to an offer to take the train apart for 200 coins.
        Assert.Equal("200", Text(Price));
        // Paying empties the train, cancels the passenger mission, detaches the camera and returns
        // the loco to the owned list.
        Run(PricedYes);
        Assert.Empty(Train);
        Assert.Null(Profile.currentPasMission);
        Assert.Null(CameraManager.Instance.mainCamera.transform.parent);
        Assert.Equal(4800, Coins);
        Assert.Equal(new[] { "SM42 Diesel:1" }, Groups(G + "locosContainer"));
        Assert.Empty(Groups(G + "squadContainer"));
        Click(G + "Ride");
        Assert.Equal("You can't save an empty consist", ModalText);
        // Ride on the empty consist is refused, and the train object stays in the scene.
        Assert.True(GameController.Instance.CurrentTrainSquad != null);
    }

    [Fact]
    public void FixRefuelOpensThePopupForTheModel() {
        Play();
        Main.brakeState = 90;
        Garage();
        // The per-vehicle fix and refuel button opens the popup titled with that vehicle's model.
        Click(G + First + "/FixRefuel");
        Assert.True(Active(G + "Popup"));
        Assert.Equal("SM42 Diesel", Text(G + "Popup/header"));
    }
}
