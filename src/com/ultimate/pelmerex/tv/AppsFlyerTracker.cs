/*
 * A Unity component that holds constants for an Android app id, an iOS app id and a key; its Start
 * method has an empty body.
 */
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
  public class AppsFlyerTracker : MonoBehaviour
  {
    
    private const string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";
    private const string IOS_APP_ID = "YOUR_IOS_APP_ID";
    private const string DEV_KEY = "YOUR_DEV_KEY";


    void Start()
    {

    }

  }
}
