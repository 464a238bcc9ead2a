/*
 * Shows the saved migration_length as digit sprites through DispNumMgr. The value is drawn once at
 * Start and redrawn only when it changes.
 */
using UnityEngine;

public class DispDistanceMgr : DispNumMgr
{
	public float FONT_SIZE = 64;
	public float FONT_SCALE = 0.45f;
	/// <summary>
	/// 0xFFFFFFFF marks that nothing has been drawn yet; Start replaces it with the value it draws.
	/// </summary>
	uint PrevCount = 0xFFFFFFFF;
    //--------------------------------------------------------------------------------
    void Awake()
    {
        base.Awake();

        // Set after base.Awake, so these inspector values decide the spacing and scale that
        // dispPoint uses.
        BASE_FONT_SIZE = FONT_SIZE;
        BASE_FONT_SCALE = FONT_SCALE;
    }

    // Use this for initialization
    void Start()
    {
        // The base Start must first adopt the "user_Distance_0" child as the first digit, because
        // dispPoint draws into it.
        base.Start();

        dispPoint(UserData.savedata.migration_length);
        PrevCount = UserData.savedata.migration_length;
    }
    // Update is called once per frame
    void Update()
    {
        if ( PrevCount != UserData.savedata.migration_length )
        {
            dispPoint(UserData.savedata.migration_length);
            PrevCount = UserData.savedata.migration_length;
    }
}
}
