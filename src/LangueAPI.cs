using UnityEngine;

/// <summary>
/// The player's language, as the catalogue names it, and the catalogue's text made ready to show.
/// </summary>
public static class LangueAPI {

  public static string LangGet () {
    if (Application.systemLanguage == SystemLanguage.French)
      return "Français";
    return "Anglais";
  }

  public static string FormatString (string text) {
    return text.Replace("\\n", "\n");
  }
}
