/*
 * Mutes and unmutes an exposed AudioMixer parameter and swaps the Yes/No indicator objects to
 * match. Start reads the initial state from whether Yes is active.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class audio : MonoBehaviour {

  public AudioMixer mixer;
  public string parameterName = "Master";
  bool Audio = true;

  public GameObject Yes, No;

  public void AudioChang (bool mute) {
    // Each call flips the current state. The value 0 restores the parameter and -80 silences it.
    Audio = !Audio;
    if (Audio)
      mixer.SetFloat (parameterName, 0);
    else
      mixer.SetFloat (parameterName, -80);
    if (Audio)
    {
      Yes.SetActive(true);
      No.SetActive(false);
    } else {
      Yes.SetActive(false);
      No.SetActive(true);
    }
  }

  private void Start() {
    if (Yes.activeInHierarchy)
      Audio = true;
    else
      Audio = false;
  }

}
