/*
 * Shows a gem count as a row of digit images and animates gem sprites that fly toward an arrival
 * point, adding each arrival to the count. ReqGem launches a gem from a position scaled into UI
 * space, reusing an inactive pooled GemUnit or creating one. Each frame, Update clamps the
 * requested count, grows or shrinks the digit objects, and picks each digit's sprite from the Res
 * cache. It then moves the gems and, when one reaches the arrival point, erases it and adds its
 * points. Res sprites are loaded once per resource path and shared through a static dictionary, so
 * Awake must run before Update reads m_MyRes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ジェムの数を表示するクラス
/// </summary>
public class GemCounter : MonoBehaviour 
{
	#region 定数
	/// <summary>
	/// Pool cap: once m_Gems holds this many units and all are active, ReqGem adds a point to unit
	/// 0 instead of creating another, so that gem counts more than one on arrival.
	/// </summary>
	private const int MAX_DISP = 50;
	// ジェムを一回で取得できる数の上限
	#endregion

	#region メンバー定義
	private GameObject m_NumPrefab;				// 点数をあらわすプレハブ
	private GameObject m_GemPrefab;				// ジェムのプレハブ
	private GameObject m_Parent;				// 親
	public GameObject m_GemArrivePoint;         // 親になりたい人
	/// <summary>
	/// Anchored x of the first digit slot; every digit is placed relative to it.
	/// </summary>
	private float m_BasePoint = 0;				// 基準点
	/// <summary>
	/// Target count that Update renders, clamped to 99999; arriving gems add their points here.
	/// </summary>
	private uint m_ReqPoint = 0;				// 要求された点数
    private int request_num = 0;                // 配置されているコインに要求された数
    public string m_ResourcePath;               // ジェムのリソース読み込み先

    /// <summary>
    /// リソース
    /// </summary>
    GemCounter.Res m_MyRes;


    // 表示中の数字挙動を再現するため
    private float FONT_SIZE = 64.0f;
	private float FONT_SCALE = 0.25f;
	private float NEAR_DISTANCE = 3.0f;
    /// <summary>
    /// 表示中の数字オブジェクト
    /// </summary>
    private List<GameObject> m_Numbers = new List<GameObject> ();

    /// <summary>
    /// 表示中の数字オブジェクトのコンポーネント
    /// </summary>
    private List<Image> m_Compo = new List<Image> ();

    /// <summary>
    /// ジェム保持クラス群
    /// </summary>
    private List<GemUnit> m_Gems = new List<GemUnit> ();

    /// <summary>
    /// 現在の数（表示内容）
    /// </summary>
    private uint m_NowPoint = 9;
    #endregion
    
    //リソース
    private static System.Collections.Generic.Dictionary<string, Res> gRes = new System.Collections.Generic.Dictionary<string, Res>();


    /// <summary>
    /// リソースパス名
    /// </summary>
    private string m_ObjName = "user_gem_";

    /// <summary>
    /// Worldを表示しているカメラと座標変換するための
    /// 中間地点を管理しているカメラの高さの比率
    /// </summary>
    private float m_ScaleWorldToUI = 1;

    /// <summary>
    /// 中間地点を管理しているカメラの高さの比率を算出する
    /// </summary>
    public void UpdateWorldToRecordLineScale()
    {
        // Both cameras are looked up by name on every call, so objects with these exact names must
        // exist.
        Camera middle = GameObject.Find("UICamera").GetComponent<Camera>();
        Camera world = GameObject.Find("2DCamera").GetComponent<Camera>();
        // Example: UI size 5 and world size 10 give 0.5, so ReqGem turns (4, 2) into (2, 1).
        m_ScaleWorldToUI = middle.orthographicSize / world.orthographicSize;
    }


    /// <summary>
    /// リソース
    /// </summary>
    public class Res
    {
        /// <summary>
        /// Keyed by the digit parsed from the last character of each sprite name; Dictionary.Add
        /// throws if two sprites end in the same digit.
        /// </summary>
        public Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();

        public void Load(string path)
        {
            Sprite[] sources = Resources.LoadAll<Sprite>(path);

            foreach (Sprite source in sources)
            {
                int Num = -1;
                // A sprite named "user_gem_7" is stored under key 7; names ending in a non-digit
                // are skipped.
                if (int.TryParse(source.name[source.name.Length - 1].ToString(), out Num))
                {
                    sprites.Add(Num, source);
                }
            }
        }
    }


    /// <summary>
    /// ジェムおやくそくクラス
    /// EDIT:Composite化でもよかったけどクラス増えるのもなんだし
    /// </summary>
    public class GemUnit {
		private const float max_spd = 20;   // 最大速度	
		private const float rad270 = 3 * Mathf.PI / 2;
		/// <summary>
		/// Multiplying by delta seconds makes movement per frame scale with frame time; at about
		/// 1/60 s the factor is close to 1.
		/// </summary>
		private const float fps60 = 59.88024f;				// 多分FPS

		public GameObject obj;              // ほんち
		public Vector3    start_pos;		// 初期座標
		public Vector3    base_velocity;	// 初期速度
		public Vector3    velocity;			// 現在の速度
		public float      t;		 		// 経過時間
        private bool erase;					// 消去済みか
        private float rotspd;				// 回転に掛ける速度
		public float rotate_time = 1.0f;	// どのくらい時間掛けてまわす？
        public int point = 1;				// ポイント

		/// <summary>
		/// 消去されているかのアクセッサ
		/// </summary>
        public bool isErase	{
            get {
                return erase;
            }
        }

        /// <summary>
		/// 初期化
		/// </summary>
        /// <param name="local_pos">Local position.</param>
        /// <param name="init_spd">Init spd.</param>
        /// <param name="rot_time">Rot time.</param>
        public void Init(GameObject ctrl,Vector3 local_pos, Vector3 init_spd, float rot_time){
			obj = ctrl;					// オブジェクト
			start_pos = local_pos;		// 開始位置
			base_velocity = velocity = init_spd;	// 初期速度
			rotate_time = rot_time;     // どのくらい時間掛けてまわす？
			t = 0;              // 経過時間初期化
            // Degrees added to the rotation on every Update, with a random sign.
            rotspd = Random.Range(-5f,5f);       // 回転速度はひとまずランダムダネっ！

			obj.SetActive (true);		// 有効にする

			// 以下の順序だと挙動が変になる気がする。
			obj.GetComponent<SpriteRenderer> ().enabled = true;
            erase = false;

        }

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="sec">Seconds.</param>
		public void Update(float sec){
			if (!erase) {
				t+= sec;

                float t2 = t * t;
                // Speed grows with the square of elapsed time: at t = 0.5 the factor is 3.5, at t
                // = 1 it is 11.
                velocity = base_velocity * (1 + (t2*10));

				// 徐々に加速させないものかな。。
				// 最大速度を超えない対策
				float mag = velocity.magnitude;
				// Only the length is capped; the direction comes from the blend below.
				if( mag > max_spd ){
					mag = max_spd;

				}

				// 現在の位置から原点へのベクトル
				Vector3 to_origin = -obj.transform.localPosition;
				// Zは邪魔
				to_origin.z = 0;

				// 最初の360度は直線で、残りは原点に向かって移動させるためのキュリオイテキ計算値
				float s = Mathf.Min(1,t / rotate_time)*Mathf.PI*0.5f + rad270;
				float c = Mathf.Cos (s);
				// These clamps keep c a valid blend weight against float rounding.
				if (c < 0) {
					c = 0;
				}
				if (c > 1) {
					c = 1;
				}

				// 原点に向かって移動させたいんだねーーーっ
				Vector3 final_direction = Vector3.Lerp(velocity.normalized, to_origin.normalized,c);
				final_direction *= mag;

				// Position is local to m_GemArrivePoint, so the origin is where gems are
				// collected.
				obj.transform.localPosition += final_direction * (sec*fps60);
				
				// Rotation builds up per frame, not per second.
				obj.transform.localRotation = Quaternion.AngleAxis (rotspd, Vector3.forward) * obj.transform.localRotation;
			} else {
				// 消音まで待機
				if( !obj.GetComponent<AudioSource> ().isPlaying ){
					// Deactivating frees the slot for reuse by ReqGem. If muted, no sound was
					// played, so this happens on the next Update.
					obj.SetActive( false );
				}
			}

		}


		/// <summary>
		/// 消されたときの処理
		/// </summary>
        public void OnErase(){
            // A second call returns early, so the sound and the sprite hiding happen only once.
            if (erase) {       // 一応二重鳴らし防止
                return;
            }
            erase = true;

            if(!UserData.savedata.isMute){
				obj.GetComponent<AudioSource>().Play();
				obj.GetComponent<AudioSource>().volume = 0.4f;
			}
			// The sprite hides at once while the object stays active until the sound ends.
			obj.GetComponent<SpriteRenderer> ().enabled = false;
        }
	}


	/// <summary>
	/// ベースになる座標を設定する
	/// </summary>
	void Awake()
	{
        // リソースがないなら読み込む
        if (!gRes.ContainsKey(m_ResourcePath))
        {
            // The first instance with a given path loads the sprites; later instances share the
            // cached Res.
            m_MyRes = new Res();
            m_MyRes.Load(m_ResourcePath);
            gRes.Add(m_ResourcePath, m_MyRes);
        }
        else
        {
            m_MyRes = gRes[m_ResourcePath];
        }
        // Only logs; execution goes on with an empty table.
        if(m_MyRes.sprites.Count == 0)
        {
            Debug.LogError("m_Sprites.Count is Zero.");
        }
    }

	/// <summary>
	/// 初期化
	/// </summary>
	void Start () {
        // スケールの調整
        UpdateWorldToRecordLineScale();

        // ジェムのプレハブをロード
        m_GemPrefab = Resources.Load ("Stage/Block/Gem") as GameObject;
		if (m_GemPrefab == null) {
			Debug.Log ("Not found 「m_GemPrefab」");
		}

		// 数字のプレハブをロード
		m_NumPrefab = Resources.Load ("Stage/user_Distance_") as GameObject;
		if (m_NumPrefab == null) {
			Debug.Log ("Not found 「m_NumPrefab」");
		}

		// ジェムの親を探す
		m_Parent = GameObject.Find ("UserGemRoot");
		if (m_Parent == null) {
			Debug.Log ("Not found 「m_Parent」");
		}

		// とりあえず最初は 9 表示で
		GameObject num = transform.FindChild( "user_Distance_0" ).gameObject;
		Image compo = num.GetComponent<Image>();
		m_Numbers.Add( num );
		m_Compo.Add( compo );

        ResetGemObject();

		if (num == null) {
			Debug.Log ("Not found 「num」");
		}
		
		// 下地の座標を得る
		RectTransform tf = (num.transform as RectTransform);
		m_BasePoint = tf.anchoredPosition.x;
		// Starts the display from the saved gem count.
		m_ReqPoint = UserData.I().GetUserGemCount ();
	}
	
	// Update is called once per frame
	void Update () {
		// ジェムが三桁になったらゲームクラッシュするかな？！（スゲー画像予定
		if (m_ReqPoint > 99999) {
			// Keeps the display to at most five digits.
			m_ReqPoint = 99999;
		}

		// 何桁必要？
		uint dig = 0;
		// Counts digits by repeated division: 305 takes three passes; 0 takes none and is raised
		// to 1 below.
		uint ans = m_ReqPoint;
		while (0 < ans) {
			ans /= 10;
			dig++;
		}
		if (dig == 0) {
			dig = 1;
		}
				
		// Digit objects are added or removed only when the digit count changes.
		if (m_Numbers.Count != dig) {
			// 出現している数字と増加する表示をする数字にズレがある

			if (m_Numbers.Count < dig) {
				// 格納する器が足りない！増やせい！

				// 足りない分を補えーい！
				for (int loop = m_Numbers.Count; loop < dig; loop++) {
					// New digits are appended at higher indexes, which show higher place values.
					GameObject num = Instantiate (m_NumPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					Image compo = num.GetComponent<Image> ();

					num.transform.SetParent(transform);

					// とりあえず
					string zero = string.Empty;
					for (int z = 0; z < loop; z++) {
						zero += "0";
					}
					// For loop 2 this produces the name "user_gem_100".
					num.name = m_ObjName + "1" + zero;
					m_Numbers.Add (num);
					m_Compo.Add (compo);

				}

				// 座標をリフレッシュ
				for (int loop = 0; loop < dig; loop++) {
					RectTransform tf = (m_Numbers [loop].transform as RectTransform);
					// With FONT_SIZE 64 and FONT_SCALE 0.25 the step is 16, so for three digits
					// index 0 sits at base + 32 and index 2 at base.
					tf.anchoredPosition = new Vector2 (m_BasePoint + (FONT_SIZE * (dig - loop - 1) * FONT_SCALE), 0);

					TransformExtensions.SetLocalScale( m_Numbers[loop].transform, FONT_SCALE, FONT_SCALE, FONT_SCALE );
				}

			} else {
				// ひつようより埋まっている数字が多い。消して整理せい。
				int idx = m_Numbers.Count - (int)dig;
				// Removes from the end, dropping the highest place values.
				for ( int loop = 0; loop < idx ; loop++ ) {
					// 後ろから消す
					int i = m_Numbers.Count -1;
					GameObject.Destroy( m_Numbers[ i ] );
					m_Numbers.RemoveAt( i );

					i = m_Compo.Count -1;
					GameObject.Destroy( m_Compo[ i ] );
					m_Compo.RemoveAt( i );
				}

				// 座標をリフレッシュ
				for (int loop = 0; loop < dig; loop++) {
					RectTransform tf = (m_Numbers [loop].transform as RectTransform);
					tf.anchoredPosition = new Vector2 (m_BasePoint + (FONT_SIZE * (dig - loop - 1) * FONT_SCALE), 0);
				}

			}
		}

		// 表示する数字を決める
		{
			// Index 0 gets rest % 10, so 305 gives 5, 0, 3 for indexes 0, 1, 2.
			uint rest = m_ReqPoint;
			for (int loop = 0; loop < m_Numbers.Count ; loop++) {
				uint Nmb= rest % 10;
				if (Nmb >= 0 || loop == 0) {
					m_Compo [loop].sprite = m_MyRes.sprites[(int)Nmb];
				}
				rest /= 10;
			}
		}

        // 現在のポイント数を保存
        m_NowPoint = m_ReqPoint;


        // ジェムを動かす
		for( int loop = 0; loop < m_Gems.Count; loop++ ){
			// Inactive units are idle pool slots and are not moved.
			if( !m_Gems[ loop ].obj.activeSelf ){
				continue;
			}
			
			// とりあえず日本語で書く
			if( !m_Gems[ loop ].isErase ){
				// A gem within 20 units of the arrival point in x and y counts as arrived. Its
				// points are added only once, because OnErase sets isErase.
				if( ((Vector2)m_Gems[loop].obj.transform.localPosition).magnitude <= 20f ){
					m_Gems[loop].OnErase();
					m_ReqPoint += (uint)m_Gems[loop].point;
				}
			}
			// Erased gems still get updated so they deactivate once their sound ends.
			m_Gems[loop].Update( Time.deltaTime );
			
		}

	}

	/// <summary>
	/// ジェムリリース
	/// </summary>
	/// <param name="pos">Position.</param>
	public void ReqGem( Vector2 pos, float radian_min, float radian_max, float initspd_min = 5, float initspd_max = 5, float rottime_min = 1,float rottime_max = 2 ){
		// Converts the launch position from the world camera's scale to the UI camera's scale.
		pos *= m_ScaleWorldToUI;


        int least_idx = -1;		// 空いていた時の最若添字

		for( int loop = 0; loop < m_Gems.Count; loop++ ){
			// The first inactive unit is reused, and the method returns without creating an
			// object.
			if( !m_Gems[ loop ].obj.activeSelf ){

                // すでに空きあり
                GameObject idle = m_Gems[loop].obj;

				/* とりあえずあきがあったらそれを採用 */


				// ジェムをコインの位置に配置する
				idle.transform.SetPosition(pos.x, pos.y, 0 );
				// とりあえずスケールだけ変更しておく
				idle.transform.localScale = new Vector3(1,1,1);

				m_Gems[loop].start_pos = idle.transform.localPosition;
				m_Gems[loop].point = 1;											// ポイントをリセットしておく

				float init_spd = UnityEngine.Random.Range(initspd_min,initspd_max);
				// Random launch angle between radian_min and radian_max.
				float radian = UnityEngine.Random.Range(0,radian_max - radian_min)+ radian_min;	// ラジアン角を設定
				float init_spd_x = Mathf.Cos(radian) * init_spd;	// 初速度を設定
				float init_spd_y = Mathf.Sin(radian) * init_spd;	// 初速度を設定

				m_Gems[ loop ].Init(idle, idle.transform.localPosition, new Vector3( init_spd_x, init_spd_y, 0), Random.Range(rottime_min,rottime_max)); // 初期化処理

				return;
			}
            // Records the first index checked; because every inactive slot returns early, this
            // stays 0 whenever the pool is not empty.
            if(least_idx == -1) {
                least_idx = loop;
            }
		}
		// ここまで来たらどん詰まりだっ！	
		// つまりある分全部使ってる、足りない場合は作る！

		bool full = (m_Gems.Count >= MAX_DISP);

		if( full ){
			// これ以上生成するMaxだよ

			if(least_idx >= 0) {
				// まあ今出てるのを加算する処理をする
				m_Gems[least_idx].point ++;
			}

			// At the cap no object is created, even if the pool was empty and no point was added.
			return;
		}


        // 生成！（結局ここに来るなら上でまとめて書けばいいんじゃね）
        GameObject ctrl = Instantiate(m_GemPrefab, Vector3.zero, Quaternion.identity) as GameObject;

		// ジェムをコインの位置に配置する
		ctrl.transform.SetPosition(pos.x, pos.y, 0 );
		// Parenting under m_GemArrivePoint makes its position the origin the gem steers toward.
		ctrl.layer = LayerMask.NameToLayer ("UI");
		ctrl.transform.SetParent (m_GemArrivePoint.transform);
		// とりあえずスケールだけ変更しておく
		ctrl.transform.localScale = new Vector3(1,1,1);


		float init_spd_gen = UnityEngine.Random.Range(initspd_min,initspd_max);
		float radian_gen = UnityEngine.Random.Range (0, radian_max - radian_min) + radian_min;	// ラジアン角を設定
		float init_spd_gen_x = Mathf.Cos ( radian_gen ) * init_spd_gen;	// 初速度を設定
		float init_spd_gen_y = Mathf.Sin ( radian_gen ) * init_spd_gen;	// 初速度を設定

		GemUnit unit = new GemUnit();

		unit.point = 1;
		unit.Init( ctrl, ctrl.transform.localPosition, new Vector3( init_spd_gen_x, init_spd_gen_y, 0), UnityEngine.Random.Range(rottime_min,rottime_max) ); // 初期化処理

		m_Gems.Add (unit);

	}

    /// <summary>
    /// リセットすることで、ジェムがなんか変な動き起こす問題を解決できるはず
    /// </summary>
    private void ResetGemObject()
    {
        for (int loop = 0; loop < m_Gems.Count; loop++)
        {
            m_Gems[loop].obj.SetActive(false);
        }
    }


    /// <summary>
    /// 値のセット
    /// </summary>
    /// <param name="num"></param>
    public void SetCount(int num)
    {
        // A negative value wraps to a large unsigned value; Update then clamps it to 99999.
        m_ReqPoint = (uint)num;
    }


    /// <summary>
    /// 加算
    /// </summary>
    /// <param name="num"></param>
    public void AddCount(uint num)
    {
        m_ReqPoint += num;
    }
    /// <summary>
    /// 減算
    /// </summary>
    /// <param name="num"></param>
    public void SubCount(uint num)
    {
        // Floors at zero instead of letting the unsigned subtraction wrap.
        if (m_ReqPoint < num)
        {
            m_ReqPoint = 0;
        }
        else
        {
            m_ReqPoint -= num;
        }
    }
}
