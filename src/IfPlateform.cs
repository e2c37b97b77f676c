/*
 * When a method is called, or at Start when OnStart is set, invokes one of three
 * Inspector-configured events chosen by the runtime platform.
 */
using UnityEngine;
using UnityEngine.Events;

public class IfPlateform : MonoBehaviour
{
    [System.Serializable]
    public class pc : UnityEvent
    {}

    [System.Serializable]
    public class android : UnityEvent
    {}

    [System.Serializable]
    public class ios : UnityEvent
    {}

    [SerializeField]
    private pc PC;
    [SerializeField]
    private android Android;
    [SerializeField]
    private ios iOS;
    public bool OnStart = true;

    void Start()
    {
        if (OnStart)
            Invoke();
    }

    public void Invoke()
    {
      // Any platform other than Android and iPhone, including the editor and desktop, falls
      // through to the PC event.
      if (Application.platform == RuntimePlatform.Android)
        Android.Invoke();
      else if (Application.platform == RuntimePlatform.IPhonePlayer)
        iOS.Invoke();
      else
        PC.Invoke();
    }
}
