/*
 * Button handlers for the help page: three forward to URLSupport link jumps, and closing plays a
 * click sound and deactivates the page.
 */
using UnityEngine;

public class HelpPage : MonoBehaviour {

	public void OnFB()
    {
        URLSupport.JumpToFacebook();
    }

    public void OnOtherApps()
    {
        URLSupport.JumpToWebPage();
    }
    public void OnOtherTokusyohou()
    {
        URLSupport.JumpToTokusyohou();
    }

    public void OnClose()
    {
        Sound.player.Play( "kurage_button72" );
        gameObject.SetActive(false);
    }
}
