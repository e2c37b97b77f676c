/*
 * Drives a game catalogue screen: at start it downloads a per-platform list of game names, builds
 * one list entry with an icon per game, and caches each icon under the persistent data path.
 * Picking an entry through ChangGame stops any running detail loads and then starts FicheRecup and
 * LinkRecup side by side. FicheRecup loads the price, description, up to two screenshots and the
 * first comment page, then calls ChangLog_Recup; LinkRecup loads the version list and download
 * links. Download, launch, purchase, comment paging and posting, and the sliding panel animations
 * all read the shared GameNumber, JeuxDispo, Version and URL arrays, so a game must be selected
 * first. Update only switches the loading indicator and holds spinners at frame 0 while their
 * menus are hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Net;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using SFB;

public class Download_Manager : MonoBehaviour
{
    /// <summary>
    /// Template cloned once per catalogue entry; it must carry a ChangeGame component, a Text as
    /// child 0 (the name) and an Image as child 1 (the icon).
    /// </summary>
    public GameObject Prefab;

    /// <summary>
    /// Root of the catalogue UI. Child 1 holds the list, whose child 0 holds the entries and whose
    /// child 1 is the loading indicator. Child 2 holds the sections: child 0 is the detail panel,
    /// child 1 the comments and child 2 the change log. Every lookup in this class goes by these
    /// fixed child indexes.
    /// </summary>
    public GameObject Contenu;
    GameObject Panel, Liste;
    public ScreenShot SS;
    /// <summary>
    /// Index into JeuxDispo and Img of the game on display; -1 until ChangGame picks one, and every
    /// detail, download and comment method indexes with it.
    /// </summary>
    public int GameNumber = -1;
    Menu _Menu;
    mMenu _mMenu;
    /// <summary>
    /// Filled by LinkRecup in step with URL: Version[i] is the label and URL[i] the link from line
    /// i of the download list; StartDownload and Parcourir index both with the dropdown value.
    /// </summary>
    string[] Version;
    public string[] URL;
    /// <summary>
    /// Base for the comment and change log requests, while URLCatalogue is the base for the game
    /// list, icons, detail sheets and download lists.
    /// </summary>
    public string URLServeur = "https://elveza.example/Projects/";
    public string URLCatalogue = "https://raw.githubusercontent.com/elveZa/elveZaLauncher/master/";
    /// <summary>
    /// Game names in catalogue order with any trailing empty line dropped; the same index is used
    /// by Img and by each entry's ChangeGame ID.
    /// </summary>
    public string[] JeuxDispo;
    Sprite[] Img;
    /// <summary>
    /// Filled by FicheRecup in step with _ScreenShotName, one element per loaded screenshot slot,
    /// and read by OpenScreenShot.
    /// </summary>
    Sprite[] _ScreenShot;    
    string[] _ScreenShotName;
    GameObject dropdown; Image icon; Text titre, prix;
    Dropdown version; Text description;
    GameObject play, acheter, download;
    Sprite DefaultShot;
    maj Checker;
    Image[] ScreenS = new Image[2];
    /// <summary>
    /// Zero-based page of three comments; page p requests entries from p*3 to p*3+3.
    /// </summary>
    int ActualCommentPage;
    /// <summary>
    /// Set only at the end of GetGamesList; Update shows the list only once it is true, and
    /// ChangGame ignores clicks before then.
    /// </summary>
    bool isGettingGamesListFinished;
    /// <summary>
    /// ChangLog_Version and ChangLog_WhatIsNew hold one element per change log block, and
    /// ChangLog_ActualVersion is the block on screen.
    /// </summary>
    string[] ChangLog_Version;
    string[] ChangLog_WhatIsNew;
    int ChangLog_ActualVersion;
    /// <summary>
    /// Handles of the two detail coroutines, kept so ChangGame can stop them before starting new
    /// ones for another game.
    /// </summary>
    IEnumerator Fiche, Liens;

    [DllImport("user32.dll")]
    static extern void OpenFileDialog();
   
    /// <summary>
    /// Caches the panel widgets by fixed child index, so reordering those children in the scene
    /// changes what each field points at; then hides the loading indicator and starts the catalogue
    /// download.
    /// </summary>
    void Start()
    {              
        Liste = Contenu.transform.GetChild(1).gameObject;
        Panel = Contenu.transform.GetChild(2).transform.GetChild(0).gameObject;
        icon = Panel.transform.GetChild(0).gameObject.GetComponent<Image>();
        titre = Panel.transform.GetChild(1).gameObject.GetComponent<Text>();
        prix = Panel.transform.GetChild(2).gameObject.GetComponent<Text>();
        acheter = Panel.transform.GetChild(3).gameObject;
        version = Panel.transform.GetChild(4).gameObject.GetComponent<Dropdown>();
        dropdown = Panel.transform.GetChild(4).gameObject;
        download = Panel.transform.GetChild(5).gameObject;
        description = Panel.transform.GetChild(6).transform.GetChild(0).GetComponent<Text>();
        play = Panel.transform.GetChild(8).gameObject;
        Checker = GetComponent<maj>();
        // Screenshot slots 0 and 1; the sprite slot 0 starts with is kept as DefaultShot and
        // restored at the start of each FicheRecup.
        ScreenS[0] = Panel.transform.GetChild(7).transform.GetChild(0).gameObject.GetComponent<Image>();
        ScreenS[1] = Panel.transform.GetChild(7).transform.GetChild(1).gameObject.GetComponent<Image>();
        DefaultShot = ScreenS[0].sprite;
        // Only a scene named Home or Mobile sets a menu reference; Update, StartDownload and
        // ChangGame use the one that matches the active scene.
        if (SceneManager.GetActiveScene().name == "Home") _Menu = GetComponent<Account>()._Menu.GetComponent<Menu>();
        else if (SceneManager.GetActiveScene().name == "Mobile") _mMenu = GameObject.Find("Menu").GetComponent<mMenu>();

        Liste.transform.GetChild(1).gameObject.SetActive(false);
        StartCoroutine(GetGamesList());
    }

    void Update()
    {
        // Indicator shown and list hidden until GetGamesList finishes, then the reverse.
        GameObject Chargement = Liste.transform.GetChild(1).gameObject;
        Chargement.SetActive(!isGettingGamesListFinished);
        Liste.transform.GetChild(0).gameObject.SetActive(isGettingGamesListFinished);

        if (SceneManager.GetActiveScene().name == "Home")
        {
            // While the Home menu is on any page but 2, the list spinner is written frame 1 then
            // frame 0 each frame, so it sits at frame 0 whenever that page opens.
            if (_Menu.NMenu != 2)
            {
                GIFsPlayer CharIcon = Chargement.transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharIcon.Frame = 1;
                CharIcon.Frame = 0;
            }
            // On Home page 5 both screenshot spinners are held at frame 0 the same way.
            if (_Menu.NMenu == 5)
            {
                GIFsPlayer[] CharScreen = new GIFsPlayer[2];
                CharScreen[0] = ScreenS[0].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharScreen[1] = ScreenS[1].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharScreen[0].Frame = 1;
                CharScreen[0].Frame = 0;
                CharScreen[1].Frame = 1;
                CharScreen[1].Frame = 0;
            }
        }
        else if (SceneManager.GetActiveScene().name == "Mobile")
        {
            // The Mobile scene applies the same rule through _mMenu.Actual, with the list on page
            // 1.
            if (_mMenu.Actual != 1)
            {
                GIFsPlayer CharIcon = Chargement.transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharIcon.Frame = 1;
                CharIcon.Frame = 0;
            }
            if (_mMenu.Actual == 5)
            {
                GIFsPlayer[] CharScreen = new GIFsPlayer[2];
                CharScreen[0] = ScreenS[0].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharScreen[1] = ScreenS[1].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
                CharScreen[0].Frame = 1;
                CharScreen[0].Frame = 0;
                CharScreen[1].Frame = 1;
                CharScreen[1].Frame = 0;
            }
        }
    }

    /// <summary>
    /// Fetches a newline-separated name list for this platform, with spaces in GetOSType escaped as
    /// %20, then downloads each icon in turn, yielding on each request, so entries appear one at a
    /// time.
    /// </summary>
    public IEnumerator GetGamesList()
    {
        string URL = URLCatalogue + "Jeux/Index/" + GetOSType().Replace(" ","%20");
        WWW www = new WWW(URL);
        yield return www;
        string[] GamesName = www.text.Split(new string[] { "\n" }, System.StringSplitOptions.None);
        // A trailing newline leaves an empty last element, which is dropped: "A\nB\n" gives two
        // games, not three.
        if (GamesName[GamesName.Length-1] == "")
        {
            JeuxDispo = new string[GamesName.Length - 1];
            for (int i = 0; i < GamesName.Length - 1; i++) JeuxDispo[i] = GamesName[i];
        }
        else JeuxDispo = GamesName;
        Img = new Sprite[JeuxDispo.Length];
        string destPath = Application.persistentDataPath + "/Asset/Image/Icon/";
        if (!Directory.Exists(destPath)) Directory.CreateDirectory(destPath);

        Quaternion _Vquaternion = new Quaternion(0, 0, 0, 0);
        // Starting position of the first entry in screen pixels; the Mobile scene uses a single
        // centred column instead.
        float x = Screen.width / 3.733f, y = Screen.height / 1.605f;
        if (SceneManager.GetActiveScene().name == "Mobile")
        {
            x = Screen.width / 2f; y = Screen.height / 1.2864321f;
        }

        for (int i = 0; i < JeuxDispo.Length; i++)
        {
            Vector3 _Vvector = new Vector3(x, y, 0f);
            // Each entry is parented to the list container at the current x and y, which are moved
            // on for the next entry once this icon has loaded.
            GameObject ListeG = Instantiate(Prefab, _Vvector, _Vquaternion, Liste.transform.GetChild(0));
            ListeG.SetActive(true);
            ListeG.name = "Jeu " + i;

            ChangeGame CG = ListeG.GetComponent<ChangeGame>();
            CG.ID = i;
            // Gives the entry its index and a reference back to this manager.
            CG.DM = gameObject.GetComponent<Download_Manager>();
            CG.transform.GetChild(0).GetComponent<Text>().text = JeuxDispo[i];

            // Icon file names use the accent-stripped name, both on the server and in the local
            // cache.
            string _URL = URLCatalogue + "Asset/Image/Icon/" + NameWithout(JeuxDispo[i]).Replace(" ", "%20") + ".png";
            string destPath2 = destPath + NameWithout(JeuxDispo[i]) + ".png";
            // Small placeholder size; LoadImageIntoTexture replaces it with the downloaded image's
            // size.
            Texture2D logo = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            WWW _www = new WWW(_URL);
            yield return _www;
            _www.LoadImageIntoTexture(logo);
            Img[i] = Sprite.Create(logo, new Rect(0, 0, logo.width, logo.height), Vector2.one * 0.5f);
            // The decoded icon is re-encoded as PNG and written to the cache, overwriting any
            // earlier copy.
            File.WriteAllBytes(destPath2, logo.EncodeToPNG());

            if (Img[i] == null) Debug.LogWarning("Le logo est introuvable");

            CG.transform.GetChild(1).GetComponent<Image>().sprite = Img[i];
            if (SceneManager.GetActiveScene().name == "Home")
            {
                // Home lays entries out two per row, switching x between the right and left
                // columns after each entry. Entries 0–1 share the first row, 2–3 the second and
                // 4–5 the third; y is not changed again once i is above 4.
                if (i % 2 == 0) x = Screen.width / 1.333f; else x = Screen.width / 3.733f;
                if (i == 0) y = Screen.height / 1.605f; else if (i == 1 | i == 2) y = Screen.height / 2.65f; else if (i == 3 | i == 4) y = Screen.height / 7.6f;
            }
            else if (SceneManager.GetActiveScene().name == "Mobile")
            {
                x = Screen.width / 2f;
                // Mobile stacks entries, each one (height/5.12 + 10) pixels below the one before.
                // For example, with a height of 1024 the step is 200 + 10 = 210, so entry 1 sits
                // 210 px below entry 0.
                y = Screen.height / 1.2864321f - ((Screen.height / 5.12f) + 10f) * (i + 1);
            }
        }
        isGettingGamesListFinished = true;
    }

    /// <summary>
    /// Replaces the five lowercase accented letters é, è, à, ç and ù with plain ones, so "Café à"
    /// becomes "Cafe a"; uppercase accents pass through. Every server path and local file name for
    /// a game goes through it.
    /// </summary>
    public static string NameWithout(string N)
    {
        string NameWithout = N.Replace("é", "e");
        NameWithout = NameWithout.Replace("è", "e");
        NameWithout = NameWithout.Replace("à", "a");
        NameWithout = NameWithout.Replace("ç", "c");
        NameWithout = NameWithout.Replace("ù", "u");
        return NameWithout;
    }

    /// <summary>
    /// Builds the platform segment of catalogue paths: the RuntimePlatform name trimmed by
    /// PlatForm, followed by " 64-bit" or " 32-bit" from the pointer size only when the device type
    /// is Unknown.
    /// </summary>
    public static string GetOSType()
    {
        string OS = "";
        DeviceType device = SystemInfo.deviceType;
        bool devicecheck = false;
        if (devicecheck | device == DeviceType.Unknown)
        {
            if (IntPtr.Size == 8) OS = " 64-bit";
            else if (IntPtr.Size == 4) OS = " 32-bit";
            else Debug.LogError("Plateforme inconnu ou bit du CPU inconnu \n" + device + "  " + IntPtr.Size);
        }
        string Sys = Application.platform.ToString();
        return PlatForm(Sys) + OS;
    }
    /// <summary>
    /// Removes the substrings Player, Editor, Standalone, 32 and 64, so WindowsPlayer and
    /// WindowsEditor both become Windows and editor and player builds map to the same folder name.
    /// </summary>
    public static string PlatForm(string sys)
    {
        sys = sys.Replace("Player", "");
        sys = sys.Replace("Editor", "");
        sys = sys.Replace("Standalone", "");
        sys = sys.Replace("32", "");
        sys = sys.Replace("64", "");
        return sys;
    }    

    public IEnumerator FicheRecup()
    {
        ScreenS[0].sprite = DefaultShot;
        ScreenS[1].sprite = DefaultShot;
        ScreenS[0].color = new Color32(255, 255, 255, 30);
        ScreenS[1].color = new Color32(255, 255, 255, 30);
        GIFsPlayer[] Char = new GIFsPlayer[2];
        Char[0] = ScreenS[0].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
        Char[1] = ScreenS[1].transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();
        Char[0].gameObject.SetActive(true);
        Char[0].Frame = 1;
        Char[0].Frame = 0;
        Char[1].gameObject.SetActive(true);
        Char[1].Frame = 1;
        Char[1].Frame = 0;
        description.text = "";

        GIFsPlayer CharCom = Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(0).GetChild(3).gameObject.GetComponent<GIFsPlayer>();
        CharCom.gameObject.SetActive(true);
        CharCom.Frame = 1;
        CharCom.Frame = 0;
        GIFsPlayer CharLogC = Contenu.transform.GetChild(2).GetChild(2).GetChild(1).gameObject.GetComponent<GIFsPlayer>();
        CharLogC.gameObject.SetActive(true);
        CharLogC.Frame = 1;
        CharLogC.Frame = 0;

        // The language folder and the game name are both accent-stripped, but only the game name
        // has its spaces escaped.
        string URL = URLCatalogue + "Jeux/" + NameWithout(LangueAPI.LangGet()) + "/" + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "%20");

        WWW _www = new WWW(URL);
        yield return _www;
        string Text = _www.text;
        // An empty response is logged as no network, and the price, comments and change log keep
        // their previous content.
        if (Text != "")
        {
            string[] lines = Text.Split(new string[] { "\n" }, System.StringSplitOptions.None);

            prix.text = lines[0];
            description.text = LangueAPI.FormatString(lines[1]);

            string destPath = Application.persistentDataPath + "/Asset/Image/ScreenShot/";
            // Screenshot lines start at index 2, a trailing empty line is not counted, and at most
            // ScreenS.Length (two) are used. For example, 5 lines ending in "" give 3, then 2,
            // then min(2, 2) = 2.
            int Length = lines.Length - 2;
            if (lines[lines.Length - 1] == "") Length--;
            Length = Math.Min(Length, ScreenS.Length);
            _ScreenShot = new Sprite[Length];
            _ScreenShotName = new string[Length];

            for (int i = 0; i < Length; i++)
            {
                // Splits "caption [link]" at " [", keeping the caption and taking the second part
                // with "]" removed as the image link.
                string[] ScreenShotInfo = lines[i + 2].Split(new string[] { " [" }, StringSplitOptions.None);
                string _URL = ScreenShotInfo[1].Replace("]", "");
                _ScreenShotName[i] = ScreenShotInfo[0];
                WWW _www2 = new WWW(_URL);
                yield return _www2;
                // Each slot becomes opaque and loses its spinner as soon as its own image arrives.
                Char[i].gameObject.SetActive(false);
                ScreenS[i].color = new Color32(255, 255, 255, 255);
                Texture2D ScreenShot = new Texture2D(4, 4);
                _www2.LoadImageIntoTexture(ScreenShot);
                _ScreenShot[i] = Sprite.Create(ScreenShot, new Rect(0, 0, ScreenShot.width, ScreenShot.height), Vector2.one * 0.5f);
                // Cached as ScreenShot/<game>/<index>.png under the persistent data path.
                string folder = destPath + NameWithout(JeuxDispo[GameNumber]) + "/";
                string destPath2 = folder + i + ".png";
                if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                File.WriteAllBytes(destPath2, ScreenShot.EncodeToPNG());
                if (_ScreenShot[i] != null) ScreenS[i].sprite = _ScreenShot[i];
                else ScreenS[i].sprite = DefaultShot;
            }

            ActualCommentPage = 0;
            // Comments come as '<br>'-separated entries, three per page, and the last element is
            // the total comment count rather than a comment.
            string _URL2 = URLServeur + "App/elveZa%20Launcher/commentary/?game=" + GetOSType() + "/" + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "%20") + "&min=0&max=3";
            WebClient client = new WebClient();
            // DownloadString blocks, so the frame does not advance until the reply arrives.
            string DownLoadedText = client.DownloadString(_URL2);
            string[] lines2 = DownLoadedText.Split(new string[] { "<br>" }, System.StringSplitOptions.None);
            string[] lines3 = new string[lines2.Length - 1];
            for (int i = 0; i < lines2.Length - 1; i++) lines3[i] = lines2[i];

            Transform COM = Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(0);
            for (int i = 0; i < 3; i++)
            {
                Transform COM_i = COM.GetChild(i);
                Text Content = COM_i.GetChild(0).GetComponent<Text>();
                Text Name = COM_i.GetChild(1).GetComponent<Text>();
                Text Object = COM_i.GetChild(2).GetComponent<Text>();
                Text Date = COM_i.GetChild(3).GetComponent<Text>();
                if (lines3.Length > i)
                {
                    COM_i.gameObject.SetActive(true);
                    // Each comment is "name ; content ; object ; date".
                    string[] CommentInfo = lines3[i].Split(new string[] { " ; " }, System.StringSplitOptions.None);
                    Name.text = CommentInfo[0];
                    Content.text = CommentInfo[1];
                    Object.text = CommentInfo[2];
                    Date.text = CommentInfo[3];
                }
                else COM_i.gameObject.SetActive(false);

                CharCom.gameObject.SetActive(false);
            }

            // Page 0 has no previous page, and next is enabled only if the total exceeds 3.
            COM.GetChild(4).gameObject.GetComponent<Button>().interactable = false;
            COM.GetChild(5).gameObject.GetComponent<Button>().interactable = int.Parse(lines2[lines2.Length - 1]) > 3;

            // The change log loads last and synchronously, after the comments.
            ChangLog_Recup();
        }
        else Debug.LogWarning("Pas de Connection Réseau");
    }

    /// <summary>
    /// Reads the download list for this platform and game, one "version [link]" per line, into
    /// Version and URL, and fills the dropdown with the version labels.
    /// </summary>
    public IEnumerator LinkRecup()
    {
        version.options = new List<Dropdown.OptionData>();
        string URL = URLCatalogue + "Download/" + GetOSType().Replace(" ", "%20") + "/" + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "%20");
        WWW _www = new WWW(URL);
        yield return _www;
        string lines = _www.text;
        string[] lines1 = lines.Split(new string[] { "\n" }, System.StringSplitOptions.None);
        int length = lines1.Length;
        // A trailing empty line from the final newline is not counted.
        if (lines1[lines1.Length - 1] == "") length = lines1.Length - 1;
        this.URL = new string[length];
        Version = new string[length];
        for (int i = 0; i < length; i++)
        {
            string[] Line = lines1[i].Split(new string[] { "[" }, System.StringSplitOptions.None);
            // Spaces are removed from the label, so "1.2 [x]" gives the label "1.2" and the link
            // "x".
            Line[0] = Line[0].Replace(" ", "");
            Version[i] = Line[0];
            this.URL[i] = Line[1].Replace("]", "");
            if (!version.options.ToString().Contains(Line[0])) version.options.Add(new Dropdown.OptionData() { text = Line[0] });
        }

        // With at least one version the dropdown is shown and ends up selecting the last line of
        // the list; with none it is hidden.
        if (Version.Length > 0)
        {
            dropdown.SetActive(true);
            version.value = 1;
            version.value = length - 1;
        }
        else dropdown.SetActive(false);
    }

    /// <summary>
    /// Saves to Download/&lt;game&gt;/&lt;game&gt; v&lt;version&gt;.apk under the persistent data
    /// path, using the version picked in the dropdown, and passes the input text on as Nom. A false
    /// return from Checker is logged.
    /// </summary>
    public void StartDownload(Text input)
    {
        string Nom = input.text;
        string destPath = Application.persistentDataPath + "/Download/" + NameWithout(JeuxDispo[GameNumber]) + "/";
        if (!Directory.Exists(destPath)) Directory.CreateDirectory(destPath);
        destPath = destPath + NameWithout(JeuxDispo[GameNumber]) + " v" + Version[version.value] + ".apk";
        // On Mobile, content 3 is opened before the download is handed to Checker.
        if (SceneManager.GetActiveScene().name == "Mobile") _mMenu.OpenNewContenu(3);
        bool isPlaying = Checker.StartDownloadFile(URL[version.value], destPath, Version[version.value], NameWithout(JeuxDispo[GameNumber]), Nom, Img[GameNumber]);
        print(isPlaying);

        if (!isPlaying) print("Deja en cours");
    }

    /// <summary>
    /// Builds the Android package name from a fixed prefix and the accent-stripped name with all
    /// spaces removed, asks the current activity's PackageManager for a launch intent, and starts
    /// it through the Java bridge. Errors are logged, not thrown, and each Java handle is disposed
    /// afterwards.
    /// </summary>
    public void StartPlay()
    {
        string PackageName = "com.fr_elveZa." + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "");

        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject intent = null;
        try
        {
            intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", PackageName);
            activity.Call("startActivity", intent);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        UnityPlayer.Dispose();
        activity.Dispose();
        packageManager.Dispose();
        if (intent != null) intent.Dispose();
    }

    /// <summary>
    /// Does nothing until the catalogue has loaded. Picking a different game disables comment and
    /// change log paging, hides the change log panel and the three comment slots, and stops both
    /// detail coroutines before starting new ones, so the stopped ones do not keep writing old
    /// results into the panel.
    /// </summary>
    public void ChangGame(int NewGameNumber)
    {
        if (isGettingGamesListFinished)
        {
            if (NewGameNumber != GameNumber)
            {
                Transform COM = Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(0);
                COM.GetChild(4).gameObject.GetComponent<Button>().interactable = false;
                COM.GetChild(5).gameObject.GetComponent<Button>().interactable = false;

                Transform ChangLog = Contenu.transform.GetChild(2).transform.GetChild(2);
                ChangLog.GetChild(2).GetComponent<Button>().interactable = false;
                ChangLog.GetChild(3).GetComponent<Button>().interactable = false;

                Contenu.transform.GetChild(2).transform.GetChild(2).GetChild(0).gameObject.SetActive(false);

                if (Fiche != null) StopCoroutine(Fiche);
                if (Liens != null) StopCoroutine(Liens);
                _ScreenShot = new Sprite[0];
                for (int i = 0; i < 3; i++) Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(0).GetChild(i).gameObject.SetActive(false);

                GameNumber = NewGameNumber;
                icon.sprite = Img[GameNumber];
                titre.text = JeuxDispo[GameNumber];
                Fiche = FicheRecup();
                Liens = LinkRecup();
                StartCoroutine(Fiche);
                StartCoroutine(Liens);
            }

            // Runs even when the same game is picked again: play and download are shown only if
            // the account's Games list holds the name, with or without accents; otherwise only the
            // buy button is shown.
            Account CA = GetComponent<Account>();
            bool game = false;
            for (int i = 0; i < CA.Games.Length; i++)
            {
                if (CA.Games[i] == JeuxDispo[GameNumber] | CA.Games[i] == NameWithout(JeuxDispo[GameNumber])) game = true;
            }
            if (game)
            {
                play.SetActive(true);
                download.SetActive(true);
                acheter.SetActive(false);
            }
            else
            {
                play.SetActive(false);
                download.SetActive(false);
                acheter.SetActive(true);
            }

            // Then opens the detail page; on Mobile the sections are first reset to section 0
            // without animation.
            if (SceneManager.GetActiveScene().name == "Home") _Menu.Chang(3);
            else if (SceneManager.GetActiveScene().name == "Mobile")
            {
                ChangNavMenuDivWithoutAnnim(0);
                _mMenu.OpenNewContenu(2);
            }
        }
    }

    /// <summary>
    /// Opens a folder picker; when a folder is picked, output becomes "&lt;folder&gt;\&lt;selected
    /// version&gt;", and cancelling leaves output unchanged.
    /// </summary>
    public void Parcourir(Text output)
    {
        string[] RepName = StandaloneFileBrowser.OpenFolderPanel("Open Folder", "", false);
        if (RepName.Length != 0) output.text = RepName[0] + "\\" + Version[version.value];
    }

    /// <summary>
    /// Hides the given object, clears the text field found under it and starts the download with
    /// that empty text as Nom.
    /// </summary>
    public void Reglage(GameObject obj)
    {
        Text output = obj.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<Text>();
        obj.SetActive(false);
        output.text = "";
        StartDownload(output);
    }

    /// <summary>
    /// Removes the euro sign and turns a decimal comma into a point before parsing, so "4,99€"
    /// becomes 4.99.
    /// </summary>
    public void Shop()
    {
        string Prix = prix.text.Replace("€", "").Replace(",",".");
        float _Prix = float.Parse(Prix);
        GetComponent<Shop>().StartShoping(_Prix, Img[GameNumber]);
    }

    /// <summary>
    /// Does nothing before the screenshot arrays exist; the slot needs both a sprite and a
    /// non-empty caption.
    /// </summary>
    public void OpenScreenShot(int number)
    {
        if (_ScreenShot != null)
            if (_ScreenShot[number] != null & _ScreenShotName[number] != "") SS.PleinEcran(_ScreenShot[number], _ScreenShotName[number]);
    }

    /// <summary>
    /// Runs the slide to section div as a coroutine over the children of Contenu child 2.
    /// </summary>
    public void ChangNavMenuDiv(int div)
    {
        Transform go = Contenu.transform.GetChild(2);

        StartCoroutine(_PlayNavAnnim(go, div));
    }
    IEnumerator _PlayNavAnnim(Transform go, int div)
    {
        // Sections are every child of Contenu child 2 except the last two, laid side by side one
        // screen width apart.
        Transform[] All = new Transform[go.childCount - 2];
        for (int i = 0; i < go.childCount - 2; i++) { All[i] = go.GetChild(i); } //Liste des différents contenu

        bool[] Visible = new bool[All.Length]; //Liste de visibilité de chaque contenu
        // Section i counts as showing when the first section sits exactly at x = width*(0.5 - i).
        for (int i = 0; i < Visible.Length; i++) Visible[i] = All[0].position == new Vector3(Screen.width * (0.5f - i), All[0].position.y, 0f);

        int ActualStatut = -1;
        for (int i = 0; i < Visible.Length; i++)
        {
            if (Visible[i]) ActualStatut = i;
        }
        // Animates only when the target is not already showing and some section is exactly
        // aligned; otherwise it just snaps into place.
        if (!(Visible[div] | ActualStatut == -1))
        {
            int slow = 15;

            // Moves all sections by width/15, using integer division, times the section distance,
            // over 15 steps 0.01 s apart. For example, going from 0 to 2 on a 1500 px screen moves
            // them 100*2 = 200 px left per step, 3000 px in all.
            for (int i = 0; i < slow; i++)
            {
                if (div < ActualStatut)
                {
                    for (int j = 0; j < All.Length; j++) All[j].position = new Vector2(All[j].position.x + Screen.width / slow * (ActualStatut - div), All[j].position.y);
                }
                else if (div > ActualStatut)
                {
                    for (int j = 0; j < All.Length; j++) All[j].position = new Vector2(All[j].position.x - Screen.width / slow * (div - ActualStatut), All[j].position.y);
                }
                yield return new WaitForSeconds(0.01f);
            }
        }

        // The final snap puts section i at width*(0.5 + i - div), removing any remainder lost in
        // the integer steps.
        for (int i = 0; i < All.Length; i++) All[i].position = new Vector2(Screen.width * (0.5f + i - div), All[i].position.y);
    } //Chang de contenu animé

    /// <summary>
    /// Same layout as the animated version with div 0, applied at once; used on Mobile before the
    /// detail page opens.
    /// </summary>
    public void ChangNavMenuDivWithoutAnnim(int div)
    {
        Transform go = Contenu.transform.GetChild(2);
        Transform[] All = new Transform[go.childCount - 2];
        for (int i = 0; i < go.childCount - 2; i++) All[i] = go.GetChild(i); //Liste des différents contenu

        for (int i = 0; i < All.Length; i++) All[i].position = new Vector2(Screen.width * (0.5f + i), All[i].position.y);
    } //Chang de contenu sans l'animé (Important pour la mise en place de l'UI)

    /// <summary>
    /// -1 and 1 step the page, and any other value jumps straight to that page, as SendComment does
    /// with 0. It then fetches entries page*3 to page*3+3 and fills the three slots as FicheRecup
    /// does.
    /// </summary>
    public void ShowMoreComment(int page)
    {
        Transform COM = Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(0);
        GIFsPlayer CharCom = COM.GetChild(3).gameObject.GetComponent<GIFsPlayer>();
        CharCom.gameObject.SetActive(true);
        CharCom.Frame = 1;
        CharCom.Frame = 0;
        if (page == -1 | page == 1) ActualCommentPage += page;
        else ActualCommentPage = page;
        string _URL2 = URLServeur + "App/elveZa%20Launcher/commentary/?game=" + GetOSType() + "/" + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "%20") + "&min=" + ActualCommentPage * 3 + "&max=" + ((ActualCommentPage * 3) + 3);
        WebClient client = new WebClient();
        string DownLoadedText = client.DownloadString(_URL2);
        string[] lines2 = DownLoadedText.Split(new string[] { "<br>" }, System.StringSplitOptions.None);
        string[] lines3 = new string[lines2.Length - 1];
        for (int i = 0; i < lines2.Length - 1; i++) lines3[i] = lines2[i];

        for (int i = 0; i < 3; i++)
        {
            Transform COM_i = COM.GetChild(i);
            Text Content = COM_i.GetChild(0).GetComponent<Text>();
            Text Name = COM_i.GetChild(1).GetComponent<Text>();
            Text Object = COM_i.GetChild(2).GetComponent<Text>();
            Text Date = COM_i.GetChild(3).GetComponent<Text>();
            if (lines3.Length > i)
            {
                COM_i.gameObject.SetActive(true);
                string[] CommentInfo = lines3[i].Split(new string[] { " ; " }, System.StringSplitOptions.None);
                Name.text = CommentInfo[0];
                Content.text = CommentInfo[1];
                Object.text = CommentInfo[2];
                Date.text = CommentInfo[3];
            }
            else COM_i.gameObject.SetActive(false);

            CharCom.gameObject.SetActive(false);
        }

        // Previous is enabled for any page above 0. Next stays on only while the total exceeds
        // this page's end: a total of 7 on page 1 gives 7 > 6, so next is on.
        COM.GetChild(4).gameObject.GetComponent<Button>().interactable = (3 < (ActualCommentPage*3) + 3);
        COM.GetChild(5).gameObject.GetComponent<Button>().interactable = int.Parse(lines2[lines2.Length - 1]) > (ActualCommentPage * 3) + 3;
    }

    /// <summary>
    /// Maps true to 0 (open) and false to 1 (close) for the coroutine.
    /// </summary>
    public void OpenWriteCommentMenu(bool open)
    {
        Transform go = Contenu.transform.GetChild(2).transform.GetChild(1);
        int _open = 1;
        if (open) _open = 0;
        StartCoroutine(_PlayWriteCommentAnnim(go, _open));
    }
    /// <param name="open">0=Open/>1=Close</param>
    IEnumerator _PlayWriteCommentAnnim(Transform go, int open)
    {
        // The list (child 0) and the form (child 1) sit one ScreenOrWi apart at y plus a multiple
        // of ScreenOrWi. Opening puts the list at -0.5 and the form at 0.5; closing puts them at
        // 0.5 and 1.5.
        Transform Comment1 = go.GetChild(0), Comment2 = go.GetChild(1);
        float ScreenOrWi = 0.80078125f * Screen.height;
        float y = 0.08203125f * Screen.height;
        bool[] Visible = new bool[2];
        Visible[0] = Comment1.position == new Vector3(Comment1.position.x, ScreenOrWi * -0.5f + y, 0f);
        Visible[1] = Comment2.position == new Vector3(Comment2.position.x, ScreenOrWi * 1.5f + y, 0f);
        // Animates only when the panels rest exactly in the other state; otherwise they jump
        // straight to the target.
        if ((Visible[open] == false) && (Visible[(open * -1) + 1]))
        {
            int slow = 15;
            for (int i = 0; i < slow; i++)
            {
                if (open == 0)
                {
                    Comment1.position = new Vector2(Comment1.position.x, Comment1.position.y - ((ScreenOrWi) / slow));
                    Comment2.position = new Vector2(Comment2.position.x, Comment2.position.y - ((ScreenOrWi) / slow));
                }
                else if (open == 1)
                {
                    Comment1.position = new Vector2(Comment1.position.x, Comment1.position.y + ((ScreenOrWi) / slow));
                    Comment2.position = new Vector2(Comment2.position.x, Comment2.position.y + ((ScreenOrWi) / slow));
                }
                yield return new WaitForSeconds(0.01f);
            }
        }
        if (open == 0)
        {
            Comment1.position = new Vector2(Comment1.position.x, (ScreenOrWi * -0.5f) + y);
            Comment2.position = new Vector2(Comment2.position.x, (ScreenOrWi * 0.5f) + y);
        }
        else if (open == 1)
        {
            Comment1.position = new Vector2(Comment1.position.x, (ScreenOrWi * 0.5f) + y);
            Comment2.position = new Vector2(Comment2.position.x, (ScreenOrWi * 1.5f) + y);
        }
    }

    /// <summary>
    /// Posts only when both subject and content are filled. The account user name is sent as both
    /// id and name, the date is today as dd/MM/yyyy, and the account password goes in the POST body
    /// as field mdp rather than in the query.
    /// </summary>
    public void SendComment()
    {
        Transform go = Contenu.transform.GetChild(2).transform.GetChild(1).GetChild(1);
        InputField Object = go.GetChild(2).GetComponent<InputField>();
        InputField Content = go.GetChild(3).GetComponent<InputField>();

        string _Object = Object.text;
        string _Content = Content.text;

        if (_Object != "" & _Content != "")
        {
            string JeuNameAndOS = GetOSType() + "/" + NameWithout(JeuxDispo[GameNumber]).Replace(" ", "%20");
            Account CA = GetComponent<Account>();
            string Date = DateTime.Today.ToString("dd/MM/yyyy");
            string _URL = URLServeur + "App/elveZa%20Launcher/commentary/add.php?game=" + JeuNameAndOS + "&id=" + Uri.EscapeDataString(CA.UserName) + "&date=" + Date + "&name=" + Uri.EscapeDataString(CA.UserName) + "&object=" + Uri.EscapeDataString(_Object) + "&content=" + Uri.EscapeDataString(_Content);
            WebClient client = new WebClient();
            client.UploadValues(_URL, new System.Collections.Specialized.NameValueCollection { { "mdp", CA.MdP } });

            // Reloads page 0 so the new comment can appear, then closes the form and clears both
            // fields.
            ShowMoreComment(0);
            OpenWriteCommentMenu(false);
            Object.text = ""; Content.text = "";
        }
    }

    /// <summary>
    /// Downloads the history page as UTF-8, removes its style header, and splits it on
    /// "&lt;/ul&gt;&lt;BR /&gt;" into one block per version; the text after the last separator is
    /// not used.
    /// </summary>
    public void ChangLog_Recup()
    {
        string URL = URLServeur + "Games/" + JeuxDispo[GameNumber].Replace(" ", "%20") + "/history/?p=" + GetOSType().Replace(" ", "%20");
        WebClient client = new WebClient();
        client.Encoding = UTF8Encoding.UTF8;
        string DownLoadedText = client.DownloadString(URL).Replace("<style>ul{margin: 0;} b{font-size: 25px;}</style>\r\n", "");

        string[] lines2 = DownLoadedText.Split(new string[] { "</ul><BR />" }, StringSplitOptions.None);
        ChangLog_Version = new string[DownLoadedText.Split(new string[] { "\n" }, StringSplitOptions.None).Length - 1];
        ChangLog_WhatIsNew = new string[lines2.Length - 1];
        for (int i = 0; i < lines2.Length-1; i++)
        {
            string[] lines = lines2[i].Split(new string[] { "\n" }, StringSplitOptions.None);

            // The first line of a block, "<b>version</b><BR/><ul>", is reduced to the version
            // text. Each later line becomes "- item" followed by a newline, with tabs, runs of
            // four spaces and line breaks removed.
            ChangLog_Version[i] = lines[0].Replace("<b>", "").Replace("</b><BR/><ul>", "");
            for (int j = 1; j < lines.Length; j++)
            {
                string WhatIsNew = lines[j].Replace("\t", "").Replace("    ", "").Replace("\r", "").Replace("\n", "").Replace("</li>", "\n").Replace("<li>", "- ");
                ChangLog_WhatIsNew[i] += WhatIsNew;
            }
        }

        Transform ChangLog = Contenu.transform.GetChild(2).transform.GetChild(2);
        Text VersionText = ChangLog.GetChild(0).GetChild(0).GetComponent<Text>();
        Text WhatIsNewText = ChangLog.GetChild(0).GetChild(2).GetComponent<Text>();
        // Shows block 0 first, with previous disabled and next enabled only when there is more
        // than one block.
        ChangLog_ActualVersion = 0;
        VersionText.text = ChangLog_Version[ChangLog_ActualVersion];
        WhatIsNewText.text = ChangLog_WhatIsNew[ChangLog_ActualVersion];
        ChangLog.GetChild(2).GetComponent<Button>().interactable = ChangLog_ActualVersion > 0;
        ChangLog.GetChild(3).GetComponent<Button>().interactable = ChangLog_ActualVersion < ChangLog_WhatIsNew.Length-1;
        GIFsPlayer CharLogC = Contenu.transform.GetChild(2).transform.GetChild(2).GetChild(1).gameObject.GetComponent<GIFsPlayer>();
        CharLogC.gameObject.SetActive(false);
        Contenu.transform.GetChild(2).transform.GetChild(2).GetChild(0).gameObject.SetActive(true);
    }
    /// <summary>
    /// Moves by i blocks, -1 or 1 from the paging buttons; the index must stay in range, and the
    /// buttons are disabled at each end to keep it there.
    /// </summary>
    public void ChangLog_ChangVersion(int i)
    {
        ChangLog_ActualVersion += i;
        Transform ChangLog = Contenu.transform.GetChild(2).transform.GetChild(2);
        Text VersionText = ChangLog.GetChild(0).GetChild(0).GetComponent<Text>();
        Text WhatIsNewText = ChangLog.GetChild(0).GetChild(2).GetComponent<Text>();
        VersionText.text = ChangLog_Version[ChangLog_ActualVersion];
        WhatIsNewText.text = ChangLog_WhatIsNew[ChangLog_ActualVersion];
        ChangLog.GetChild(2).GetComponent<Button>().interactable = ChangLog_ActualVersion > 0;
        ChangLog.GetChild(3).GetComponent<Button>().interactable = ChangLog_ActualVersion < ChangLog_WhatIsNew.Length-1;
    }
}
