/*
 * Handles login, sign-up and logout against a remote PHP service, and keeps the login on disk
 * between runs. The Connection and Inscription coroutines, StartInscription, CompteRead and
 * Disconnect only set the Connect state and the Error text. Update reads that state every frame
 * and shows the matching panel, then enables or disables the menu buttons for the "Home" or
 * "Mobile" scene. CompteWrite saves the mail and a password hash to a file in persistentDataPath.
 * CompteRead reads that file in Start and logs in again if a hash was stored. Start must run
 * before any other member, because it resolves every UI reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Account : MonoBehaviour {
  public GameObject Panel, _Menu;
  public string URL;
  string Mail;
  public string MdP;
  GameObject SeConnect;
  InputField MailInput;
  InputField MdpInput;
  Toggle SaveMdP;

  string Name;
  public string UserName;
  string Birthday;
  public string[] Games;
  GameObject SInscrire;
  InputField NameInput;
  InputField UserNameInput;
  InputField BirthdayInput;

  public Conection Connect = Conection.NonConnect;
  GameObject ErrorPanel;
  Text ErrorMessage;
  string Error;

  GameObject Connecter;
  Button Liste, Down;

  GameObject Chargement;
  GIFsPlayer GIF;

  private void Start () {
    // Panel's child order is fixed: 0 is the login form, 1 the loading overlay, 2 the sign-up form
    // and 3 the logged-in view. Within each form, the child order gives the inputs.
    SeConnect = Panel.transform.GetChild(0).gameObject;
    MailInput = SeConnect.transform.GetChild(0).gameObject.GetComponent<InputField>();
    MdpInput = SeConnect.transform.GetChild(1).gameObject.GetComponent<InputField>();
    SaveMdP = SeConnect.transform.GetChild(2).gameObject.GetComponent<Toggle>();

    Chargement = Panel.transform.GetChild(1).gameObject;
    GIF = Chargement.transform.GetChild(0).gameObject.GetComponent<GIFsPlayer>();

    SInscrire = Panel.transform.GetChild(2).gameObject;
    NameInput = SInscrire.transform.GetChild(0).gameObject.GetComponent<InputField>();
    UserNameInput = SInscrire.transform.GetChild(1).gameObject.GetComponent<InputField>();
    BirthdayInput = SInscrire.transform.GetChild(2).gameObject.GetComponent<InputField>();

    // The error panel sits at a different child index in the "Home" scene (4) than in any other
    // scene (5).
    if(SceneManager.GetActiveScene().name == "Home")
      ErrorPanel = SeConnect.transform.GetChild(4).gameObject;
    else
      ErrorPanel = SeConnect.transform.GetChild(5).gameObject;
    ErrorMessage = ErrorPanel.transform.GetChild(0).gameObject.GetComponent<Text>();
    ErrorPanel.SetActive(false);

    Connecter = Panel.transform.GetChild(3).gameObject;

    // Liste and Down are assigned only in "Home", and Update touches them only when the scene is
    // "Home".
    if (SceneManager.GetActiveScene().name == "Home")
    {
      Liste = _Menu.transform.GetChild(1).GetComponent<Button>();
      Down = _Menu.transform.GetChild(2).GetComponent<Button>();
    }

    // When the file exists, CompteRead has already set the state or started an automatic login.
    // Otherwise the login form is shown.
    if (!CompteRead())
      Connect = Conection.NonConnect;
  }

  /// <summary>
  /// Arguments that are not null override the input fields, which lets CompteRead replay a saved
  /// login. The hash flag tells the server whether mdp is already a hash or plain text.
  /// </summary>
  public IEnumerator Connection (string mail = null,string mdp = null, bool hashed = false) {
    if(mail != null)
      Mail = mail;
    else
      Mail = MailInput.text;

    if(mdp != null)
      MdP = mdp;
    else
      MdP = MdpInput.text;

    Chargement.SetActive(true);
    // Setting 1 and then 0 leaves Frame at 0. If the player was showing another frame, its Update
    // sees the change and restarts the animation from the first frame.
    GIF.Frame = 1;
    GIF.Frame = 0;
    string Connexionstring = URL + "connect.php?id=" + System.Uri.EscapeDataString(Mail) + "&hash=" + hashed.ToString().ToLower();
    WWWForm Formulaire = new WWWForm();
    Formulaire.AddField("mdp", MdP);
    WWW www = new WWW (Connexionstring, Formulaire);
    yield return www;
    string s = www.text;
    // Success is detected by this marker text in the body, not by an HTTP status.
    if (s.Contains ("Connection succesful !")) {
      // The password is saved before the profile is parsed. Passing hashed along keeps a saved
      // hash from being hashed a second time.
      CompteWrite (hashed);

      string data = s.Replace ("Connection succesful !<br><br>", "");
      // The profile is expected as at least four <br>-separated rows, for example
      // "A<br>B<br>01/02/2000<br><b>Jeux :</b><dd>X<dd>Y". With that input, Games becomes
      // ["X","Y"].
      data = data.Replace ("<br>", System.Environment.NewLine).Replace ("<dd>", "\t");
      string[] rows = data.Split (new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

      Name = rows [0];
      UserName = rows [1];
      Birthday = rows [2];
      Games = rows [3].Replace ("<b>Jeux :</b>\t", "").Split (new string[] { "\t" }, System.StringSplitOptions.None);

      Connect = Conection.Valide;
    } else {
      Connect = Conection.Erreur;
      Error = s;
      // An empty body usually means a transport failure, so the request's own error text is shown
      // instead.
      if(Error == "")
        Error = www.error;
    }
    Chargement.SetActive (false);
  }

  /// <summary>
  /// Runs every frame and redraws the UI from Connect alone. This is why the other methods only
  /// change the state.
  /// </summary>
  private void Update () {
    if (Connect == Conection.NonConnect) {
      SeConnect.SetActive (true);
      ErrorPanel.SetActive(false);
      SInscrire.SetActive (false);
      Connecter.SetActive (false);

      if (SceneManager.GetActiveScene ().name == "Home") {
        Liste.interactable = false;
        Down.interactable = false;
      } else if (SceneManager.GetActiveScene ().name == "Mobile") {
        GameObject _menu = GameObject.Find ("Menu");
        _menu.GetComponent<mMenu> ().OpenNewContenu (0);
        _menu.transform.GetChild (0).GetChild (0).gameObject.GetComponent<Button> ().interactable = false;
        ErrorPanel.SetActive(true);
        ErrorMessage.text = Error;
      }
    } else if (Connect == Conection.Valide) {
      SeConnect.SetActive (false);
      ErrorPanel.SetActive(false);
      SInscrire.SetActive (false);
      Connecter.SetActive (true);

      if (SceneManager.GetActiveScene ().name == "Home") {
        Liste.interactable = true;
        Down.interactable = true;
      } else if (SceneManager.GetActiveScene ().name == "Mobile") {
        GameObject _menu = GameObject.Find ("Menu");
        _menu.transform.GetChild (0).GetChild (0).gameObject.GetComponent<Button> ().interactable = true;
      }
    } else if (Connect == Conection.Erreur) {
      SeConnect.SetActive (true);
      ErrorPanel.SetActive (true);
      SInscrire.SetActive (false);
      Connecter.SetActive (false);

      // The single & evaluates both sides, but the result is the same as &&. Either an empty or a
      // null Error falls back to a generic message.
      if (Error != "" & Error != null)
        ErrorMessage.text = Error;
      else
        ErrorMessage.text = "Erreur Inconnu";

      if (SceneManager.GetActiveScene ().name == "Home") {
        Liste.interactable = false;
        Down.interactable = false;
      } else if (SceneManager.GetActiveScene ().name == "Mobile") {
        GameObject _menu = GameObject.Find ("Menu");
        _menu.GetComponent<mMenu> ().OpenNewContenu (0);
        _menu.transform.GetChild (0).GetChild (0).gameObject.GetComponent<Button> ().interactable = false;

      }
    } else if (Connect == Conection.Inscription)
    {
      SeConnect.SetActive(false);
      ErrorPanel.SetActive(false);
      SInscrire.SetActive(true);
      Connecter.SetActive(false);

      if (SceneManager.GetActiveScene().name == "Home")
      {
        Liste.interactable = false;
        Down.interactable = false;
      }
      else if (SceneManager.GetActiveScene().name == "Mobile")
      {
        GameObject _menu = GameObject.Find("Menu");
        _menu.GetComponent<mMenu>().OpenNewContenu(0);
        _menu.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Button>().interactable = false;
      }
    }
  }

  public void StartConnection () {
    StartCoroutine(Connection ());
  }

  /// <summary>
  /// Etape 0 returns to the login form. Etape 1 checks the mail and password and opens the sign-up
  /// form. Etape 2 checks the profile fields and sends the registration.
  /// </summary>
  public void StartInscription (int Etape) {
    if(Etape == 0)
    {
      Connect = Conection.NonConnect;
    } else if (Etape == 1)
    {
      Mail = MailInput.text;
      MdP = MdpInput.text;

      bool Valide = false;
      if (Mail.Contains("@"))
      {
        string[] Split = Mail.Split(new string[] { "@" }, System.StringSplitOptions.None);
        if (Mail.Contains("."))
        {
          string[] Split2 = Split[1].Split(new string[] { "." }, System.StringSplitOptions.None);
          if (Split2.Length >= 2 && Split[0].Length >= 1 & Split2[0].Length >= 1 & Split2[1].Length >= 1)
            Valide = true;
        }
      }
      // A password passes at four or more characters. The four branches cover every combination of
      // the two checks, so each failure gets its own message.
      if(MdP.Length >= 4 & Valide)
      {
        Connect = Conection.Inscription;
      } else if (Valide) {
        Connect = Conection.Erreur;
        Error = "Le mot de passe doit comporter plus de 4 caractères";
      } else if (MdP.Length >= 4) {
        Connect = Conection.Erreur;
        Error = "L'adresse mail doit être valide";
      } else {
        Connect = Conection.Erreur;
        Error = "L'adresse mail doit être valide" + System.Environment.NewLine + "Le mot de passe doit comporter plus de 4 caractères";
      }

    } else if (Etape == 2)
    {
      Name = NameInput.text;
      Birthday = BirthdayInput.text;
      UserName = UserNameInput.text;

      string[] split = Birthday.Split(new string[] { "/" }, System.StringSplitOptions.None);
      bool valideBirthday = false;
      int valideint;
      // && binds more loosely than &, so the length checks run before any index is read.
      // "05/11/1999" passes with parts of 2, 2 and 4 digits.
      if (split.Length == 3 && split[0].Length == 2 & split[1].Length == 2 & split[2].Length == 4 && int.TryParse(split[0], out valideint) & int.TryParse(split[1], out valideint) & int.TryParse(split[2], out valideint))
        valideBirthday = true;

      string[] split_name = Name.Split(new string[] { " " }, System.StringSplitOptions.None);
      bool valideName = false;
      // A name needs at least two space-separated words of two or more characters each, such as
      // "Jean Dupont". Two spaces in a row create an empty word and fail the check.
      if (Name.Length >= 2 & split_name.Length >= 2) {
        if (split_name[0].Length >= 2 & split_name[1].Length >= 2)
          valideName = true;
      }

      bool valideuser = false;
      if (UserName.Length >= 2)
        valideuser = true;



      // The three checks give eight outcomes, and each failing one has its own message.
      if (valideName & valideBirthday & valideuser)
      {
        string inscriptionUrl = URL + "create.php?mail=" + System.Uri.EscapeDataString(Mail) + "&username=" + System.Uri.EscapeDataString(UserName) + "&name=" + System.Uri.EscapeDataString(Name) + "&birth=" + System.Uri.EscapeDataString(Birthday);
        inscriptionUrl = inscriptionUrl.Replace(" ", "%20");
        StartCoroutine(Inscription(inscriptionUrl));
      } else if (valideName & valideuser) {
        Connect = Conection.Erreur;
        Error = "La date d'anniversaire doit être valide";
      } else if (valideBirthday & valideuser) {
        Connect = Conection.Erreur;
        Error = "Le nom et le prénom doivent être valide";
      } else if (valideName & valideBirthday) {
        Connect = Conection.Erreur;
        Error = "Le nom d'utilisateur doit comporter plus de 2 charactères";
      } else if (valideName) {
        Connect = Conection.Erreur;
        Error = "La date d'anniversaire et le nom d'utilisateur doivent être valide";
      } else if (valideBirthday) {
        Connect = Conection.Erreur;
        Error = "Le nom , le prénom et le nom d'utilisateur doivent être valide";
      } else if (valideuser) {
        Connect = Conection.Erreur;
        Error = "Le nom , le prénom et la date d'anniversaire doivent être valide";
      } else {
        Connect = Conection.Erreur;
        Error = "Le nom, le prénom, le nom d'utilistateur et la date d'anniversaire doivent être valide";
      }
    }
  }

  public IEnumerator Inscription(string Url)
  {
      Chargement.SetActive(true);
      GIF.Frame = 1;
      GIF.Frame = 0;
      WWWForm Formulaire = new WWWForm();
      // The password is sent in the form body rather than in the URL query.
      Formulaire.AddField("mdp", MdP);
      WWW www = new WWW(Url, Formulaire);
      yield return www;
      string s = www.text;
      Chargement.SetActive(false);
      if (s.Contains("Registration succesful !"))
      {
        Connect = Conection.Valide;
         // After a successful sign-up, the plain password is saved as a hash, or as empty if the
         // toggle is off.
         CompteWrite();
      }
      else
      {
        Connect = Conection.Erreur;
        Error = s;
      }
    }

  /// <summary>
  /// Returns the SHA-384 digest as lowercase hex: 48 bytes give 96 characters. The input bytes come
  /// from Encoding.Default, so non-ASCII text may hash differently on different platforms.
  /// </summary>
  public static string Hash (string value) {
    var hash = SHA384.Create ();
    var bytes = hash.ComputeHash (Encoding.Default.GetBytes (value));
    var result = new StringBuilder ();

    for (int i = 0; i < bytes.Length; i++) {
      result.Append (bytes [i].ToString ("x2"));
    }

    return result.ToString ();
  }

  public bool CompteRead() {
    string path = Application.persistentDataPath + "/account.account";
    if(File.Exists(path)) 
    { 
      string line; 
      StreamReader theReader = new StreamReader (path); 
      // Lines look like "1 = mail" and "2 = hash", as written by CompteWrite.
      while ((line = theReader.ReadLine ()) != null) {
        if (line.Contains ("1 = "))
          Mail = line.Replace ("1 = ", "");
        else if(line.Contains("2 = "))
          MdP = line.Replace("2 = ", "");
      }
      theReader.Close ();
      // An empty second field means the password was not saved, so no automatic login starts. The
      // toggle then mirrors that choice.
      if(MdP != "")
        StartCoroutine(Connection(Mail, MdP, true));
      SaveMdP.isOn = MdP != "";
      MailInput.text = Mail;
    }
    return File.Exists(path);
  }

  public void CompteWrite (bool hashed = false) {
    string path = Application.persistentDataPath + "/account.account";
    string hasher = Hash(MdP);
    if(hashed)
      hasher = MdP;
    // With the save toggle off, only the mail is kept.
    if (!SaveMdP.isOn)
      hasher = "";
    // The joined string is split on its separator, which writes exactly two lines: "1 = mail" and
    // "2 = hash".
    string line = "1 = " + Mail + "/?@\\2 = " + hasher;
    string[] write = line.Split(new string[] { "/?@\\" }, System.StringSplitOptions.None);
    File.WriteAllLines(path, write);
  }

  public void Disconnect () {
    Mail = "";
    MdP = "";
    Name = "";
    UserName = "";
    Birthday = "";
    Games = new string[0];
    Connect = Conection.NonConnect;
    string path = Application.persistentDataPath + "/account.account";
    // Deleting the file stops CompteRead from logging in again on the next start.
    File.Delete(path);

    if (SceneManager.GetActiveScene ().name == "Mobile") {
        GameObject _menu = GameObject.Find ("Menu");
        _menu.GetComponent<mMenu> ().OpenNewContenu (0);
      }
  }

  public enum Conection {
    Valide,
    Erreur,
    NonConnect,
    Inscription
  }
}
