/*
 * Tests that open games from the list and check the game sheet, comments, change log, shop,
 * download and Android launch. Each test starts the scene, signs in through SceneTest and then
 * drives the buttons by path, letting the engine run between steps.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : SceneTest
{
    /// <summary>
    /// Path prefix of the game sheet's main panel.
    /// </summary>
    const string Fiche = "Contenu/Fiche/Panel/";

    [Fact]
    public void GamesListShowsEachGameWithItsIcon()
    {
        Start();
        Assert.Equal("Bulle", Text("Contenu/Liste/Jeux/Jeu 0/Nom"));
        Assert.Equal("Café Noir", Text("Contenu/Liste/Jeux/Jeu 1/Nom"));
        // The icon's width is read by Texture2D from the downloaded PNG's header.
        Assert.Equal(48, Engine.Find("Contenu/Liste/Jeux/Jeu 1/Icone").GetComponent<Image>().sprite.texture.width);
        // The file name for "Café Noir" has no accent.
        Assert.True(File.Exists(Path.Combine(Folder, "Asset/Image/Icon/Cafe Noir.png")));
    }

    [Fact]
    public void GameSheetShowsTheGameAndOffersToBuyItWhenNotOwned()
    {
        Start();
        SignIn();
        // Bulle picked while Café Noir still loads: only Bulle's sheet (no screenshot, then an empty line) is loaded, whole.
        Do("click Menu/Liste");
        // Both entries are clicked with no engine time between them, so Bulle is picked while Café
        // Noir's request is still pending.
        foreach (string jeu in new[] { "Jeu 1", "Jeu 0" }) Engine.Find("Contenu/Liste/Jeux/" + jeu).GetComponent<Button>().onClick.Invoke();
        Engine.Run(0.3f);
        // Two versions are Bulle's; Café Noir has three.
        Assert.Equal(new[] { "1.0", "1.1" }, Engine.Find(Fiche + "Version").GetComponent<Dropdown>().options.Select(o => o.text));
        Assert.True(Shown(Fiche + "Captures/Capture0/Chargement"));
        Assert.False(Shown("Contenu/Fiche/Commentaires/Liste/Chargement"));

        OpenGame(1);
        // Menu reports 3 for NMenu once a game sheet is open.
        Assert.Equal(3, Engine.Find("Menu").GetComponent<Menu>().NMenu);
        Assert.Equal("Café Noir", Text(Fiche + "Titre"));
        Assert.Equal("4.5€", Text(Fiche + "Prix"));
        Assert.Contains("\n", Text(Fiche + "Description/Texte"));
        // The capture's width of 90 and the full-screen image's height of 160 come from the PNG
        // headers.
        Assert.Equal(90, Engine.Find(Fiche + "Captures/Capture1").GetComponent<Image>().sprite.texture.width);
        Assert.True(File.Exists(Path.Combine(Folder, "Asset/Image/ScreenShot/Cafe Noir/1.png")));
        Assert.Equal(new[] { "1.0", "1.1", "1.2" }, Engine.Find(Fiche + "Version").GetComponent<Dropdown>().options.Select(o => o.text));
        // A game the account doesn't own offers only buying.
        Assert.True(Shown(Fiche + "Acheter") && !Shown(Fiche + "Jouer") && !Shown(Fiche + "Telecharger"));

        Do("click " + Fiche + "Captures/Capture1");
        Assert.True(Shown("PleinEcran"));
        Assert.Equal("Niveau 1", Text("PleinEcran/Nom"));
        Assert.Equal(160, Engine.Find("PleinEcran/Image").GetComponent<Image>().sprite.texture.height);
    }

    [Fact]
    public void CommentsArePagedByThreeAndASentOneIsShown()
    {
        Start();
        SignIn();
        // Four comments are posted straight to the server, so the newest, C3, is listed first and
        // C0 falls to a second page of three.
        for (int i = 0; i < 4; i++)
            Post("commentary/add.php?game=Linux/Cafe%20Noir&id=" + UserName + "&date=01/12/2026&name=" + UserName + "&object=O" + i + "&content=C" + i);
        OpenGame(1);
        Assert.Equal("C3", Text("Contenu/Fiche/Commentaires/Liste/Com0/Contenu"));
        Assert.True(!Clickable("Contenu/Fiche/Commentaires/Liste/Precedent") && Clickable("Contenu/Fiche/Commentaires/Liste/Suivant"));

        Do("click Contenu/Fiche/Onglets/Commentaires", "click Contenu/Fiche/Commentaires/Liste/Ecrire", "type Contenu/Fiche/Commentaires/Ecrire/Objet Bien",
            "click Contenu/Fiche/Commentaires/Ecrire/Envoyer");
        Assert.Equal("C3", Text("Contenu/Fiche/Commentaires/Liste/Com0/Contenu"));
        Do("type Contenu/Fiche/Commentaires/Ecrire/Contenu Un bon jeu", "click Contenu/Fiche/Commentaires/Ecrire/Envoyer");
        Assert.Equal("Un bon jeu", Text("Contenu/Fiche/Commentaires/Liste/Com0/Contenu"));
        Assert.Equal(UserName, Text("Contenu/Fiche/Commentaires/Liste/Com0/Nom"));
        Assert.Equal("Bien", Text("Contenu/Fiche/Commentaires/Liste/Com0/Objet"));
        // After the new comment the first page is the new one, then C3 and C2, and the second page
        // holds C1 and C0, so its third slot is hidden.
        Assert.Equal("C2", Text("Contenu/Fiche/Commentaires/Liste/Com2/Contenu"));

        Do("click Contenu/Fiche/Commentaires/Liste/Suivant");
        Assert.Equal("C1", Text("Contenu/Fiche/Commentaires/Liste/Com0/Contenu"));
        Assert.False(Shown("Contenu/Fiche/Commentaires/Liste/Com2"));
        Assert.True(Clickable("Contenu/Fiche/Commentaires/Liste/Precedent") && !Clickable("Contenu/Fiche/Commentaires/Liste/Suivant"));
    }

    [Fact]
    public void ChangeLogStepsThroughTheVersions()
    {
        Start();
        SignIn();
        OpenGame(1);
        // The log opens at the newest version, and each Suivant steps one version back; at 1.0
        // Suivant is disabled.
        Assert.Equal("1.2", Text("Contenu/Fiche/Historique/Version/Numero"));
        Assert.Equal("- Un troisième niveau\n", Text("Contenu/Fiche/Historique/Version/Nouveautes"));
        Assert.True(!Clickable("Contenu/Fiche/Historique/Precedent") && Clickable("Contenu/Fiche/Historique/Suivant"));
        Do("click Contenu/Fiche/Historique/Suivant", "click Contenu/Fiche/Historique/Suivant");
        Assert.Equal("1.0", Text("Contenu/Fiche/Historique/Version/Numero"));
        Assert.True(Clickable("Contenu/Fiche/Historique/Precedent") && !Clickable("Contenu/Fiche/Historique/Suivant"));

        OpenGame(0);
        // Opening Bulle starts its log from its newest version again, so two steps back reach 0.9.
        Do("click Contenu/Fiche/Historique/Suivant", "click Contenu/Fiche/Historique/Suivant");
        Assert.Equal("0.9", Text("Contenu/Fiche/Historique/Version/Numero"));
    }

    [Fact]
    public void ShopGrantsAFreeGameAndSendsAPaidOneToPayment()
    {
        Start();
        SignIn();
        OpenGame(1);
        Do("click " + Fiche + "Acheter");
        Assert.Equal("4.5€", Text("Boutique/Apercu/Prix"));
        // Café Noir costs 4.5€, so buying goes to the payment page and the game is not added to
        // the account.
        Do("click Boutique/Apercu/Acheter");
        Assert.True(Shown("Boutique/Paiement") && !Shown("Boutique/Succes"));
        Assert.DoesNotContain("Café Noir", Launcher<Account>().Games);
        Do("click Boutique/Paiement/Retour", "click Boutique/Apercu/Retour");
        Assert.True(Shown(Fiche + "Acheter") && !Shown(Fiche + "Jouer"));

        OpenGame(0);
        // Bulle is free, so buying goes straight to success and the game is added.
        Do("click " + Fiche + "Acheter", "click Boutique/Apercu/Acheter");
        Assert.True(Shown("Boutique/Succes"));
        Assert.Contains("Bulle", Launcher<Account>().Games);
        Do("click Boutique/Succes/Fiche");
        Assert.True(Shown(Fiche + "Jouer") && Shown(Fiche + "Telecharger") && !Shown(Fiche + "Acheter"));
    }

    [Fact]
    public void DownloadSavesTheChosenVersionAndCopiesItIntoTheFolder()
    {
        Start();
        SignIn();
        OpenGame(0);
        // Version 0 of the dropdown is 1.0, the version downloaded below.
        Do("click " + Fiche + "Acheter", "click Boutique/Apercu/Acheter", "click Boutique/Succes/Fiche", "pick " + Fiche + "Version 0", "click " + Fiche + "Telecharger");
        string copie = Path.Combine(Folder, "copie");
        // The folder path is given on the console input; the chosen version is appended to it with
        // a backslash.
        Console(() => Do("click " + Fiche + "Options/Dossier/Parcourir"), copie + "\n");
        Assert.Equal(copie + "\\1.0", Text(Fiche + "Options/Dossier/Chemin"));
        Do("click " + Fiche + "Options/Telecharger", "wait 1", "click Menu/Telechargements");
        // The downloaded file is saved under Download/Bulle before being copied into the chosen
        // folder.
        Assert.Equal("Bulle-1.0\n", File.ReadAllText(Path.Combine(Folder, "Download/Bulle/Bulle v1.0.apk")));
        Assert.True(File.Exists(Path.Combine(copie, "1.0", "Bulle v1.0.apk")));
        Assert.Equal("Terminé", Text("Telechargements/Progression"));

        Text sansDossier = Engine.Find(Fiche + "Options/Dossier/Chemin").GetComponent<Text>();
        // Two downloads started in a row print "Deja en cours" for the second one.
        Assert.Contains("Deja en cours", Console(() => { Launcher<Download_Manager>().StartDownload(sansDossier); Launcher<Download_Manager>().StartDownload(sansDossier); }));
        // The engine runs half a second more before Dispose deletes the folder.
        Do("wait 0.5");
    }

    [Fact]
    public void PlayStartsTheGamesLaunchIntentOnAndroid()
    {
        // The Mobile scene opens the list from Navigation/Jeux.
        Start("Mobile");
        SignIn();
        OpenGame(0, "click Menu/Navigation/Jeux");
        Do("click " + Fiche + "Acheter", "click Boutique/Apercu/Acheter", "click Boutique/Succes/Fiche");
        Assert.Contains("startActivity(com.unity3d.player.UnityPlayer.currentActivity.getPackageManager().getLaunchIntentForPackage(com.fr_elveZa.Bulle))",
            Console(() => Do("click " + Fiche + "Jouer")));
    }
}
