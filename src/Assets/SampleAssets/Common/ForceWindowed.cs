/*
 * On Windows, macOS and Linux standalone players, requests a 480 by 852 window and then removes
 * this component; on Android, turns fullscreen off.
 */
using UnityEngine;

public class ForceWindowed : MonoBehaviour {

    void Awake() {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // ウインドウサイズ
            int width = 480;
            int height = 852;
            Screen.SetResolution(width, height, false);

            Destroy(this);
        }
        if(Application.platform == RuntimePlatform.Android)
        {
            Screen.fullScreen = false;
        }
    }
}
