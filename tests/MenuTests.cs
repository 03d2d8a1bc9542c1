/*
 * Drives the main menu through text commands and checks scenes and audio: Play and a return to the
 * menu, the Music and SFX sliders, and Quit. Each test starts with seed 1. Game.Command returns
 * the screen text, and AudioSource.played records each clip played with its volume.
 */
using System.Linq;
using GameUtils;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Looked up through the BGSoundScript instance on each use, so it follows whichever music
    /// object exists after scene changes.
    /// </summary>
    static AudioSource Track => BGSoundScript.Instance.GetComponentInChildren<Music>().GetComponent<AudioSource>();

    [Fact]
    public void PlayLoadsTheGameSceneAndTheMusicObjectStaysOne()
    {
        Game.Start(1);
        Assert.True(Track.isPlaying);
        Game.Command("click Play");
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Play.All<BGSoundScript>());
        Assert.True(Track.isPlaying);

        Play.All<Loader>().Single().BackToMainMenu();
        // Two frames pass before the scene index is read back.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Single(Play.All<BGSoundScript>());
        Assert.Single(Play.All<AudioManager>());
        // The music clip was started once in the whole test, so the return to the menu did not
        // replay it.
        Assert.Single(AudioSource.played, p => p.clip == "Music");
    }

    [Fact]
    public void MusicSliderShowsPercentAndSetsTheTrack()
    {
        Game.Start(1);
        string screen = Game.Command("slider Music 0.42");
        // The label shows the slider value times 100, so 0.42 reads 42.
        Assert.Contains("MusicVolumeValueText: 42", screen);
        Assert.Equal(0.42f, Track.volume);
    }

    [Fact]
    public void SfxSliderSetsEverySoundAndTheShotsInTheGame()
    {
        Game.Start(1);
        Assert.Contains("SFXVolumeValueText: 30", Game.Command("slider SFX 0.3"));
        Assert.All(AudioManager.instance.sounds, s => Assert.Equal(0.3f, s.source.volume));

        Game.Command("click Play");
        Engine.Run(2.2f);
        Game.Command("press mouse0");
        Assert.Contains(("bullet", 0.3f), AudioSource.played);
        Assert.DoesNotContain(AudioSource.played, p => p.clip == "bullet" && p.volume != 0.3f);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Game.Start(1);
        Game.Command("click Quit");
        Assert.True(Engine.quit);
    }
}
