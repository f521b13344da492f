using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;

public class Platform
{
    public enum RunningPlatform { UnityEditor, Android, Iphone, BBZ10, WP8, Unknown }
    public static RunningPlatform ActualRunningPlatform
    {
        get
        {
            if (isUnityEditor)
            {
                return RunningPlatform.UnityEditor;
            }
            else if (isAndroid)
            {
                return RunningPlatform.Android;
            }
            else if (isIPhone)
            {
                return RunningPlatform.Iphone;
            }
            else if (isBB10)
            {
                return RunningPlatform.BBZ10;
            }
            else if (isWP8)
            {
                return RunningPlatform.WP8;
            }
            else{
                return RunningPlatform.Unknown;
            }
        }
    }
    
    /**
     * 
     * BEWARE : The following code fragment will confuse you a lot, I swear. Just saying !
     * */
    
    public static bool isUnityEditor
    {
        get
        {
            bool isUnity = false;
            #if UNITY_EDITOR
                isUnity = true;
            #endif


            return (isUnity || Application.isEditor);
        }
    }

    public static bool isAndroid { get { return Application.platform == RuntimePlatform.Android; } }
    public static bool isIPhone { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }
    public static bool isBB10 { get { return Application.platform == RuntimePlatform.BB10Player; } }
    public static bool isWP8 { get { return Application.platform == RuntimePlatform.WP8Player; } }
}
