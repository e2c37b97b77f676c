/*
 * Cycles an Image through Frames. Each Anim run shows Frames[Frame], waits Speed seconds, then
 * advances Frame and wraps to 0 after the last frame. Update starts the next run whenever Frame
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GIFsPlayer : MonoBehaviour {

  public float Speed;
  public Sprite[] Frames;
  public Image img;
  public int Frame = 0;
  int prec;

  IEnumerator Anim () {
    img.sprite = Frames[Frame];
    yield return new WaitForSeconds (Speed);
    if (Frames.Length - 1 > Frame)
      Frame++;
    else
      Frame = 0;
  }

  private void Start () {
    img = GetComponent<Image>();
    StartCoroutine(Anim());
  }

  private void Update () {

    // A change to Frame, whether from Anim or from outside, starts the next step. prec then
    // records the value just handled.
    if (Frame != prec)
      StartCoroutine(Anim());

    prec = Frame;
  }
}
