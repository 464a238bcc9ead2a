/*
 * Keeps a single SoundPlayer behind a singleton. Awake creates it unless another instance already
 * exists, Start loads from the "Sound" path and applies the saved mute setting, and Update
 * advances it each frame.
 */
using UnityEngine;

public class Sound :SingletonMono<Sound>
{
    private SoundPlayer sound;

    public static SoundPlayer player
    {
        get
        {
            return SingletonMono<Sound>.I().sound;
        }
    }

    void Awake()
    {
        if( CheckAlreadyExists() ){ return; }
        //..抽象的な再生クラス生成
        sound = new SoundPlayer(this.gameObject,50);
    }

	void Start ()
    {
        player.Load("Sound");
        player.SetMute(UserData.savedata.isMute);
	}
	
	void Update ()
    {
        sound.Update(Time.deltaTime);
	}
}
