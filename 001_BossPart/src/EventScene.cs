/*
 * Bridges from Unity to an Android Java SDK class through the JNI wrapper types. On Start it
 * initializes the SDK with the application context, then sets one string parameter.
 */
using UnityEngine;

public class EventScene : MonoBehaviour
{
		private static AndroidJavaObject currentActivity;
		private static AndroidJavaClass adtechStudio;
				
		/// <summary>
		/// Lazily looks up the Java class and fills currentActivity on first access. In Start this
		/// getter runs before currentActivity is read as an argument, so the context is already
		/// set.
		/// </summary>
		private static AndroidJavaClass AdtechStudio {
				get {
						if (adtechStudio == null) {
								AndroidJavaClass UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
								currentActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity").Call<AndroidJavaObject> ("getApplicationContext");
								adtechStudio = new AndroidJavaClass ("jp.co.rightsegment.RightSegmentSDK");
						}
				
						return adtechStudio;
				}

		}

		void Start ()
		{
				AdtechStudio.CallStatic ("initialize", currentActivity);
				AdtechStudio.CallStatic ("setParam", "dmid", "YOUR_DMID"); 
		}


}
