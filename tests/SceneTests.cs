/*
 * Tests of page switching, sliding sub-pages, the sound toggle, the loading animation and the
 * per-platform setup, for both the Home and Mobile scenes.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class SceneTests : SceneTest
{
    [Fact]
    public void MenusShowOnlyTheChosenPageAndTheSheetSlidesToItsSubPage()
    {
        Start();
        SignIn();
        Do("click Menu/Telechargements");
        Assert.True(Shown("Telechargements") && !Shown("Compte") && !Shown("Contenu/Liste") && !Shown("Boutique"));
        OpenGame(0);
        Do("click Contenu/Fiche/Onglets/Historique");
        // At a width of 1280 the history sub-page sits at 640 and the panel has moved to -1920.
        Assert.Equal(Screen.width * 0.5f, Engine.Find("Contenu/Fiche/Historique").transform.position.x);
        Assert.Equal(Screen.width * -1.5f, Engine.Find("Contenu/Fiche/Panel").transform.position.x);

        Start("Mobile");
        // On Mobile the games entry stays locked until sign-in.
        Assert.False(Clickable("Menu/Navigation/Jeux"));
        SignIn();
        Do("click Menu/Navigation/Reglages");
        Assert.True(Shown("Reglages") && !Shown("Compte"));
        // mMenu reports 4 for Actual once the settings page is chosen.
        Assert.Equal(4, Engine.Find("Menu").GetComponent<mMenu>().Actual);
    }

    [Fact]
    public void SoundToggleMutesTheMixerAndSwapsTheMarks()
    {
        Start();
        Do("click Menu/Reglages", "toggle Reglages/Son");
        float volume;
        AudioMixer mixer = Engine.Find("Reglages/Son").GetComponent<audio>().mixer;
        // Muting sets Master to -80 and unmuting sets it back to 0.
        Assert.True(mixer.GetFloat("Master", out volume) && volume == -80);
        Assert.True(Shown("Reglages/Son/Non") && !Shown("Reglages/Son/Oui"));
        Do("toggle Reglages/Son");
        Assert.True(mixer.GetFloat("Master", out volume) && volume == 0);
        Assert.True(Shown("Reglages/Son/Oui") && !Shown("Reglages/Son/Non"));
    }

    [Fact]
    public void LoadingImageStepsThroughItsFrames()
    {
        Start();
        GIFsPlayer gif = Engine.Find("Compte/Chargement/Anim").GetComponent<GIFsPlayer>();
        Engine.Find("Compte/Chargement").SetActive(true);
        // A short run sets the first frame; 1.5 frame periods then ensure at least one change.
        Engine.Run(0.05f);
        Sprite first = gif.GetComponent<Image>().sprite;
        Engine.Run(gif.Speed * 1.5f);
        Assert.NotNull(first);
        Assert.NotSame(first, gif.GetComponent<Image>().sprite);
    }

    [Fact]
    public void EachPlatformGetsItsOwnEvent()
    {
        Start();
        // The folder option is active in the Home scene and hidden in the Mobile one.
        Assert.True(Engine.Find("Contenu/Fiche/Panel/Options/Dossier").activeSelf);
        Start("Mobile");
        Assert.False(Engine.Find("Contenu/Fiche/Panel/Options/Dossier").activeSelf);
    }
}
