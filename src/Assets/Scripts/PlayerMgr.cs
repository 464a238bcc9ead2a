/*
 * Drives a 2D player character. A TState table runs one handler per State each frame. FixedUpdate
 * turns floor contacts gathered by the collision callbacks into on-block or in-air status, and
 * handles landing effects, jumps and falling below DEATH_HIGHT. A Damage hit or a fall switches to
 * DropOut, which breaks the graphic hierarchy into physics-driven pieces that are stored in
 * m_BreakedParts until ResetPlayer destroys them. Outside callers tap to jump, start or continue
 * runs, toggle running sounds for the shop or mute, and reset the player. The shared UserData miss
 * flag, set on DropOut, makes the collision callbacks and running sounds return early.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerMgr : MonoBehaviour{
    [SerializeField] GameObject prefabLandingEffect;
    GameObject m_LandingEffect;
    GameObject prefabDamageEffect;

    /// <summary>
    /// Seconds of invincibility granted when a protection charge absorbs a hit and when a continued
    /// run starts; FixedUpdate counts it down.
    /// </summary>
    public float INVINCIBLE_MAX_TIME = 3.0f;

	enum State{
		Init,
		Idle,
		AutoMove,
		Running,
		DropOut,
	}
	
	/// <summary>
	/// Maps each State to its handler: Start registers all five and Update ticks the current one,
	/// while Is1stUpdate lets DropOut run its setup once.
	/// </summary>
	TState<State> m_State = new TState<State>();

	enum SubState{
		None,
		OnBlock,
		OnAir,
	}
	/// <summary>
	/// Recomputed every FixedUpdate from m_Touching and the miss flag; a change from anything else
	/// to OnBlock is what counts as a landing.
	/// </summary>
	SubState m_SubState;


	/// <summary>
	/// Set by ScreenTouchOn and cleared at the end of every FixedUpdate, so a tap only jumps if the
	/// player is on a block in the next physics step.
	/// </summary>
	bool isTriggerJump;
	Rigidbody2D m_RigiComp;

	public bool isPlaying{ get; set; }

	GameObject m_SmokeParticle;
	/// <summary>
	/// Local position captured in Start; ResetPlayer returns to all of it, WaitCountinuePlayer only
	/// to its y and z.
	/// </summary>
	Vector3 m_ResetPos;

	int m_ProtectDamageNum;	//ダメージを受けても死なない可能性の回数
	float m_InvincibleTime;	//無敵状態になる時間

    void Start(){
        if (prefabDamageEffect == null) {
            prefabDamageEffect = (GameObject)Resources.Load("Stage/Block/DamagedEffect");
        }

        m_State.Add(State.Init, StateInit);
		m_State.Add(State.Idle, StateIdle);
		m_State.Add(State.AutoMove, StateAutoMove);
		m_State.Add(State.Running, StateRunning);
		m_State.Add(State.DropOut, StateDropOut);
		// Init is set last, so the first Update runs StateInit, which clears isPlaying and moves
		// on to Idle.
		m_State.Set(State.Init);

		m_ResetPos = new Vector3(
			gameObject.transform.localPosition.x,
			gameObject.transform.localPosition.y,
			gameObject.transform.localPosition.z);

		m_PlayerCol = GetComponent<BoxCollider2D>();
		if( m_PlayerCol == null ){
			Debug.Log("not found m_PlayerCol");
		}
    

		// Shared by every collider BreakPlayer adds to a broken part, so the pieces bounce a
		// little.
		m_BreakMat = new PhysicsMaterial2D("break_mat");
		m_BreakMat.bounciness = 0.3f;	//反発性
		m_BreakMat.friction = 0.5f;		//摩擦

		//コンポーネント
		m_RigiComp	= GetComponent<Rigidbody2D>();
		if( m_RigiComp == null ){
			Debug.Log("Not found 「m_RigiComp」");
		}

		m_ProtectDamageNum = 0;
		{
			// One landing particle instance is made here and is moved and replayed on each landing
			// instead of being created per landing.
			m_LandingEffect = Instantiate(prefabLandingEffect);
		}
	}

    void Update(){
        m_State.Update(Time.deltaTime);

        // Key D forces the break-apart state directly; key F does the same as a fall, which
        // changes the impulses BreakPlayer applies.
        if (Input.GetKeyDown(KeyCode.D)) {
            m_State.Set(State.DropOut);
        }
        if (Input.GetKeyDown(KeyCode.F)) {
            deathByFall = true;
            m_State.Set(State.DropOut);
        }
    }

    //アバターの情報を参照
    public void SetupAvatarInfo(){
        // The sound helpers pass the seType of the item stored here to m_AvatarSEPlayer.
        m_AvatarData = AvatarInfo.Get(SingletonMono<UserData>.I().avatarId);
    }

    private AvatarInfo.ItemData m_AvatarData;

	void _Jump(){
		
		// The difficulty level, read from the user's flag count, selects the jump force from
		// TerritoryData.
		int lv = (int)SingletonMono<UserData>.I().now_flag_count;		//難易度の情報
		float jump = TerritoryData.GetLevelData(lv).jump;			

		// Zeroing velocity first makes every jump start from rest, so a falling player gets the
		// same lift as a standing one.
		m_RigiComp.velocity = Vector2.zero;
		m_RigiComp.AddForce(Vector2.up * jump, ForceMode2D.Force);
		m_SubState = SubState.OnAir;
	}
	
    public bool isContinueWait = false;

	void FixedUpdate(){
		//	以下ブロック衝突関係
		if( SingletonMono<UserData>.I().miss ){
			m_SubState = SubState.None;
		}else if( m_Touching.Count > 0 ){
			// Only the first step with contact after not being on a block plays the landing sound
			// and effects.
			if( m_SubState != SubState.OnBlock ){
				//板に着地
				m_RigiComp.velocity = Vector2.zero;	//着地の瞬間加速リセッットし忘れてたー><
				PlayLandingSE();


				//着陸Efを表示
				Vector3 adjv = m_RigiComp.position;
				// The landing effect is placed 25 units left of and 30 units below the body
				// position.
				adjv.x -= 25f;
				adjv.y -= 30f;
				m_LandingEffect.transform.position = adjv;
				m_LandingEffect.GetComponent<ParticleSystem>().Play();

                //  ゆけむり
                //  煙を再生
                if (m_SmokeParticle == null) {
                    m_SmokeParticle = GameObject.Find("smork");
                }
                if (m_SmokeParticle != null) {
                    ParticleSystem ps = m_SmokeParticle.GetComponent<ParticleSystem>();
                    if(ps.isPaused || ps.isStopped){
                        ps.Play();
                    }
                }
				PlayRunningSE();


			}
			m_SubState = SubState.OnBlock;
		}else{
			//空中にいる
			m_SubState = SubState.OnAir;
		}

		switch( m_SubState ){
		case SubState.OnBlock:
			// Restarts the running loop when it has stopped, but only during active play.
			if( !m_AvatarSEPlayer.IsPlaying(m_AvatarData.seType,AvatarInfo.SEPlayer.SEKind.Running) ){
				//##台詞前の床ジャンプバグ対応
				if( isPlaying ){
					PlayRunningSE();
				}
			}
			if( isTriggerJump ){
				_Jump();
			}
			break;
		default:
			break;
		}

		// Falling below DEATH_HIGHT (-412 local y) counts as a fall; the state check keeps DropOut
		// from being set again each step while the pieces fall.
		if(transform.localPosition.y < DEATH_HIGHT && !m_State.Is(State.DropOut)){
			deathByFall = true;
			m_State.Set(State.DropOut);
		}

		if( m_InvincibleTime > 0 ){
			// Here Time.deltaTime is the fixed step, so with a 0.02 s step a 3.0 s timer lasts 150
			// steps; clamping keeps it from going negative.
			m_InvincibleTime -= Time.deltaTime;
			if( m_InvincibleTime < 0 ){
				m_InvincibleTime = 0;
			}
		}



		//	上昇中はコライダをトリガーにして、ブロックをすり抜ける
		m_PlayerCol.isTrigger = (m_RigiComp.velocity.y > 1.0f );


		// Both are reset after use: OnCollisionEnter2D and OnCollisionStay2D fill the contact list
		// again before the next FixedUpdate, and an unused jump request is dropped.
		isTriggerJump = false;
		m_Touching.Clear();
	}
	
	float DEATH_HIGHT = -412.0f;

	/// <summary>
	/// Clears isPlaying and moves straight to Idle; ResetPlayer and CountinuePlayer re-enter
	/// through here.
	/// </summary>
	void StateInit(){
		isPlaying = false;
		m_State.Set(State.Idle);
	}


	void StateIdle(){
        isContinueWait = false;
    }


	void StateAutoMove(){
	}


	void StateRunning(){
		//	しない
	}


    //落ちた時の、キャラの分解
	void BreakPlayer(GameObject parent){
		//	落下時の物理挙動
		if( deathByFall ){
			// For a fall, each parent passed in, at every recursion level, is first stopped and
			// then given a 500-unit upward impulse.
			Rigidbody2D p = parent.GetComponent<Rigidbody2D>();
			p.velocity = Vector2.zero;
			p.AddForce(new Vector2(0, 500), ForceMode2D.Impulse);	
		}

		//	まずはパーツを木っ端微塵に砕け散らす
		for( int i=0, n = parent.transform.childCount; i < n; i++ ){
			// Each child becomes a free, rotating dynamic body and gets a Rigidbody2D if it has
			// none.
			GameObject child = parent.transform.GetChild(i).gameObject;
			Rigidbody2D p = child.GetComponent<Rigidbody2D>();
			if( p == null ){
				p = child.AddComponent<Rigidbody2D>();
			}
			p.velocity = Vector2.zero;
			p.isKinematic = false;
			p.freezeRotation = false;
			p.constraints = RigidbodyConstraints2D.None;
			
			p.gravityScale = 1.5f;
			p.angularDrag = 0.5f;	//	反発回転
			p.drag = 0.8f;			//	落下遅延 

			SpriteRenderer sr = child.GetComponent<SpriteRenderer>();


			PlayerPartsAdditionalInfo info = child.GetComponent<PlayerPartsAdditionalInfo>();
			if( info != null ){
				// The collider shape comes from PlayerPartsAdditionalInfo, and parts without it
				// get no new collider. A box is 90% of the sprite bounds, so a 20x20 sprite gives
				// 18x18, and it is 18x18 when there is no sprite.
				if( info.colliderOnBreak == PlayerPartsAdditionalInfo.ClliderTypeOnBreak.Box ){
					BoxCollider2D box = child.GetComponent<BoxCollider2D>();
					if( box  == null ){
						box = child.AddComponent<BoxCollider2D>();
					}
					if( sr != null ){
						box.size = sr.bounds.size * 0.9f;	//	少しマージン
					}else{
						box.size = new Vector2(18, 18);
					}
					box.enabled = true;
					box.sharedMaterial = m_BreakMat;
				}else if( info.colliderOnBreak == PlayerPartsAdditionalInfo.ClliderTypeOnBreak.Circle ){
					CircleCollider2D circle = child.GetComponent<CircleCollider2D>();
					if( circle  == null ){
						circle = child.AddComponent<CircleCollider2D>();
					}
					if( sr != null ){
						// The radius is 0.45 of the sprite width, which is 90% of half the width:
						// a 20-wide sprite gives 9, and no sprite gives 18.
						circle.radius = sr.bounds.size.x * 0.45f;	//	少しマージン
					}else{
						circle.radius = 18;
					}
					circle.enabled = true;
					circle.sharedMaterial = m_BreakMat;
				}

			}

			
			// Joints and animators are switched off so the parts no longer hold together or get
			// posed.
			HingeJoint2D[] hingeArray = child.GetComponents<HingeJoint2D>();
			if( hingeArray != null ){
				foreach( HingeJoint2D joint in hingeArray ){
					joint.enabled = false;
				}
			}

            SpringJoint2D[] springjoin2D = child.GetComponents<SpringJoint2D>();
            if (springjoin2D != null) {
                foreach (SpringJoint2D joint in springjoin2D) {
                    joint.enabled = false;
                }
            }

            SliderJoint2D[] slider = child.GetComponents<SliderJoint2D>();
            if (slider != null) {
                foreach (SliderJoint2D joint in slider) {
                    joint.enabled = false;
                }
            }

            Animator[] animator = child.GetComponents<Animator>();
            if (animator != null) {
                foreach (Animator anim in animator) {
                    anim.enabled = false;
                }
            }


			// Children are broken before this child is added, so descendants come earlier in
			// m_BreakedParts than their parent.
			if( child.transform.childCount != 0 ){
				BreakPlayer(child);	//	再帰（笑
			}

			m_BreakedParts.Add(child);
		}

		//------
		//	体をばらけさす
		for( int i = 0, n = m_BreakedParts.Count; i < n; i++ ){
			GameObject part = m_BreakedParts[i];
			if( part.transform.parent != parent.transform ) continue;
            PlayerPartsAdditionalInfo info = part.GetComponent<PlayerPartsAdditionalInfo>();
            if (info == null) { continue; }
            float x = 0.0f;
            float y = 0.0f;
            float theta = 0.0f;
            // Box parts are pushed harder and spin either way; circle parts get a smaller push and
            // always a negative torque.
            if (info.colliderOnBreak == PlayerPartsAdditionalInfo.ClliderTypeOnBreak.Box) {
                x = Random.Range(125.0f, 200.0f);
                y = Random.Range(80.0f, 160.0f);
                theta = Random.Range(-10000.0f, 10000.0f);
            } else {
                x = Random.Range(100.0f, 175.0f);
                y = Random.Range(50.0f, 100.0f);
                theta = Random.Range(-10000.0f, -3000.0f);
            }
			// A fall keeps the spin but replaces the push with a wide sideways spread and a
			// stronger upward kick.
			if( deathByFall){
				//	落下する場合は横方向にのみ飛ばさすか
				x = Random.Range(-400.0f, 400.0f);
				y = Random.Range(250.0f, 500.0f);
			}
            Rigidbody2D p = part.GetComponent<Rigidbody2D>();
            p.AddForce(new Vector2(x, y), ForceMode2D.Impulse);
			p.AddTorque(theta, ForceMode2D.Impulse);
		}
	}

    //プレイヤー分解ステート
    void StateDropOut(){
        // The setup runs only on the first tick of DropOut, so sounds, flags and the break happen
        // once per death.
        if (m_State.Is1stUpdate()) {
            // Setting miss makes the collision callbacks and PlayRunningSE return early from now
            // on.
            SingletonMono<UserData>.I().miss = true;

            Sound.player.StopAll(0.0f);
            
            m_PlayerCol.enabled = false;
            isPlaying = false;
			
			//煙を止める
			if( m_SmokeParticle == null ){
				m_SmokeParticle = GameObject.Find("smork");
			}
			if( m_SmokeParticle != null ){
				m_SmokeParticle.SetActive(false);
			}
            
            StopRunningSE();

			//プレイヤーを動かなくする
			m_RigiComp.isKinematic = true;

			//バラバラにする
			m_BreakedParts.Clear();
			// m_BreakedParts is cleared first so it holds only this break's parts, which
			// ResetPlayer later destroys.
			BreakPlayer(gameObject.transform.FindChild("Player_graphic").gameObject);

			//ゲーム失敗SEを再生
			int seid = Sound.player.Play("soundeffectlab_iron-stick1", 1.0f, 1.0f);
			seid = Sound.player.Play("soundeffectlab_drum-fall1", 1.0f, 1.0f);
        }
	}
	
	
	AvatarInfo.SEPlayer m_AvatarSEPlayer = new AvatarInfo.SEPlayer();
	
	
	void PlayDamageEffect(Vector3 pos){
		//ダメージエフェクト生成
		GameObject obj = Instantiate(prefabDamageEffect);
		obj.transform.position = pos;
	}
	

	List<GameObject> m_BreakedParts = new List<GameObject>();

	/// <summary>
	/// Instance IDs of Bar, Flag or Gem objects touched since the last FixedUpdate;
	/// SetFloorTouching keeps each ID at most once.
	/// </summary>
	List<int> m_Touching = new List<int>();
    BoxCollider2D m_PlayerCol;
	bool deathByFall; //ブロックから落ちて死ぬ場合に、プレイヤーの破片を上にも飛ばす
	PhysicsMaterial2D m_BreakMat;

	void OnCollisionEnter2D(Collision2D coll){
		if( SingletonMono<UserData>.I().miss ){ return; }

		// Bar, Flag and Gem count as floor; Damage kills unless the player is invincible or a
		// protection charge absorbs the hit.
		switch( coll.gameObject.tag ){
		case "Bar":
		case "Flag":
		case "Gem":
			SetFloorTouching(coll.gameObject.GetInstanceID(), true);
			break;
		case "Damage":
			if( m_InvincibleTime > 0 ){ break; }
			// A charge is spent and invincibility is set to INVINCIBLE_MAX_TIME, so further hits
			// in that window are ignored.
			if( m_ProtectDamageNum > 0 ){
				//	ダメージを肩代わり
				m_ProtectDamageNum--;
				m_InvincibleTime = INVINCIBLE_MAX_TIME;
			}else{
				PlayDamageEffect(coll.transform.position);
				m_State.Set(State.DropOut);	//	ダメージを受けて死亡
			}
			break;
		default:
			break;
		}
	}
	void OnCollisionExit2D(Collision2D coll){
		if( SingletonMono<UserData>.I().miss ){ return; }

		switch( coll.gameObject.tag ){
		case "Bar":
		case "Flag":
		case "Gem":
			// Leaving a floor object drops its ID at once, before FixedUpdate clears the whole
			// list.
			SetFloorTouching(coll.gameObject.GetInstanceID(), false);
			break;
		default:
			break;
		}
	}
	void OnCollisionStay2D(Collision2D coll){
		if( SingletonMono<UserData>.I().miss ){ return; }

		switch( coll.gameObject.tag ){
		case "Bar":
		case "Flag":
		case "Gem":
			SetFloorTouching(coll.gameObject.GetInstanceID(), true);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Handles hazards while the collider is a trigger, which happens while rising, with the same
	/// rules as OnCollisionEnter2D.
	/// </summary>
	void OnTriggerEnter2D(Collider2D coll){
		if( SingletonMono<UserData>.I().miss ){ return; }

		switch( coll.gameObject.tag ){
		case "Damage":
			if( m_InvincibleTime > 0 ){ break; }
			if( m_ProtectDamageNum > 0 ){
				//	ダメージを肩代わり
				m_ProtectDamageNum--;
				m_InvincibleTime = INVINCIBLE_MAX_TIME;
			}else{
				PlayDamageEffect(coll.transform.position);
				m_State.Set(State.DropOut);	//	ダメージを受けて死亡
			}
			break;
		default:
			break;
		}
	}

	void SetFloorTouching(int id, bool touch){
		if( touch ){
			if( !m_Touching.Contains(id) ){
				m_Touching.Add(id);
			}
		}else{
			if( m_Touching.Contains(id) ){
				m_Touching.Remove(id);
			}
		}
	}

	public void ScreenTouchOn(){
		// Taps are ignored while the game is paused with timeScale 0.
		if (Time.timeScale == 0.0f) {
			return;
		}
		isTriggerJump = true;
	}

	public void OnRunningStart(){
		//煙を探しておく(画面が動いているので前もって探しておかないと見つけられない)
		m_SmokeParticle = GameObject.Find("smork");


		isPlaying = true;

		//ゲーム開始時SE
		PlayRunningSE();
	}
	public void OnContinueRun(){
		// A continued run starts with no charges but a full INVINCIBLE_MAX_TIME of invincibility.
		m_ProtectDamageNum = 0;
		m_InvincibleTime = INVINCIBLE_MAX_TIME;

		isPlaying = true;
		PlayRunningSE();
		m_State.Set(State.Idle);
	}
	

	void PlayRunningSE(){
		// No running sound plays after a miss; StopRunningSE has no such check, so it can still
		// silence the sound.
		if( SingletonMono<UserData>.I().miss ){ return; }

		m_AvatarSEPlayer.Play(m_AvatarData.seType, AvatarInfo.SEPlayer.SEKind.Running);
	}
	void StopRunningSE(){
		m_AvatarSEPlayer.Stop(m_AvatarData.seType, AvatarInfo.SEPlayer.SEKind.Running);
	}

	void PlayLandingSE(){
		m_AvatarSEPlayer.Play(m_AvatarData.seType, AvatarInfo.SEPlayer.SEKind.Landing);
	}

	public void OnTitleStart(){
		PlayRunningSE();
	}

	//店の中
	public void OnShopEnter(){
		StopRunningSE();
	}
	public void OnShopExit(){
		PlayRunningSE();
	}

	//SE消音
	public void OnMuteChanged(bool mute){
		if( mute ){
			StopRunningSE();
		}else{
			PlayRunningSE();
		}
	}

	//リセット
	public void ResetPlayer(){
		//	バラバラになった奴を消す
		for( int i=0, n=m_BreakedParts.Count; i<n; i++ ){
			// Destroys every piece from the last break, nested ones included, since BreakPlayer
			// adds all of them to the list.
			GameObject.Destroy(m_BreakedParts[i]);
		}
		m_BreakedParts.Clear();
		
		gameObject.transform.SetLocalPosition(m_ResetPos.x,m_ResetPos.y,m_ResetPos.z);
		// Init leads to Idle on the next ticks; deathByFall and the charges are reset so the next
		// death starts from default flags.
		m_State.Set(State.Init);

		deathByFall = false;
		m_ProtectDamageNum = 0;

		// Undoes the kinematic root and the disabled collider left by DropOut.
		m_RigiComp.isKinematic = false;
		m_PlayerCol.enabled = true;
	}
	public void WaitCountinuePlayer(){
		m_RigiComp.isKinematic = false;
		// Keeps the current x but returns to the reset height and depth.
		float x = gameObject.transform.localPosition.x;
		gameObject.transform.SetLocalPosition(x, m_ResetPos.y, m_ResetPos.z);
		isContinueWait = true;

		m_ProtectDamageNum = 0;
		m_PlayerCol.enabled = true;
	}
	
	public void CountinuePlayer(){
		isContinueWait = false;
		// Continuing gives one second of invincibility.
		m_InvincibleTime = 1.0f;
		m_State.Set(State.Init);
	}
}


//落下して壊れる場合の壊れ方の設定
public class PlayerPartsAdditionalInfo : MonoBehaviour{
	public enum ClliderTypeOnBreak{
		Circle,
		Box,
	}
	/// <summary>
	/// Set per part; despite the field name it defaults to Box, and colliderOnBreak returns it as
	/// is.
	/// </summary>
	[SerializeField] ClliderTypeOnBreak CircleColliderOnBreak = ClliderTypeOnBreak.Box;
	[SerializeField] bool CollidePlayerLayer = true;


	public bool collidePlayerLayer{
		get{ return CollidePlayerLayer; }
	}

	public ClliderTypeOnBreak colliderOnBreak{
		get{ return CircleColliderOnBreak; }
	}
}
