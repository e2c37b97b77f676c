// The engine's part: builds the Home (PC) or Mobile (Android) scene with the objects that the
// scripts look up, at the child indexes they read, wires each button, toggle and field to its
// handler as the scene's inspector would, and plays the scene from typed commands.
// Usage: Example.exe [Home|Mobile] [server address] [data folder]
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    public static void Main(string[] args)
    {
        Build(args.Length > 0 ? args[0] : "Home", args.Length > 1 ? args[1] : "http://localhost:8080/",
            args.Length > 2 ? args[2] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Launcher"));
        Engine.Play(Console.In, Console.Out);
    }

    /// <summary>
    /// Two sprites of different sizes, shared by every loading animation, so the text view's
    /// "(image 1x1)" or "(image 2x2)" tells the frames apart.
    /// </summary>
    static readonly Sprite[] Frames = { Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one), Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one) };

    /// <summary>
    /// A new object starts as a root, and SetParent moves it to the end of the parent's children.
    /// Each child's index is therefore the order in which it was created under that parent, which
    /// is the index that scripts such as maj and ScreenShot read with GetChild.
    /// </summary>
    static GameObject O(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static Text T(string name, GameObject parent, string text = "")
    {
        Text t = O(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static InputField F(string name, GameObject parent) { return O(name, parent).AddComponent<InputField>(); }

    static Image I(string name, GameObject parent) { return O(name, parent).AddComponent<Image>(); }

    static Button B(string name, GameObject parent, UnityAction click)
    {
        Button b = O(name, parent).AddComponent<Button>();
        b.onClick.AddListener(click);
        return b;
    }

    static void Loading(string name, GameObject parent, bool active = true)
    {
        GameObject go = O(name, parent, active);
        go.AddComponent<Image>();
        GIFsPlayer gif = go.AddComponent<GIFsPlayer>();
        gif.Speed = 0.1f;
        gif.Frames = Frames;
    }

    /// <summary>
    /// Reads the named non-public UnityEvent field of IfPlateform by reflection; a name that
    /// matches no field makes GetField return null, and the GetValue call then throws.
    /// </summary>
    static UnityEvent Event(IfPlateform c, string field)
    {
        return (UnityEvent)typeof(IfPlateform).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c);
    }

    public static void Build(string scene, string server, string folder)
    {
        // Must come first: loading empties the scene's roots and coroutines, so any object made
        // before it would be dropped.
        SceneManager.LoadScene(scene);
        bool mobile = scene == "Mobile";
        // Mobile poses as an Android handheld; any other scene is a desktop player, Windows when
        // the path separator is a backslash and Linux otherwise.
        Application.platform = mobile ? RuntimePlatform.Android : Path.DirectorySeparatorChar == '\\' ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
        SystemInfo.deviceType = mobile ? DeviceType.Handheld : DeviceType.Desktop;
        Directory.CreateDirectory(Application.persistentDataPath = folder);

        // These five components share one root, and each frame runs their Start and Update in the
        // order they are added here.
        GameObject lanceur = O("Lanceur", null);
        Account account = lanceur.AddComponent<Account>();
        Download_Manager dm = lanceur.AddComponent<Download_Manager>();
        Shop shop = lanceur.AddComponent<Shop>();
        maj maj = lanceur.AddComponent<maj>();
        IfPlateform plateforme = lanceur.AddComponent<IfPlateform>();
        account.URL = dm.URLServeur = dm.URLCatalogue = server;

        GameObject menu = O("Menu", null);
        // Both scenes hold the menu as a Menu; the mobile buttons cast it back to mMenu.
        Menu m = mobile ? menu.AddComponent<mMenu>() : menu.AddComponent<Menu>();
        account._Menu = menu;
        if (mobile)
        {
            GameObject nav = O("Navigation", menu);
            // The indexes point into Pages set at the end: on mobile, 0 is Compte, 1 the game
            // list, 3 downloads and 4 settings.
            B("Jeux", nav, () => ((mMenu)m).OpenNewContenu(1));
            B("Compte", nav, () => ((mMenu)m).OpenNewContenu(0));
            B("Telechargements", nav, () => ((mMenu)m).OpenNewContenu(3));
            B("Reglages", nav, () => ((mMenu)m).OpenNewContenu(4));
        }
        else
        {
            // Home's Pages order differs: 0 Compte, 1 settings, 2 the list, 3 the game sheet, 4
            // downloads and 5 the shop.
            B("Compte", menu, () => m.Chang(0));
            B("Liste", menu, () => m.Chang(2));
            B("Telechargements", menu, () => m.Chang(4));
            B("Reglages", menu, () => m.Chang(1));
        }

        GameObject compte = account.Panel = O("Compte", null);
        GameObject co = O("SeConnecter", compte);
        F("Mail", co);
        F("MotDePasse", co);
        O("SeSouvenir", co).AddComponent<Toggle>();
        B("Connexion", co, account.StartConnection);
        // The scenes place Inscription on either side of Erreur. On mobile, Inscription is child 4
        // and Erreur child 5; on Home, Erreur is 4 and Inscription 5.
        if (mobile) B("Inscription", co, () => account.StartInscription(1));
        T("Message", O("Erreur", co));
        if (!mobile) B("Inscription", co, () => account.StartInscription(1));
        Loading("Anim", O("Chargement", compte, false));
        GameObject ins = O("SInscrire", compte);
        F("Nom", ins);
        F("NomUtilisateur", ins);
        F("Anniversaire", ins);
        B("Valider", ins, () => account.StartInscription(2));
        B("Retour", ins, () => account.StartInscription(0));
        B("Deconnexion", O("Connecte", compte), account.Disconnect);

        GameObject contenu = dm.Contenu = O("Contenu", null);
        T("Titre", contenu, "Jeux");
        GameObject liste = O("Liste", contenu);
        O("Jeux", liste);
        Loading("Anim", O("Chargement", liste));
        GameObject fiche = O("Fiche", contenu);
        // options is assigned further down. The Telecharger lambda captures the variable, not its
        // present null, so a click reaches the Options object.
        GameObject panel = O("Panel", fiche), options = null;
        I("Icone", panel);
        T("Titre", panel);
        T("Prix", panel);
        B("Acheter", panel, dm.Shop);
        O("Version", panel).AddComponent<Dropdown>();
        B("Telecharger", panel, () => options.SetActive(true));
        T("Texte", O("Description", panel));
        GameObject captures = O("Captures", panel);
        for (int i = 0; i < 2; i++)
        {
            // A fresh copy on each pass: without it, both lambdas would share i and, after the
            // loop, both would open screenshot 2.
            int n = i;
            Button capture = B("Capture" + i, captures, () => dm.OpenScreenShot(n));
            capture.gameObject.AddComponent<Image>();
            Loading("Chargement", capture.gameObject);
        }
        B("Jouer", panel, dm.StartPlay);
        options = O("Options", panel, false);
        GameObject dossier = O("Dossier", options, false);
        Text chemin = T("Chemin", dossier);
        B("Parcourir", dossier, () => dm.Parcourir(chemin));
        B("Telecharger", options, () => dm.StartDownload(chemin));
        B("SansDossier", options, () => dm.Reglage(options));

        GameObject coms = O("Commentaires", fiche), cl = O("Liste", coms);
        // Each slot has Contenu, Nom, Objet and Date as children 0 to 3. Com0 to Com2 come before
        // Chargement, Precedent, Suivant and Ecrire, which are therefore children 3 to 6.
        for (int i = 0; i < 3; i++)
        {
            GameObject c = O("Com" + i, cl);
            T("Contenu", c);
            T("Nom", c);
            T("Objet", c);
            T("Date", c);
        }
        Loading("Chargement", cl);
        B("Precedent", cl, () => dm.ShowMoreComment(-1));
        B("Suivant", cl, () => dm.ShowMoreComment(1));
        B("Ecrire", cl, () => dm.OpenWriteCommentMenu(true));
        GameObject ecrire = O("Ecrire", coms);
        T("Titre", ecrire, "Votre commentaire");
        B("Envoyer", ecrire, dm.SendComment);
        F("Objet", ecrire);
        F("Contenu", ecrire);
        B("Fermer", ecrire, () => dm.OpenWriteCommentMenu(false));

        GameObject histo = O("Historique", fiche), version = O("Version", histo);
        T("Numero", version);
        T("Label", version, "Nouveautés :");
        T("Nouveautes", version);
        Loading("Chargement", histo);
        B("Precedent", histo, () => dm.ChangLog_ChangVersion(-1));
        B("Suivant", histo, () => dm.ChangLog_ChangVersion(1));
        GameObject onglets = O("Onglets", fiche);
        B("Fiche", onglets, () => dm.ChangNavMenuDiv(0));
        B("Commentaires", onglets, () => dm.ChangNavMenuDiv(1));
        B("Historique", onglets, () => dm.ChangNavMenuDiv(2));
        I("Fond", fiche);

        // The list template starts inactive, so it runs no Start or Update of its own. Its click
        // listener targets its own ChangeGame, an object that Instantiate's remapping finds, so a
        // copy's click reaches the copy.
        GameObject modele = dm.Prefab = O("Modele", null, false);
        ChangeGame cg = modele.AddComponent<ChangeGame>();
        modele.AddComponent<Button>().onClick.AddListener(cg.ChangGame);
        T("Nom", modele);
        I("Icone", modele);

        // Icone, Jeu, Version and Progression become children 0 to 3, the indexes maj writes.
        GameObject telech = maj.Panel = O("Telechargements", null);
        I("Icone", telech);
        T("Jeu", telech);
        T("Version", telech);
        T("Progression", telech);

        GameObject boutique = shop.ShopPanel = O("Boutique", null);
        GameObject apercu = O("Apercu", boutique);
        I("Image", apercu);
        T("Nom", apercu);
        T("Prix", apercu);
        B("Acheter", apercu, shop.Acheter);
        B("Retour", apercu, shop.FinishShoping);
        GameObject paiement = O("Paiement", boutique);
        T("Message", paiement, "Paiement");
        B("Retour", paiement, () => shop.ChangMenu(0));
        GameObject succes = O("Succes", boutique);
        T("Message", succes, "Le jeu a été ajouté à votre collection");
        B("Fiche", succes, shop.FinishShoping);

        // Hidden until ScreenShot.PleinEcran shows it, with Image and Nom as children 0 and 1 as
        // that method reads them; Fermer only hides it again.
        GameObject plein = O("PleinEcran", null, false);
        dm.SS = plein.AddComponent<ScreenShot>();
        I("Image", plein);
        T("Nom", plein);
        B("Fermer", plein, () => plein.SetActive(false));

        GameObject reglages = O("Reglages", null), son = O("Son", reglages);
        audio sound = son.AddComponent<audio>();
        sound.mixer = new AudioMixer();
        sound.Yes = T("Oui", son, "Oui").gameObject;
        sound.No = T("Non", son, "Non").gameObject;
        // Sound starts on: the toggle is on and only Oui shows. isOn is set before the listener is
        // added, so that assignment cannot reach AudioChang.
        sound.No.SetActive(false);
        Toggle toggle = son.AddComponent<Toggle>();
        toggle.isOn = true;
        toggle.onValueChanged.AddListener(sound.AudioChang);

        // Only the PC event shows the download folder chooser; Android and iOS hide it.
        Event(plateforme, "PC").AddListener(() => dossier.SetActive(true));
        Event(plateforme, "Android").AddListener(() => dossier.SetActive(false));
        Event(plateforme, "iOS").AddListener(() => dossier.SetActive(false));

        // On mobile, index 5 is left null, which Menu.Update skips, and the shop is 6. NMenu
        // starts at 0, so Compte is the page shown first.
        m.Pages = mobile ? new[] { compte, liste, fiche, telech, reglages, null, boutique } : new[] { compte, reglages, liste, fiche, telech, boutique };
    }
}
