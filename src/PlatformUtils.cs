/*
 * Static properties that sort Application.platform into platform families for platform-specific
 * branching. Windows covers the editor, desktop player, web player, Windows Store builds for ARM,
 * x64 and x86, and Windows Phone 8. Mac covers editor and player, while iOS and Android each match
 * only their player. The instance constructor is empty.
 */
using UnityEngine;

public class PlatformUtils
{
    public PlatformUtils()
    {
    }

    public static bool WindowsPlatform
    {
        get
        {
            return Application.platform == RuntimePlatform.WindowsEditor
                || Application.platform == RuntimePlatform.WindowsPlayer
                || Application.platform == RuntimePlatform.WindowsWebPlayer
                || Application.platform == RuntimePlatform.WSAPlayerARM
                || Application.platform == RuntimePlatform.WSAPlayerX64
                || Application.platform == RuntimePlatform.WSAPlayerX86
                || Application.platform == RuntimePlatform.WP8Player;
        }
    }

    public static bool iOSPlatform
    {
        get
        {
            return RuntimePlatform.IPhonePlayer == Application.platform;
        }
    }

    public static bool AndroidPlatform
    {
        get
        {
            return RuntimePlatform.Android == Application.platform;
        }
    }

    public static bool MacOSXPlatform
    {
        get
        {
            return Application.platform == RuntimePlatform.OSXEditor
              || Application.platform == RuntimePlatform.OSXPlayer;
        }
    }
}
