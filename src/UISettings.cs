/*
 * Settings panel whose sound and music sliders read their values from the game settings and write
 * back through SoundChanged and MusicChanged. On show it can hide the bottom bar, moving and
 * resizing the content container to take its place.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UISettings : Jalnovio.Panel
{
    public Slider soundSlider;
    public Slider musicSlider;

    public GameObject bottomBar;
    public RectTransform container;
    public bool boottomBarVisible = true;

    public GameObject iCloudButton;

    public override void Open(Dictionary<string, object> panelParams = null)
    {
        base.Open(panelParams);
        ShowPanel();
    }

    public override void Close()
    {
        HidePanel();
    }

    public override void Pause()
    {
        HidePanel();
    }

    public override void Resume()
    {
        ShowPanel();
    }

    private void ShowPanel()
    {
        gameObject.SetActive(true);
        // The iCloud button, when assigned, is hidden every time the panel is shown.
        if(iCloudButton!= null){
            iCloudButton.SetActive(false);
        }

        

        soundSlider.value = GameSettings.GetInstance().GetSoundValue();
        musicSlider.value = GameSettings.GetInstance().GetMusicValue();

        // Without the bottom bar the container is moved down 35 units and its size delta set to 0
        // by -70; the bar is then hidden.
        if(boottomBarVisible == false){
            container.localPosition = new Vector3(0, -35, 0);
            container.anchoredPosition = new Vector2(0, -35);
            container.sizeDelta = new Vector2(0, -70);
            bottomBar.SetActive(false);
        }        
    }

    private void HidePanel()
    {
        gameObject.SetActive(false);
    }
    public void ClosePanel () {
        Jalnovio.PanelsManager.Instance.Back();
    }

    /// <summary>
    /// Writes the slider's current value straight to the game settings, so it must be called after
    /// the slider has changed.
    /// </summary>
    public void SoundChanged()
    {
        GameSettings.GetInstance().SetSoundValue(soundSlider.value);
    }
    
    public void MusicChanged()
    {
        GameSettings.GetInstance().SetMusicValue(musicSlider.value); 
    } 

    public void Back()
    {
        Jalnovio.PanelsManager.Instance.Back();
    }

   
}
