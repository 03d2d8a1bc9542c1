/*
 * Applies slider changes from the options screen: each handler reads its slider, shows the value
 * as a whole percentage, then pushes it to the music track or to the audio manager and every sound
 * it holds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    public void UpdateMusicVolume()
    {
        float volume = GameObject.Find("MusicVolumeOption").GetComponentInChildren<Slider>().value;
        // A slider value of 0.456 shows as 45, because the cast truncates rather than rounds.
        GameObject.Find("MusicVolumeValueText").GetComponent<TextMeshProUGUI>().text = ((int) (volume * 100)).ToString();

        BGSoundScript music = BGSoundScript.Instance;
        Music track = music.GetComponentInChildren<Music>();

        track.updateVolume(volume);
    }

    public void UpdateSFXVolume()
    {
        float volume = GameObject.Find("SFXVolumeOption").GetComponentInChildren<Slider>().value;
        GameObject.Find("SFXVolumeValueText").GetComponent<TextMeshProUGUI>().text = ((int) (volume * 100)).ToString();

        AudioManager am = AudioManager.instance;
        am.volume = volume;

        foreach (Sound s in am.sounds)
        {
            s.volume = volume;
            s.source.volume = volume;
        }
    }
}
