/*
 * Calls Java methods on the running Android activity through raw JNI to turn ads on or off and to
 * read a country string. Each public method attaches the calling thread, reads the activity from
 * the player class's static currentActivity field, and resolves the method on the class path that
 * GetPackageName picks from two static flags on CLodingUIManager. The call is made only when the
 * activity is an instance of that class. GetCountry returns an empty string when the check fails.
 */
using System;
using UnityEngine;

internal class CADMobManager
{
    public static void EnableAds()
    {
        // Attaching first lets the JNI calls below run on whichever thread calls this method.
        AndroidJNI.AttachCurrentThread();
        IntPtr actObj = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
        IntPtr actField = AndroidJNI.GetStaticFieldID(actObj, "currentActivity", "Landroid/app/Activity;");
        // This is the running activity object that the later instance check and method call use.
        IntPtr obj_Activity = AndroidJNI.GetStaticObjectField(actObj, actField);

        String strPackageName = GetPackageName();

        // The class path depends on the current flags, for example m_isEnglish true with m_isNoAD
        // false resolves the OneTimer path.
        IntPtr obj_class = AndroidJNI.FindClass(strPackageName);
        IntPtr method_EnableAds = AndroidJNI.GetMethodID(obj_class, "EnableAds", "()V");

        // When the activity is not of the chosen class, nothing is called, so a flag setting that
        // does not match the running build is a silent no-op.
        if (AndroidJNI.IsInstanceOf(obj_Activity, obj_class))
        {
            // "()V" takes no arguments, so this array carries nothing to the Java method.
            jvalue[] parms = new jvalue[1];
            AndroidJNI.CallVoidMethod(obj_Activity, method_EnableAds, parms);
        }
    }

    public static void DisableAds()
    {
        AndroidJNI.AttachCurrentThread();
        IntPtr actObj = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
        IntPtr actField = AndroidJNI.GetStaticFieldID(actObj, "currentActivity", "Landroid/app/Activity;");
        IntPtr obj_Activity = AndroidJNI.GetStaticObjectField(actObj, actField);

        String strPackageName = GetPackageName();

        IntPtr obj_class = AndroidJNI.FindClass(strPackageName);
        IntPtr method_DisableAds = AndroidJNI.GetMethodID(obj_class, "DisableAds", "()V");

        if (AndroidJNI.IsInstanceOf(obj_Activity, obj_class))
        {
            jvalue[] parms = new jvalue[1];
            AndroidJNI.CallVoidMethod(obj_Activity, method_DisableAds, parms);
        }
    }

    public static String GetCountry()
    {
        AndroidJNI.AttachCurrentThread();
        IntPtr actObj = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
        IntPtr actField = AndroidJNI.GetStaticFieldID(actObj, "currentActivity", "Landroid/app/Activity;");
        IntPtr obj_Activity = AndroidJNI.GetStaticObjectField(actObj, actField);

        String strPackageName = GetPackageName();

        IntPtr obj_class = AndroidJNI.FindClass(strPackageName);
        // The signature "()Ljava/lang/String;" means no arguments and a java.lang.String result.
        IntPtr method_getCountry = AndroidJNI.GetMethodID(obj_class, "GetCountry", "()Ljava/lang/String;");

        if (AndroidJNI.IsInstanceOf(obj_Activity, obj_class))
        {
            jvalue[] parms = new jvalue[1];
            IntPtr result = AndroidJNI.CallObjectMethod(obj_Activity, method_getCountry, parms);

            // Converts the returned Java string reference into a managed C# string.
            return AndroidJNI.GetStringUTFChars(result);
        }

        // Reached when the instance check fails.
        return String.Empty;
    }

    /// <summary>
    /// English against non-English picks between the OneTimer and OneTimerKor families, and
    /// m_isNoAD adds the Ranking suffix, which gives four possible paths.
    /// </summary>
    public static String GetPackageName()
    {
        String strPackageName = String.Empty;

        if (CLodingUIManager.m_isEnglish && CLodingUIManager.m_isNoAD)
        {
            strPackageName = "com/RalbeTra/OneTimerRanking/AdMobTestActivity";                    //영어
        }
        else if (CLodingUIManager.m_isEnglish && !CLodingUIManager.m_isNoAD)
        {
            strPackageName = "com/RalbeTra/OneTimer/AdMobTestActivity";                    //영어
        }
        else if (!CLodingUIManager.m_isEnglish && CLodingUIManager.m_isNoAD)
        {
            strPackageName = "com/RalbeTra/OneTimerKorRanking/AdMobTestActivity";                    //한글
        }
        else
        {
            strPackageName = "com/RalbeTra/OneTimerKor/AdMobTestActivity";                    //한글
        }

        return strPackageName;
    }
}
