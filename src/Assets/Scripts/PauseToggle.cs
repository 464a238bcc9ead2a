/*
 * Pauses or resumes the game from a single toggle. SetPause shows one of two button objects, sets
 * every sound volume rate to 0 or 1, and sets Time.timeScale to 0 or 1; isPause mirrors the result
 * for other scripts.
 */
using UnityEngine;

public class PauseToggle : MonoBehaviour {

    [SerializeField]
    GameObject m_Play;
    [SerializeField]
    GameObject m_Pause;

    public bool isPause = false;    //..外部から見る用.

	// Use this for initialization
	void Start () {
        // Forces the unpaused state at startup; since se is true, this plays the sound effect as
        // well.
        SetPause( false, true );
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void SetPause( bool pause, bool se = true )
    {
        m_Pause.SetActive(!pause);
        m_Play.SetActive( pause );
        if(pause)
        {
            //..音も一緒に止めておく.
            Sound.player.SetAllVolumeRate(0.0f);
            if (se)
            {
                Sound.player.Play("decide__DM-CGS-28");
            }
            Time.timeScale = 0.0f;
        }
        else
        {
            //..音も一緒に元に戻す.
            Sound.player.SetAllVolumeRate(1.0f);
            if (se)
            {
                Sound.player.Play("decide__DM-CGS-28");
            }
            Time.timeScale = 1.0f;
        }
        isPause = pause;
    }

	public void OnPlay()
    {
        SetPause(false, true );
    }
    public void OnPause()
    {
        SetPause(true, true);
    }

    public void OnJumpButton()
    {
        // The jump button only unpauses; during play it does nothing, so it never pauses.
        if (!isPause) { return; }
        SetPause(false, true );
    }
}
