/*
 * A flag that pays out gems when a "Player"-tagged collider enters its trigger, bumps the shared
 * UserData counters, then launches itself with random force and spin. Start caches the components,
 * a shared GemCounter and the local rest position. OnBlockInit later uses that position to put the
 * flag back under a parent as a still, kinematic body, so it needs Start to have run first; Jump
 * detaches the flag and hands it to physics.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlagJump : MonoBehaviour {

	public class Res
	{
		public Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
		
		/// <summary>
		/// Loads every sprite under path and stores only the first whose name equals sprite_name.
		/// Nothing is added if none match, and Dictionary.Add throws if key is already present.
		/// </summary>
		public void Load( int key, string path, string sprite_name )
		{
			Sprite[]	sprites = Resources.LoadAll<Sprite>(path);

            foreach( Sprite sp in sprites )
                if( sp.name == sprite_name )
                {
                    this.sprites.Add(key, sp);
                    return; // 一つのみ追加
                }
		}
	}
	
	private const float RANDOM_RANGE = 30;
	
	private const int GEMCOUNT = 1;
	private const int MAX_GEMCOUNT = 20;
	public string m_ResourcePath = "Common/";
	private static GemCounter GemCounter = null;

	private Rigidbody2D m_RigiComp;
	private SpriteRenderer m_SpriteComp;

    private static Dictionary<string, Res> gRes = new Dictionary<string, Res>();
    private Res m_MyRes;
    private NumImgCtrl m_Number;
    private Vector3 ResetPos = Vector3.zero;

    void Awake()
    {
        m_Number = this.GetComponentInChildren<NumImgCtrl>();
        if (m_Number == null)
            Debug.LogError("m_Number is null.");
    }

	void Start()
	{
		m_RigiComp = this.gameObject.GetComponent<Rigidbody2D> ();
		if (m_RigiComp == null)
			Debug.Log (@"Not found 「m_RigiComp」");

		// GemCounter is static, so the "UserGemPoint" lookup runs once and every flag shares its
		// result.
		if (GemCounter == null) {
			GameObject gemObj = GameObject.Find("UserGemPoint");
			GemCounter = gemObj.GetComponent<GemCounter>();
		}

		m_SpriteComp = this.GetComponent<SpriteRenderer> ();
		if (m_SpriteComp == null)
			Debug.Log (@"Not found 「m_SpriteComp」");

		const float sp_scale = 0.135f;
		m_SpriteComp.transform.SetLocalScale (sp_scale, sp_scale, sp_scale);
        m_SpriteComp.sortingOrder = -1;

        ResetPos = this.transform.localPosition;
	}

	void Update()
	{
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
        if( coll.tag == "Player" )
        {
            // Disabling the collider stops further trigger callbacks, so one pickup pays out once
            // until OnBlockInit re-enables it.
            this.GetComponent<Collider2D>().enabled = false;

            // Gems grow with the flags taken so far, capped at 20: now_flag_count 4 gives 5 gems,
            // and 25 gives 26, clamped to 20. The counter is incremented only further down, so
            // this uses the value before this pickup.
            int my_gem_count = GEMCOUNT * ((int)SingletonMono<UserData>.I().now_flag_count + 1);
            my_gem_count = Mathf.Min(my_gem_count, MAX_GEMCOUNT);
            for (int i = 0; i < my_gem_count; i++)
            {
                float random1 = Random.Range(0, 1.0f);
                float random2 = Random.Range(0, 1.0f);

                // Each offset spans -15 to 15, so gems appear around a point 50 units above the
                // player.
                float addx = (RANDOM_RANGE * random1) - 15;
                float addy = (RANDOM_RANGE * random2) - 15;

                float posx = coll.transform.position.x + addx;
                float posy = coll.transform.position.y + 50 + addy;

                Vector2 pos = new Vector2(posx, posy);
                GemCounter.ReqGem(pos, 0, Mathf.PI * 2
                                  , 0.5f, 8, 1, 1.25f);

                SingletonMono<UserData>.I().add_gem++;
            }
					
            this.transform.SetParent(this.gameObject.transform.parent);

            int soundid = Sound.player.Play("soundeffectlab__strike1", 1, 1, false, 0, 0);
            Sound.player.SetPitch(soundid, Random.Range(0.85f, 1.1f));

            SingletonMono<UserData>.I().game_difficult++;
            SingletonMono<UserData>.I().now_flag_count++;

            int now_flag = (int)SingletonMono<UserData>.I().now_flag_count;

            Jump();
        }
	}

	public void SetFlagNumber(int num)
	{
		m_Number.Set (num, true);
	}

	public void OnBlockInit(Transform parent)
	{
		this.GetComponent<Collider2D> ().enabled = true;
		this.transform.SetParent (parent);

		m_RigiComp.isKinematic = true;
		m_RigiComp.velocity = Vector2.zero;
		m_RigiComp.angularVelocity = 0;
		// Kinematic keeps the flag still on its parent; gravityScale only matters after Jump makes
		// the body dynamic.
		m_RigiComp.gravityScale = 3;
		this.transform.localPosition = ResetPos;
		this.transform.localRotation = Quaternion.identity;
	}

	public void Jump()
	{
		this.transform.SetParent (null);
		m_RigiComp.isKinematic = false;
		// Angles of 100 to 145 degrees point up and to the left. At 120 degrees the direction is
		// (-0.5, 0.866), which is then scaled by a force of 75000 to 90000.
		float force = Random.Range (7500f * 10, 9000f * 10);
		float degree = Random.Range (100, 145f);
		float angle = degree * Mathf.Deg2Rad;
		Vector2 angleVec = new Vector2 (Mathf.Cos (angle), Mathf.Sin (angle));
		m_RigiComp.AddForce (angleVec * force, ForceMode2D.Force);
		m_RigiComp.AddTorque( Random.Range(120f,360f), ForceMode2D.Force);
	}
}
