/*
 * Runs one file download at a time. StartDownloadFile fills the panel's children 0 to 2 and starts
 * an asynchronous WebClient download whose events only set fields. Each frame, Update shows the
 * percentage in child 3; once the completion flag is set, it either reports the error or copies
 * the file into the chosen folder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Net;

/// <summary>
/// Downloads one game version at a time in the background and shows it on the downloads page
/// (Panel: child 0 the icon, 1 the game, 2 the version, 3 the progress).
/// </summary>
public class maj : MonoBehaviour {

  public GameObject Panel;
  bool EnCours, Fini;
  int Progression;
  string Fichier, Dossier;
  System.Exception Erreur;

  public bool StartDownloadFile (string url, string path, string version, string game, string folder, Sprite icon) {
    if (EnCours)
      return false;
    EnCours = true;
    Fini = false;
    Progression = 0;
    Fichier = path;
    Dossier = folder;
    Panel.transform.GetChild(0).GetComponent<Image>().sprite = icon;
    Panel.transform.GetChild(1).GetComponent<Text>().text = game;
    Panel.transform.GetChild(2).GetComponent<Text>().text = version;

    WebClient client = new WebClient();
    client.DownloadProgressChanged += (s, e) => Progression = e.ProgressPercentage;
    client.DownloadFileCompleted += (s, e) => { Erreur = e.Error; Fini = true; };
    client.DownloadFileAsync(new System.Uri(url), path);
    return true;
  }

  private void Update () {
    if (!EnCours)
      return;
    Text progression = Panel.transform.GetChild(3).GetComponent<Text>();
    progression.text = Progression + " %";
    if (!Fini)
      return;
    EnCours = false;
    if (Erreur != null) {
      progression.text = "Erreur : " + Erreur.Message;
      return;
    }
    // An empty folder skips the copy, leaving the file only at its download path. Backslashes
    // become slashes before the folder is created, and the copy overwrites a file of the same
    // name.
    if (Dossier != "") {
      string dossier = Dossier.Replace('\\', '/');
      Directory.CreateDirectory(dossier);
      File.Copy(Fichier, Path.Combine(dossier, Path.GetFileName(Fichier)), true);
    }
    progression.text = "Terminé";
  }
}
