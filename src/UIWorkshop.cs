/*
 * Runs the garage screen that lists detached locomotives, detached non-abandoned wagons and the
 * current consist in three containers, rebuilding each from the profile on every refresh. Opening
 * snapshots the consist's vehicle list so that Cancel can restore it, and passing any open
 * parameters switches the screen to edit mode. In view mode it adds up repair and refuel prices
 * and shows "fix all" buttons. Their handlers make one purchase per vehicle against the profile's
 * coins, passed by reference, then redraw and autosave. Edits set squadChanged, which drives the
 * discard prompt on Cancel and the respawn in Ride.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnovio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIWorkshop : SimplePanel
{
	public RectTransform locosContainer;
	public RectTransform wagonsContainer;
	public RectTransform squadContainer;

	public RectTransform FreightInfoPanelContent;

	public ScrollRect locosScrollRect;
	public ScrollRect wagonsScrollRect;
	public ScrollRect squadScrollRect;
	public HorizontalButtScrollRect squadButtScrollRect;

	public UIWorkshopPopup WorkshopPopup;

	public UIWorkshopVehicleItem draggedItem;
	public RectTransform squadEditDisabled;
	public RectTransform onTopHandler;

	[Header("Fix and Refuel prices on buttons")]
	public Text locosFixAllEnginesPrice;
	public Text locosFixAllBrakesPrice;
	public Text locosRefuelAllPrice;

	public Text wagonsFixAllBrakesPrice;

	public Text onMapFixAllEnginesPrice;
	public Text onMapFixAllBrakesPrice;
	public Text onMapRefuelAllPrice;

	[Header("Fix and Refuel buttons")]
	public Button locosFixAllEnginesButton;
	public Button locosFixAllBrakesButton;
	public Button locosRefuelAllButton;

	public Button wagonsFixAllBrakesButton;

	public Button onMapFixAllEnginesButton;
	public Button onMapFixAllBrakesButton;
	public Button onMapRefuelAllButton;

	[Header("Prefabs")]
	public RectTransform garageSlotPrefab;
	public RectTransform garageDisconectedDividerPrefab;

	public RectTransform GarageVehicleItemRamkaPrefab;
	public RectTransform GarageVehicleItemTrescPrefab;

	public RectTransform modalButtonPrefab;
	public RectTransform modalNoButtonPrefab;
	public RectTransform modalNoButtonWithPricePrefab;
	public RectTransform modalButtonWithPricePrefab;

	[Header("Inapps")]
	public Inapp FixBrakesPerPercentInapp;
	public Inapp FixEnginePerPercentInapp;
	public Inapp RefuelPer10GallonsInapp;

	public bool editMode = false;

	/// <summary>
	/// Snapshot of which vehicles the consist held, and in what order, when the panel was opened.
	/// </summary>
	private List<PlayerRailVehicle> hibernatedPlayerSquad;

	private void RestorePlayerSquad()
	{
		// The list is cleared and refilled in place rather than reassigned, so any other holder of
		// this list object sees the restored contents. This needs a prior Open: if the snapshot is
		// null, AddRange throws ArgumentNullException.
		Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Clear();
		Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.AddRange(hibernatedPlayerSquad);
	}

	private void HibernetePlayerSquad()
	{
		hibernatedPlayerSquad = new List<PlayerRailVehicle>(Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles);
	}

	public override void Open(Dictionary<string, object> panelParams = null)
	{
		base.Open(panelParams);
		// The train is snapshotted on each open, in view and in edit mode, so that Cancel can put
		// it back; Resume keeps the snapshot.
		HibernetePlayerSquad();

		// ShowPanel only checks whether panelParams is null. Any non-null dictionary turns edit
		// mode on, whatever it contains.
		ShowPanel(panelParams);
	}

	public override void Resume()
	{
		// ShowPanel is called without parameters, so a resumed panel is always in view mode, even
		// if it was in edit mode when paused.
		ShowPanel();
		base.Open();
	}

	public override void Pause()
	{
		HidePanel();
		base.Close();
	}

	public override void Close()
	{
		HidePanel();
		base.Close();
	}

	void HidePanel()
	{
		// This undoes the Garage state that ShowPanel sets, leaving no game state selected while
		// the panel is hidden.
		Singleton<GameEvents>.Instance.GameStateChange(GameController.GameState.NotSet);
		gameObject.SetActive(false);
	}

	public void EditClick()
	{
		// Only the presence of this dictionary matters to ShowPanel. The value true is never read.
		var panelParams = new Dictionary<string, object>
		{
			{"editMode", true}
		};
		editMode = true;
		PanelsManager.Instance.Open(PanelsManager.Instance.GetPanelById("ConsistEditor"), panelParams);
	}
	
	public void CancelOrBackClick()
	{
		// With nothing changed there is nothing to discard, so the panel goes back without asking.
		if (!Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged)
		{
			PanelsManager.Instance.Back();
			return;
		}
		var modal = ModalWindow.Instance;
		modal.Initialize();
		modal.SetDescription("This will abandon any changes made to the consist. Continue?");

		var action = new UnityEvent();
		action.AddListener(() =>
		{
			Cancel();
		});
		// The "Cancel" button discards the edits through Cancel. "No Cancel" has an empty event
		// and only closes the modal.
		modal.AddButton(modalNoButtonPrefab, "Cancel", action, "cancelButton");
		modal.AddButton(modalButtonPrefab, "No Cancel", new UnityEvent(), "noCancel");
		modal.Show();
	}

	private void DisplayLocosFixAndRefuelPrices()
	{
		// Totals cover only locomotives that are not attached to a consist. Each button is hidden
		// when its total is zero. For example, detached locos with engine prices 30 and 0 give 30,
		// so the engine button is shown with the label "30".
		var fixEnginePrice = 0;
		var fixBrakePrice = 0;
		var refulPrice = 0;

		foreach (var loco in Singleton<GameController>.Instance.currentProfile.playerLocos.Where(l => !l.IsConnected()))
		{
			fixEnginePrice += loco.GetFixEnginePrice(FixEnginePerPercentInapp);
			fixBrakePrice += loco.GetFixBrakePrice(FixBrakesPerPercentInapp);
			refulPrice += loco.GetRefuelPrice(RefuelPer10GallonsInapp);
		}

		locosFixAllEnginesButton.gameObject.SetActive(fixEnginePrice > 0);
		locosFixAllBrakesButton.gameObject.SetActive(fixBrakePrice > 0);
		locosRefuelAllButton.gameObject.SetActive(refulPrice > 0);

		locosFixAllEnginesPrice.text = fixEnginePrice.ToString();
		locosFixAllBrakesPrice.text = fixBrakePrice.ToString();
		locosRefuelAllPrice.text = refulPrice.ToString();
	}

	private void DisplayWagonsFixAllBrakesPrice()
	{
		var fixBrakePrice = 0;

		foreach (var wagon in Singleton<GameController>.Instance.currentProfile.playerWagons.Where(w => !w.IsConnected()))
		{
			fixBrakePrice += wagon.GetFixBrakePrice(FixBrakesPerPercentInapp);
		}

		wagonsFixAllBrakesButton.gameObject.SetActive(fixBrakePrice > 0);

		wagonsFixAllBrakesPrice.text = fixBrakePrice.ToString();
	}

	private void DisplayOnMapFixAndRefuelPrices()
	{
		var fixEnginePrice = 0;
		var fixBrakePrice = 0;
		var refulPrice = 0;

		// These totals include every vehicle in the current consist, whatever its type.
		foreach (var playerRailVehicle in Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles)
		{
			fixEnginePrice += playerRailVehicle.GetFixEnginePrice(FixEnginePerPercentInapp);
			fixBrakePrice += playerRailVehicle.GetFixBrakePrice(FixBrakesPerPercentInapp);
			refulPrice += playerRailVehicle.GetRefuelPrice(RefuelPer10GallonsInapp);
		}

		onMapFixAllEnginesButton.gameObject.SetActive(fixEnginePrice > 0);
		onMapFixAllBrakesButton.gameObject.SetActive(fixBrakePrice > 0);
		onMapRefuelAllButton.gameObject.SetActive(refulPrice > 0);

		onMapFixAllEnginesPrice.text = fixEnginePrice.ToString();
		onMapFixAllBrakesPrice.text = fixBrakePrice.ToString();
		onMapRefuelAllPrice.text = refulPrice.ToString();
	}

	public void LocosFixAllBrakesClick()
	{
		Debug.Log("LocosFixAllBrakesClick()");

		// The quantity bought is the missing percentage: a brake state of 75 buys 25 units of the
		// per-percent inapp. Success calls FixBrakeSuccessful and failure calls the empty
		// FixFailed. The redraw and autosave after the loop run whatever the purchase outcomes
		// were.
		foreach (var loco in Singleton<GameController>.Instance.currentProfile.playerLocos.Where(l => !l.IsConnected()))
		{
			MGPaymentSystem.GetInstance().InternalPurchase(FixBrakesPerPercentInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, FixBrakeSuccessful, loco,
				FixFailed, 100 - loco.GetFormattedBrakeState());
		}

		RefreshLocosContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void LocosFixAllEnginesClick()
	{
		Debug.Log("LocosFixAllEnginesClick()");

		foreach (var loco in Singleton<GameController>.Instance.currentProfile.playerLocos.Where(l => !l.IsConnected()))
		{
			MGPaymentSystem.GetInstance().InternalPurchase(FixEnginePerPercentInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, FixEngineSuccessful, loco,
				FixFailed, 100 - loco.GetFormattedEngineState());
		}

		RefreshLocosContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void LocosRefuelAllClick()
	{
		Debug.Log("LocosRefuelAllClick()");

		foreach (var loco in Singleton<GameController>.Instance.currentProfile.playerLocos.Where(l => !l.IsConnected()))
		{
			// This call has no failure callback, and the quantity comes from the loco's own
			// GetRefuelQuantity. The cast requires every detached loco to be a PlayerDieselLoco,
			// or it throws InvalidCastException.
			MGPaymentSystem.GetInstance().InternalPurchaseDebet(RefuelPer10GallonsInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, RefuelSuccessful, loco,
				((PlayerDieselLoco) loco).GetRefuelQuantity());
		}

		RefreshLocosContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void WagonsFixAllBrakesClick()
	{
		// Same pattern as LocosFixAllBrakesClick, applied to detached wagons.
		foreach (var wagon in Singleton<GameController>.Instance.currentProfile.playerWagons.Where(w => !w.IsConnected()))
		{
			MGPaymentSystem.GetInstance().InternalPurchase(FixBrakesPerPercentInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, FixBrakeSuccessful, wagon,
				FixFailed, 100 - wagon.GetFormattedBrakeState());
		}

		RefreshWagonsContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void OnMapFixAllBrakesClick()
	{
		// Every vehicle in the consist is charged for its missing brake percentage, wagons
		// included.
		foreach (var playerRailVehicle in Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles)
		{
			MGPaymentSystem.GetInstance().InternalPurchase(FixBrakesPerPercentInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, FixBrakeSuccessful,
				playerRailVehicle, FixFailed, 100 - playerRailVehicle.GetFormattedBrakeState());
		}

		RefreshSquadContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void OnMapFixAllEnginesClick()
	{
		// Only locomotives in the consist are charged, because FixEngineSuccessful acts only on
		// locos.
		foreach (var playerRailVehicle in Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Where(v => v.IsLoco()))
		{
			MGPaymentSystem.GetInstance().InternalPurchase(FixEnginePerPercentInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, FixEngineSuccessful,
				playerRailVehicle, FixFailed, 100 - playerRailVehicle.GetFormattedEngineState());
		}

		RefreshSquadContainer();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	public void OnMapRefuelAllClick()
	{
		foreach (var playerRailVehicle in Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Where(v => v.IsLoco()))
		{
			MGPaymentSystem.GetInstance().InternalPurchaseDebet(RefuelPer10GallonsInapp,
				ref Singleton<GameController>.Instance.currentProfile.profileData.coins, RefuelSuccessful,
				playerRailVehicle, ((PlayerDieselLoco) playerRailVehicle).GetRefuelQuantity());
		}

		RefreshSquadContainer();
		// Unlike the garage refuel, this also raises the train refuel event after the vehicles'
		// fuel has been updated.
		Singleton<TrainEvents>.Instance.RefuelTrain();
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}

	private void FixBrakeSuccessful(PlayerRailVehicle playerRailVehicle)
	{
		playerRailVehicle.FixBrakes();
	}

	private void FixEngineSuccessful(PlayerRailVehicle playerRailVehicle)
	{
		// Non-locomotives are ignored, which keeps the PlayerDieselLoco cast from running on
		// wagons.
		if (playerRailVehicle.IsLoco())
		{
			((PlayerDieselLoco)playerRailVehicle).FixEngine();
		}
	}

	private void RefuelSuccessful(PlayerRailVehicle playerRailVehicle)
	{
		playerRailVehicle.Refuel();
	}

	/// <summary>
	/// A failed purchase leaves the vehicle unchanged, and this class shows no message for it.
	/// </summary>
	private void FixFailed()
	{
	}

	private void Cancel()
	{
		// The order matters: the list is restored before the flag is cleared, so a later Ride sees
		// an unchanged consist and keeps the existing train.
		RestorePlayerSquad();
		Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged = false;
		PanelsManager.Instance.Back();
	}

	private void ShowPanel(Dictionary<string, object> panelParams = null)
	{
		if (panelParams == null)
		{
			editMode = false;
		}
		else
		{
			editMode = true;
		}
		
		// The profile is autosaved every time the panel is shown, before the lists are rebuilt.
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);

		RefreshLocosContainer();
		RefreshWagonsContainer();
		RefreshSquadContainer();

		// A normalized position of 1 scrolls the consist strip to its right end.
		squadScrollRect.horizontalNormalizedPosition = 1f;
		Singleton<GameEvents>.Instance.GameStateChange(GameController.GameState.Garage);

		if (Singleton<GameController>.Instance.cheatsEnabled)
		{
			squadEditDisabled.gameObject.SetActive(false);
		}
		else
		{
			// The overlay blocks editing unless the train is both near a station point and almost
			// stopped. With cheats enabled it is never shown.
			squadEditDisabled.gameObject.SetActive(!IsTrainOnStationArea() || !IsTrainStopped());
		}

		TutorialManager.ShowTutorialPopup("EditSquad");
		TutorialManager.ShowTutorialPopup("BackToMissions");
	}

	/// <summary>
	/// Rebuilds all three lists without saving, changing game state or touching the overlay.
	/// </summary>
	public void OnlyRefresh()
	{
		RefreshLocosContainer();
		RefreshWagonsContainer();
		RefreshSquadContainer();
	}
	
	public void SelectItem(UIWorkshopVehicleItem item)
	{
		draggedItem = item;
	}
	
	/// <summary>
	/// Locos are sorted by model name so that identical models sit next to each other. Each run of
	/// detached locos sharing the same railVehicleSO goes into one frame and gets a running count.
	/// For example, models A, A, B give one frame with counts 1 and 2, then a frame with count 1.
	/// </summary>
	public void RefreshLocosContainer()
	{
		ClearContainer(locosContainer, 0);
		RailVehicleObject so = null;
		RectTransform ramka = null;
		int count = 1;
		
		var locos = Singleton<GameController>.Instance.currentProfile.playerLocos.OrderBy(w => w.railVehicleSO.modelName).ToList();
		foreach (var loco in locos)
		{
			// A skipped connected loco leaves so unchanged, so it does not split a group of
			// identical detached locos on either side of it.
			if (loco.IsConnected())
			{
                continue;
			}

			// so starts as null, so the first detached loco always opens a new frame.
			if(so != loco.railVehicleSO)
			{
				ramka = InstantiateItem(GarageVehicleItemRamkaPrefab, locosContainer);
				count = 1;
			}
			else
			{
				count ++;
			}

			RectTransform newObject = InstantiateItem(GarageVehicleItemTrescPrefab, ramka);

			UIWorkshopVehicleItem item = newObject.GetComponent<UIWorkshopVehicleItem>();
			item.playerVehicle = loco;
			item.countValueUI.text = count.ToString();
			item.squadGarage = this;
			item.Build();

			if (editMode)
			{
				item.ShowFixRefuelIcon(false);
			}
			else
			{
				item.ShowFixRefuelIcon(!loco.IsBrakeOk() || !loco.IsFuelOk() || !loco.IsEngineOk());
			}
			
			so = loco.railVehicleSO;
		}

		// Prices are summed only in view mode, since edit mode hides the repair controls.
		if (!editMode)
		{
			DisplayLocosFixAndRefuelPrices();
		}
	}

	public void RefreshWagonsContainer()
	{
		ClearContainer(wagonsContainer, 0);
		RailVehicleObject so = null;
		PlayerWagon prevWagon = null;
		RectTransform ramka = null;
		int count = 1;
		
		// Wagons are sorted by model and then by unlockTime. The cast requires every entry in
		// playerWagons to be a PlayerWagon.
		var wagons =Singleton<GameController>.Instance.currentProfile.playerWagons.OrderBy(w => w.railVehicleSO.modelName).ThenBy(l=>((PlayerWagon)l).unlockTime).ToList();
		foreach (var wagon in wagons)
		{
			if (wagon.IsConnected() || wagon.IsAbandoned())
			{
				continue;
			}

			// A new frame starts when the model or the unlockTime changes. prevWagon is null only
			// while so is null, and then the first test is already true, so the null is never
			// dereferenced. For example, model X with unlock times 5, 5, 9 gives frames with
			// counts 1 and 2, then 1.
			if(so != wagon.railVehicleSO || (so == wagon.railVehicleSO && ((PlayerWagon)wagon).unlockTime != prevWagon.unlockTime))
			{
				ramka = InstantiateItem(GarageVehicleItemRamkaPrefab, wagonsContainer);
				count = 1;
			}
			else
			{
				count ++;
			}

			RectTransform newObject = InstantiateItem(GarageVehicleItemTrescPrefab, ramka);
			UIWorkshopVehicleItem item = newObject.GetComponent<UIWorkshopVehicleItem>();
			item.playerVehicle = wagon;
			item.countValueUI.text = count.ToString();
			item.squadGarage = this;
			item.Build();

			if (editMode)
			{
				item.ShowFixRefuelIcon(false);
			}
			else
			{
				item.ShowFixRefuelIcon(!wagon.IsBrakeOk());
			}
			
			// Only displayed wagons update the grouping state. Abandoned or connected wagons are
			// invisible to it.
			prevWagon = (PlayerWagon)wagon;
			so = wagon.railVehicleSO;
		}

		if (!editMode)
		{
			DisplayWagonsFixAllBrakesPrice();
		}
	}
	
	public void RefreshSquadContainer()
	{
		ClearContainer(squadContainer, 0);

		// In edit mode a leading slot marked begin is added, but only when the consist is not
		// empty. An empty consist in edit mode shows only the trailing slot.
		if (Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Count >= 1 && editMode)
		{
			RectTransform newObject = InstantiateItem(garageSlotPrefab, squadContainer);
			newObject.GetComponent<GarageSlot>().begin = true;
		}

		foreach (var wagon in Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles)
		{
			// Each consist vehicle gets its own frame, and its count badge is hidden.
			RectTransform ramka = InstantiateItem(GarageVehicleItemRamkaPrefab, squadContainer);

			RectTransform treska = InstantiateItem(GarageVehicleItemTrescPrefab, ramka);

			UIWorkshopVehicleItem item = treska.GetComponent<UIWorkshopVehicleItem>();

			item.playerVehicle = wagon;
			item.countValueUI.text = string.Empty;
			item.countValueBg.SetActive(false);
			item.squadGarage = this;
			item.Build();

			if (editMode)
			{
				item.ShowFixRefuelIcon(false);
			}
			else
			{
				item.ShowFixRefuelIcon(!wagon.IsBrakeOk() || !wagon.IsFuelOk() || !wagon.IsEngineOk());
			}
		}

		if (editMode)
		{
			InstantiateItem(garageSlotPrefab, squadContainer);
		}
		else
		{
			DisplayOnMapFixAndRefuelPrices();
		}
	}

	public void MoveSquadContainer()
	{
		squadButtScrollRect.RightButtonDown();
	}

	public void StopSquadContainer()
	{
		squadButtScrollRect.ButtonUp();
	}

	public void MoveSquadContainerLeft()
	{
		squadButtScrollRect.LeftButtonDown();
	}

	RectTransform InstantiateItem(RectTransform item, RectTransform container)
	{
		// SetParent keeps world position by default, so the local scale and position are reset
		// afterward to put the item at the container's origin at unit scale.
		RectTransform newObject = Instantiate(item);
		newObject.SetParent(container);
		newObject.GetComponent<RectTransform>().localScale = Vector3.one;
		newObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
		return newObject;
	}
	
	void ClearContainer(RectTransform container, int position)
	{
		// Children are walked from the last one down to position. Destroy takes effect only at the
		// end of the frame, so the old children are still counted in childCount right after this
		// call.
		for (int i = container.transform.childCount - 1; i >= position; i--)
		{
			Destroy(container.transform.GetChild(i).gameObject);
		}
	}
	
	public void DisconectVehicleItem(UIWorkshopVehicleItem item)
	{
		// A loaded freight wagon is not detached here. The modal only offers to cancel its
		// mission, and after that the user has to remove the wagon again.
		if (item.playerVehicle.IsFreightWagon())
		{
			MissionSlot freightMission = ((PlayerWagon)item.playerVehicle).mission;
			if(freightMission != null)
			{
				var modal = ModalWindow.Instance;
				modal.Initialize();
				modal.SetDescription("This car is loaded, removing it will cancel the mission for its cargo. Continue?");

				var action = new UnityEvent();
				action.AddListener(() =>
				{
					CancelFreightMission(freightMission);
				});
				modal.AddButton(modalNoButtonPrefab, "No", new UnityEvent(), "NoButton");

				// When a penalty applies, the Yes button uses the price prefab and shows the
				// penalty amount.
				if (freightMission.GetPenalty() > 0)
				{
					modal.AddButton(modalButtonWithPricePrefab, "Yes", action, "YesButton");
					var buttonWithPrice = (ModalWindowButtonWithPrice)modal.GetButtonById("YesButton");
					buttonWithPrice.price.text = freightMission.GetPenalty().ToString();
				}
				else
				{
					modal.AddButton(modalButtonPrefab, "Yes", action, "YesButton");
				}

				modal.Show();
				
				return;
			}
		} 
		else if (item.playerVehicle.IsPasWagon() || item.playerVehicle.IsLoco())
		{
			PasMission pasMission = Singleton<GameController>.Instance.currentProfile.currentPasMission;
			if (pasMission != null)
			{
				var modal = ModalWindow.Instance;
				modal.Initialize();
				modal.SetDescription("You can't modify the consist with an active Passenger mission.\nDo You want to cancel the mission?");

				var action = new UnityEvent();
				action.AddListener(() =>
				{
					CancelPasMission(pasMission);
				});
				modal.AddButton(modalNoButtonPrefab, "No", new UnityEvent(), "NoButton");

				if (pasMission.GetPenalty() > 0)
				{
					modal.AddButton(modalButtonWithPricePrefab, "Yes", action, "YesButton");
					var buttonWithPrice = (ModalWindowButtonWithPrice) modal.GetButtonById("YesButton");
					buttonWithPrice.price.text = pasMission.GetPenalty().ToString();
				}
				else
				{
					modal.AddButton(modalButtonPrefab, "Yes", action, "YesButton");
				}

				modal.Show();

				return;
			}
		}

		// Abandoned vehicles are removed from every squad in the profile, and squadChanged is not
		// set for them.
		if (item.playerVehicle.IsAbandoned())
		{
			foreach (var squad in Singleton<GameController>.Instance.currentProfile.playerSquads)
			{
				if (squad.playerRailVehicles.Contains(item.playerVehicle))
				{
					squad.playerRailVehicles.Remove(item.playerVehicle);
				}
			}
		}
		else
		{
			// For wagons, the mission links are cleared after disconnecting. If the removed wagon
			// carried passengers, the active passenger mission's comfort is recalculated from the
			// remaining consist.
			Singleton<GameController>.Instance.currentProfile.playerSquad.DisconnectOneVehicle(item.playerVehicle);
			if (!item.playerVehicle.IsLoco())
			{
				((PlayerWagon)item.playerVehicle).mission = null;
				((PlayerWagon)item.playerVehicle).pasMission = null;
				if (Singleton<GameController>.Instance.currentProfile.currentPasMission != null && item.playerVehicle.IsPasWagon())
				{
					Singleton<GameController>.Instance.currentProfile.currentPasMission.comfort = Singleton<GameController>.Instance.currentProfile.playerSquad.GetMaxPasSquadComfort();
				}
			}
			Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged = true;
			// Setting transform.parent keeps the camera's world position and detaches it from
			// whatever object it was following.
			CameraManager.Instance.mainCamera.transform.parent = null;
		}
		// Both the abandoned and the disconnect paths autosave. The modal paths return before
		// reaching this line.
		Profiles.GetInstance().SaveProfile(Singleton<GameController>.Instance.currentProfile, Profiles.SaveType.AUTOSAVE);
	}
	
	private void CancelFreightMission(MissionSlot mission)
	{
		mission.CancelMission();
		RefreshSquadContainer();
		RefreshWagonsContainer();
	}

	public void CancelPasMission(PasMission pasMission)
	{
		pasMission.CancelMission();
		RefreshSquadContainer();
		RefreshWagonsContainer();
	}

	public void SaveClick()
	{
		// Edits are already applied to the live squad, so Back keeps them. squadChanged stays set,
		// so a later Ride still respawns the train.
		if (!CheckSquad())
		{
			return;
		}

		PanelsManager.Instance.Back();
	}
	
	public void Ride()
	{
		if (!CheckSquad())
		{
			return;
		}
		
		// A changed consist replaces the existing train object. A missing train is spawned even if
		// nothing changed.
		if(Singleton<GameController>.Instance.CurrentTrainSquad != null && Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged)
		{
			Destroy(Singleton<GameController>.Instance.CurrentTrainSquad.gameObject);
		}
		
		if (Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged || Singleton<GameController>.Instance.CurrentTrainSquad == null)
		{
			Debug.Log("Consist changed, respawn!");
			Singleton<GameController>.Instance.SpawnTrain(Singleton<GameController>.Instance.currentProfile.playerSquad);
			// The flag is cleared only after spawning, so the train in the scene now matches the
			// consist.
			Singleton<GameController>.Instance.currentProfile.playerSquad.squadChanged = false;
		}
		else
		{
			Debug.Log("Consist has not changed!");
		}

		// Game state, unpausing and closing the panel happen on both branches.
		Singleton<GameEvents>.Instance.GameStateChange(GameController.GameState.Game);
		GameController.Instance.UnpauseGame();
		PanelsManager.Instance.Close();
	}

	bool CheckSquad()
	{
		// Null, missing and empty vehicle lists all produce the same "empty consist" message.
		if (Singleton<GameController>.Instance.currentProfile.playerSquad == null ||
		    Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles == null ||
		    Singleton<GameController>.Instance.currentProfile.playerSquad.playerRailVehicles.Count == 0)
		{
			
			ModalWindow modal = ModalWindow.Instance;
			modal.Initialize();
			modal.SetDescription("You can't save an empty consist");
			modal.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "okButton");
			modal.Show();
			
			return false;
		}

		if (!Singleton<GameController>.Instance.currentProfile.playerSquad.ContainsLoco()) 
		{
			ModalWindow modal = ModalWindow.Instance;
			modal.Initialize();
			modal.SetDescription("You need to have at least one locomotive in your consist");
			modal.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "okButton");
			modal.Show();
			
			return false;
		}

		return true;
	}

	public void FixRefuel(PlayerRailVehicle playerRailVehicle)
	{
		// The popup is activated before Display is called, and the header is set from the model
		// name after Display.
		WorkshopPopup.gameObject.SetActive(true);

		WorkshopPopup.Display(playerRailVehicle.railVehicleSO);

		WorkshopPopup.header.text = playerRailVehicle.railVehicleSO.modelName;
	}

	bool IsTrainOnStationArea()
	{
		// A point counts only if it is strictly closer than this distance: 499.9 units passes, 500
		// fails.
		const float MAX_STATION_THRESHOLD_DISTANCE = 500f;
		// As in IsTrainStopped, a missing train does not block editing.
		if (Singleton<GameController>.Instance.CurrentTrainSquad == null)
		{
			return true;
		}
		// Only the main locomotive's position is measured, against passenger points first and then
		// freight points, returning on the first match.
		Vector3 mainLocoPos = Singleton<GameController>.Instance.CurrentTrainSquad.GetMainLoco.Body.transform.position;

		// passengers
		foreach (var mapStation in TrainStationPassengersManager.Instance.pasMapMissionPoints)
		{
			if (Vector3.Distance(mainLocoPos, mapStation.transform.position) < MAX_STATION_THRESHOLD_DISTANCE)
			{
				return true;
			}
		}
		
		// freight
		foreach (var mapStation in TracksManager.Instance.freightMissionPoints)
		{
			if (Vector3.Distance(mainLocoPos, mapStation.transform.position) < MAX_STATION_THRESHOLD_DISTANCE)
			{
				return true;
			}
		}

		return false;
	}
	
	bool IsTrainStopped()
	{
		TrainSquad trainSquad = Singleton<GameController>.Instance.CurrentTrainSquad;
		if (trainSquad == null)
		{
			return true;
		}

		// The absolute value is used so that reversing at 0.1 or more also counts as moving.
		if (Mathf.Abs(trainSquad.GetComponent<TrainEngine>().currentSpeed) < 0.1f)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// The station check runs first and offers disassembly as a way out. If both checks pass, the
	/// click does nothing.
	/// </summary>
	public void squadEditDisabledClick()
	{
		// train on station
		if (!IsTrainOnStationArea())
		{
			ModalWindow modal = ModalWindow.Instance;
			modal.Initialize();
			modal.SetDescription("You have to be at a station or a freight yard to service your train");
			
			var disassambleButton = new UnityEvent();
			disassambleButton.AddListener(() => {ShowDisassembleSquadDialog();});
			modal.AddButton(modalNoButtonPrefab, "Disassemble", disassambleButton, "RemoveButton");
			
			modal.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "okButton");
			modal.Show();
			return;
		}

		// train stopped
		if (!IsTrainStopped())
		{
			ModalWindow modal = ModalWindow.Instance;
			modal.Initialize();
			modal.SetDescription("You have to stop the train to service your train");
			modal.AddButton(modalButtonPrefab, "Ok", new UnityEvent(), "okButton");
			modal.Show();
			
			return;
		}
	}

	public void ShowDisassembleSquadDialog()
	{
		ModalWindow modal = ModalWindow.Instance;
		modal.Initialize();
		modal.SetDescription("Do you realy want to disassemble your whole train and cancel all your missions?");
		var yes = new UnityEvent();
		yes.AddListener(DisassembleSquad);
		modal.AddButton(modalNoButtonWithPricePrefab, "Yes", yes, "RemoveButton");
		// The Yes button shows the consist's disassemble cost, read before the modal opens.
		modal.GetButtonById("RemoveButton").GetComponent<ModalWindowButtonWithPrice>().price.text = Singleton<GameController>.Instance.currentProfile.playerSquad.GetDisassembleCost().ToString();
		modal.AddButton(modalButtonPrefab, "No", new UnityEvent(), "okButton");
		modal.Show();
	}

	/// <summary>
	/// After disassembling, all three lists are redrawn so the vehicles reappear in the garage
	/// containers.
	/// </summary>
	public void DisassembleSquad()
	{
		Singleton<GameController>.Instance.currentProfile.playerSquad.Disassemble();
		OnlyRefresh();
	}
}
