/*
 * Sets the orthographic size of two cameras once at startup and publishes a static instance
 * reference. The size comes either from the fixed inspector value or from the screen's aspect
 * ratio, plus a bonus when Android display metrics suggest a large screen.
 */
using UnityEngine;
using System;

public class BaseConfiguration : MonoBehaviour
{

    public float PageOffset { get; set; }
    public float OrtographicSize { get; protected set; }
    public float IsTablet { get; protected set; }
    public Camera perspectiveCamera;
    public Camera orthographicCamera;
	public Camera TopOrthographicCamera;
    public static BaseConfiguration Script;
    public bool fixedCameraSize = false;
	public float cameraSize = 1.0f;

    private void Awake()
    {
        // Script is taken from the orthographic camera's object, and the sizes are written through
        // that component rather than this one.
        Script = orthographicCamera.GetComponent<BaseConfiguration>();

        if (fixedCameraSize) {
            OrtographicSize = cameraSize;
        } else {
			float screenRatio = (float)Screen.width / (float)Screen.height;
			// Portrait 1080x1920 gives ratio 0.5625, so -1.125+2.35 = 1.225; landscape 1.78 gives
			// -1.21, clamped to 0.95.
			OrtographicSize = Mathf.Max(0.95f, -2f * screenRatio + 2.35f);
			if (deviceIsTablet()) {
				OrtographicSize += 0.35f;
			}
        }
        Script.orthographicCamera.orthographicSize = OrtographicSize;
        Script.TopOrthographicCamera.orthographicSize = OrtographicSize;
    }

    protected static bool deviceIsTablet() {
		try {
			using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (var metricsClass = new AndroidJavaClass("android.util.DisplayMetrics"))
			using (var metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
			using (var activity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			using (var wm = activity.Call<AndroidJavaObject>("getWindowManager"))
			using (var d = wm.Call<AndroidJavaObject>("getDefaultDisplay")) {
				d.Call("getMetrics", metrics);
				int hPixels = metrics.Get<int>("heightPixels");
				int wPixels = metrics.Get<int>("widthPixels");
				var x = metrics.Get<float>("xdpi");
				var y = metrics.Get<float>("ydpi");

				// Pixels divided by dpi gives inches per axis, so diag is the physical diagonal in
				// inches.
				var diag = Mathf.Sqrt(Mathf.Pow(hPixels / y, 2) + Mathf.Pow(wPixels / x, 2));
				return diag >= 6.0f;
			}
		} catch (Exception) {
			// Any failure, such as having no Android Java bridge, reports not tablet.
			return false;
		}
	}
}
