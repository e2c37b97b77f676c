using UnityEngine;

/// <summary>
/// Home scene's page menu: page NMenu of Pages is shown, the others hidden, whether NMenu was set
/// by Chang or directly.
/// </summary>
public class Menu : MonoBehaviour {

  public GameObject[] Pages;
  public int NMenu;

  public void Chang (int n) {
    NMenu = n;
  }

  protected void Update () {
    for (int i = 0; i < Pages.Length; i++)
      if (Pages[i] != null)
        Pages[i].SetActive(i == NMenu);
  }
}
