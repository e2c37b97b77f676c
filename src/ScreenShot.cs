using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen view of a screenshot: child 0 the image, child 1 its name.
/// </summary>
public class ScreenShot : MonoBehaviour {

  public void PleinEcran (Sprite img, string nom) {
    gameObject.SetActive(true);
    transform.GetChild(0).GetComponent<Image>().sprite = img;
    transform.GetChild(1).GetComponent<Text>().text = nom;
  }
}
