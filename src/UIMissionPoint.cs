/*
 * Map marker for a freight or passenger mission point. It registers with GameController on Awake,
 * unregisters on destroy and starts in the inactive color. On a selection it recolors and raises
 * itself, or hides when the mode is for the other kind of point. It centers the map on itself when
 * its city is picked and scales its label with the map camera's orthographic size.
 */
using UnityEngine;
using Jalnovio;
using System.Collections.Generic;

public class UIMissionPoint : MonoBehaviour {

	public MissionPointObject freightMissionPointSO;	//wypełniane w edytorze MissionPointObject ObjectSO
	public PasMissionPointObject pasMissionPointSO;	//wypełniane w edytorze MissionPointObject ObjectSO
	public SpriteRenderer sprite;                   //przyporządkowywane w edytorze do sprite'a tego UIMissionPoint
	public SpriteRenderer stationNameSprite;
    public TextMesh cityNameLabel;
	public float iconSize;
	public float maxOrthoSize = 35000;
	public float minOrthoSize = 10000;
    /// <summary>
    /// Used by CalculateCharSize. Example: an ortho size of 10000 gives 20.
    /// </summary>
    float sizeFactor = 0.002f;

	void OnEnable()
	{
		
		GameEvents.OnSelectMissionPoints += MissionPointsSelected;
		GameEvents.OnCitySelected += CityChanged;
		GameEvents.OnMapCameraOrthoSizeChanged += OnMapCameraOrthoSizeChanged;


	}
	void OnDisable()
	{
		
		GameEvents.OnSelectMissionPoints -= MissionPointsSelected;
		GameEvents.OnCitySelected -= CityChanged;
		GameEvents.OnMapCameraOrthoSizeChanged -= OnMapCameraOrthoSizeChanged;
	}

	/// <summary>
	/// MapCameraSizeChanged is added here and removed in OnDestroy, not in OnEnable/OnDisable, so
	/// it stays subscribed while the object is disabled.
	/// </summary>
	void Awake()
	{
		GameController.Instance.LogMissionPoint(this);
		GameEvents.OnMapCameraOrthoSizeChanged += MapCameraSizeChanged;
		sprite.color = GameController.Instance.inactiveMissionPointColor;
        if (cityNameLabel != null)
        {
            cityNameLabel.color = GameController.Instance.inactiveMissionPointColor;
			
        }
		
	}

	void OnDestroy()
	{
		// Unregistering is skipped when GameController.Instance is null.
		if (GameController.Instance != null)
		{
			GameController.Instance.LogOutMissionPoint(this);
		}
		GameEvents.OnMapCameraOrthoSizeChanged -= MapCameraSizeChanged;
	}

	public float CalculateCharSize(float newOrthoSize)
	{
		return newOrthoSize * sizeFactor;
	}

	void MapCameraSizeChanged(float newOrthoSize)
	{
		if (cityNameLabel != null)
        {
        }
	}

	void CityChanged(IMissionPointObject city)
	{
		// Matches by reference against either the freight asset or the passenger asset.
		if ((freightMissionPointSO != null && freightMissionPointSO == city) || (pasMissionPointSO != null && pasMissionPointSO == city))
		{
			GameEvents.Instance.CenterMapOnTransform(transform);
		}
	}

	void MissionPointsSelected(List<IMissionPointObject> missionPointsSO, bool pasMode)
	{
        

        sprite.color = GameController.Instance.inactiveMissionPointColor;

        if (cityNameLabel != null)
        {
            cityNameLabel.color = GameController.Instance.inactiveMissionPointColor;
        }
        // Every marker is first reset to the inactive color and height 100, so markers left out of
        // a new selection lose their highlight. Selected ones are raised to 200 below.
        sprite.transform.localPosition = new Vector3(sprite.transform.localPosition.x, 100, sprite.transform.localPosition.z);
		// && binds tighter than ||, so this means passenger mode with a freight point, or freight
		// mode with a passenger point; the marker is then hidden.
		if(pasMode && freightMissionPointSO != null || !pasMode && pasMissionPointSO != null)
		{
			sprite.gameObject.SetActive(false);
			if (cityNameLabel != null)
			{
				cityNameLabel.gameObject.SetActive(false);
			}
			return;
		}
        else
        {
            sprite.gameObject.SetActive(true);
            if (cityNameLabel != null)
            {
                cityNameLabel.gameObject.SetActive(true);
            }
        }
		// A null list leaves the marker visible but inactive.
		if (missionPointsSO == null)
		{
			return;
		}
		int listLenght = missionPointsSO.Count;
		for (int i = 0; i < listLenght; i++)
		{
			if (missionPointsSO[i] == freightMissionPointSO || missionPointsSO[i] == pasMissionPointSO)
			{
				// Example: in a list of four points, indices 0 and 3 get the active color and 1
				// and 2 the intermediate color. A point listed twice keeps the color of its last
				// position.
				if (i == 0 || i == listLenght - 1)
				{
					sprite.color = GameController.Instance.activeMissionPointColor;
					if (cityNameLabel != null)
					{
						cityNameLabel.color = GameController.Instance.activeMissionPointColor;
					}
				}
				else
				{
					sprite.color = GameController.Instance.intermediateMissionPointColor;
					if (cityNameLabel != null)
					{
						cityNameLabel.color = GameController.Instance.intermediateMissionPointColor;
					}
				}

				sprite.transform.localPosition = new Vector3(sprite.transform.localPosition.x, 200, sprite.transform.localPosition.z);
			}
		}
	}

    private void OnMapCameraOrthoSizeChanged(float newOrthoSize)
    {
		// Example with the defaults 10000 and 35000: an ortho size of 20000 gives 0.4 and is used
		// as is. 10000 gives 0, which is raised to 0.3, and 35000 gives 1, which is capped at 0.6.
		float lerp = Mathf.InverseLerp(minOrthoSize, maxOrthoSize, newOrthoSize);
		float scale = Mathf.Clamp(lerp, 0.3f, 0.6f);
		if (cityNameLabel != null)
			cityNameLabel.transform.localScale = new Vector3(scale, scale, scale);

    }
}
