/*
 * Runs a walkable stage block of type Normal or Gem that falls away with a trail line after the
 * player steps off. Several statics are shared by all blocks: sprites keyed by BlockType index, a
 * pool of 40 trail objects, a GemCounter and the screen's bottom-left point. Collision callbacks
 * set the state, and FixedUpdate acts on it. Released starts a fall and counts the block, and
 * Break hides the block at once. Update keeps the trail line stretched between the block and its
 * start point during Fall, and swaps the sprite whenever ChangeBlock picks a new type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Block_normal : MonoBehaviour
{
    [SerializeField]
    private float interval;

    //------------------------------------------------------------
    //使用リソース「ブロック」
    //------------------------------------------------------------
    static GemCounter GemCounter = null;//獲得数表示

//------------------------------------------------------------
//リソース予約
//------------------------------------------------------------
public static Dictionary<int, Sprite>  m_ResourcesSprite = new Dictionary<int, Sprite>();
/// <summary>
/// Resource folder searched by Load for the block sprites.
/// </summary>
private static string m_ResourcesBlockSpritePath = "common/stage";
/// <summary>
/// Order matters: the index of each name becomes the sprite key, so 0 matches BlockType.Normal and
/// 1 matches BlockType.Gem.
/// </summary>
private static string[] m_ResourcesBlockSpriteName =
{
    "Block_Normal",
    "Gem",
};
//------------------------------------------------------------
public void Load(string path)
{
    // Every sprite in the folder is compared with each name; Dictionary.Add throws if the same
    // name turns up twice.
    Sprite[] sprites = Resources.LoadAll<Sprite>(path);
    foreach(var i in sprites)
    {
        for( int j = 0; j < m_ResourcesBlockSpriteName.Length; ++j )
        {
            if ( m_ResourcesBlockSpriteName[j] == i.name )
            {
                m_ResourcesSprite.Add( j, i );
            }
        }
    }
}
//------------------------------------------------------------

public enum BlockType
{
    Normal,
    Gem,
}

private enum State
{
    Default,
    Touched,
    Released,
    Break,
    Fall,
    Destroyed,
}

/// <summary>
/// Defaults to State.Default, the first enum value, so a new block reacts to the player at once.
/// </summary>
private State m_State;
private BlockType m_BType;
/// <summary>
/// Update assigns a sprite only when this differs from m_BType, so the renderer keeps its current
/// sprite until ChangeBlock picks another type.
/// </summary>
private BlockType m_PreBType;
private Vector3 ResetPos;


private Collider2D m_Col;
private Rigidbody2D m_rigid;


//ラインレンダラーの終点用オブジェクト
private GameObject LineRendEndObj;
//ブロックに注ぐ光線GameObject
public static class LineRes {
    /// <summary>
    /// Non-null after the first Init; it doubles as the "pool already built" flag.
    /// </summary>
    private static GameObject m_ResourcesTrail = null;
    private static List<GameObject> m_ResList = new List<GameObject>();
    /// <summary>
    /// Next pool slot to hand out, advanced round-robin by Activate.
    /// </summary>
    private static int m_ResIndex = 0;


    internal static void Init() {

        // Only the first block to wake builds the pool; every later Awake returns here.
        if ( m_ResourcesTrail != null ) {
            return;
        }

        m_ResourcesTrail = Resources.Load("Trail") as GameObject;

        // Forty inactive trail instances are created up front, and Activate reuses them.
        for ( int i = 0; i < 40; ++i ) {
            var obj = GameObject.Instantiate(m_ResourcesTrail);
            obj.name = "_";

            obj.SetActive( false );
            m_ResList.Add(obj);

        }
    }
    //!
    //! 有効化
    //!
    //!　@param   parent  （親）
    //!
    //!　@return  戻り値  （表示オブジェクト）
    //!
    //!
    internal static GameObject Activate( GameObject parent ) {

        // Slots are handed out in turn, so the 41st activation takes over the first instance again
        // and reparents it even if another block still shows it.
        var ret_obj = m_ResList[m_ResIndex];
        ret_obj.transform.SetParent( parent.transform );
        // Placed one unit behind the new parent block in local z.
        ret_obj.transform.SetLocalPosition(0, 0, 1);
        ret_obj.SetActive(true);
        ++m_ResIndex;
        if ( m_ResIndex >= m_ResList.Count ) {
            m_ResIndex = 0;
        }

        return ret_obj;
    }
}
GameObject myTrail;
/// <summary>
/// Vector3.zero serves as "not yet computed"; the first Start fills it in from the main camera.
/// </summary>
private static Vector3 gScreenLeftBottom = Vector3.zero;

void Awake()
{
    // The pool must exist before any block reaches delayFall, which calls Activate.
    LineRes.Init();

    Start_internal();
}


    void Start_internal()
    {
        ResetPos = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
        m_Col = this.GetComponent<Collider2D>();
        m_rigid = this.GetComponent<Rigidbody2D>();

        //-------------------------------------------------------------------------
        //二次元ライン用のエンドポイントを用意する
        //-------------------------------------------------------------------------
        LineRendEndObj = new GameObject();
        // The line end point is a sibling under the block's parent, one unit further along z, so
        // it marks the block's start position while the block falls.
        LineRendEndObj.transform.SetParent(this.transform.parent);
        LineRendEndObj.transform.SetLocalPosition(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z + 1);
        LineRendEndObj.transform.SetLocalScale(0, 0, 0);
        LineRendEndObj.transform.Rotate(0.0f, 0.0f, 0.0f);

        //-------------------------------------------------------------------------
        //GemCounterを探せ。
        //-------------------------------------------------------------------------
        if ( GemCounter == null )
        {
            // GemCounter is looked up once by object name and shared; ReqestGem calls it directly.
            GameObject seach = GameObject.Find("UserGemPoint");
            if ( seach != null )
            {
                GemCounter = seach.GetComponent<GemCounter>();

                if ( GemCounter == null )
                {
                    Debug.Log("not found：「GemCounter」");
                }
            }
        }

        // Update and ResetBlock both use the renderer cached here.
        m_ImageCompo = this.GetComponent<SpriteRenderer>();

        // Sprites are loaded by the first block that finds the shared dictionary empty.
        if ( m_ResourcesSprite.Count <= 0 )
        {
            Load(m_ResourcesBlockSpritePath);
        }
    }

    public void ChangeBlock(BlockType type)
    {
        // Rejects values outside the enum, for example (BlockType)5.
        if ( type < BlockType.Normal || BlockType.Gem < type )
        {
            return;
        }

        // Only the field changes here; Update swaps the sprite on the next frame.
        m_BType = type;

    }


    public void Start()
{
        if ( gScreenLeftBottom == Vector3.zero )
        {
            // The world position of viewport (0,0) gives the screen's left edge for the trail
            // cut-off in Update.
            gScreenLeftBottom = Camera.main.ViewportToWorldPoint(Vector3.zero);
        }


    }


    SpriteRenderer m_ImageCompo = null;
    public void Update()
    {
        if ( this.m_State == State.Released )
        {

        }
        else if ( this.m_State == State.Fall )
        {
            if ( myTrail != null && myTrail.activeSelf )
            {
                var lr = myTrail.GetComponent<LineRenderer> ();
                // The line runs from the fixed start point to a point just behind the falling
                // block, so it stretches as the block drops.
                lr.SetPosition(1, LineRendEndObj.transform.position);
                lr.SetPosition(0, new Vector3(
                    this.transform.position.x,
                    this.transform.position.y,
                    this.transform.position.z + 1
                ));

                // The trail sits on the block, so this fires once the block is within 20 units of
                // the left edge; with the edge at -10, an x of 9.9 gives -10.1 and ends the fall.
                if ( myTrail.transform.position.x - 20.0f < gScreenLeftBottom.x )
                { 
                    myTrail.SetActive( false );
                    myTrail = null;

                    this.m_State = State.Destroyed;
                }
            }
        }
        else if ( this.m_State == State.Destroyed )
        {

        }

        if ( m_ImageCompo != null && m_PreBType != m_BType)
        {
            // The enum value is the dictionary key, as Load built it; a missing sprite makes this
            // lookup throw.
            m_ImageCompo.sprite = m_ResourcesSprite[(int)m_BType];
        }
        m_PreBType = m_BType;
    }

    private void FixedUpdate()
    {
        if ( this.m_State == State.Released )
        {
            // A delay of 0 makes delayFall skip its wait and start the fall in the same step.
            OnPlayerExit( m_Dir, 0 );

            // Normal counts one dropped block; Gem goes through ReqestGem, which counts the block
            // and also adds a gem.
            switch ( m_BType )
            {
                //-----------------------
                //ブロック計測
                //-----------------------
                case BlockType.Normal:
                {
                    SingletonMono<UserData>.I().step_box++;
                } break;
                //-----------------------
                case BlockType.Gem:
                {
                    ReqestGem();
                } break;
            }

            // Released lasts a single physics step, so the block is counted and pushed only once.
            this.m_State = State.Fall;
        }
        else if ( this.m_State == State.Break)
        {
            // Break is set by a "Rock" and hides the block without a fall or trail.
            OnRockHit( m_Dir );
            this.m_State = State.Fall;
        }
    }




    /// <summary>
    /// Counts the block as dropped, adds one gem and asks the shared GemCounter to show it, using
    /// the block's world position and fixed display values.
    /// </summary>
    internal void ReqestGem()
    {
        //-----------------------
        //ブロック計測
        //-----------------------
        SingletonMono<UserData>.I().step_box++;


        SingletonMono<UserData>.I().add_gem++;

        //-----------表示リクエスト---------------
        Vector2 worldpos = new Vector2( this.transform.position.x, this.transform.position.y );
        GemCounter.ReqGem(worldpos, 2.042035f, 4.2411504f, 10.0f, 10.0f, 1.1f, 1.35f);
    }


    private float m_Dir;
    private void OnRockHit( float dir )
    {
        // Deactivating the GameObject stops its callbacks until something reactivates it.
        this.gameObject.SetActive(false);

        m_State = State.Destroyed;
    }
    

//--------------------------------------------------------------------------------
    private void OnPlayerExit( float dir, float delay_sec )
    {
        StartCoroutine(delayFall( dir, delay_sec ));
    }
    //--------------------------------------------------------------------------------
    IEnumerator delayFall( float dir, float delay_sec )
    {
        // WaitForSeconds is used only for a positive delay; otherwise the fall starts at once.
        if ( delay_sec > 0.0f )
        {
            yield return new WaitForSeconds(delay_sec);
        }
        Rigidbody2D rigid = this.GetComponent<Rigidbody2D>();
        rigid.isKinematic = false;
        // The fall starts by making the body dynamic and adding a large downward force.
        rigid.AddForce( Vector2.down * 40000.0f, ForceMode2D.Force );
        float rnd = Random.Range(0.0f, 1.0f );
        // Torque is up to 1000 with the opposite sign to dir; for example dir -1 and rnd 0.5 give
        // +500.
        rigid.AddTorque( -1000.0f * rnd * dir, ForceMode2D.Force );

        // Turning the collider off lets the block fall through the stage without further collision
        // events.
        this.GetComponent<Collider2D>().enabled = false;

        // A pooled trail object is attached to the block; Update draws it during Fall and hands it
        // back.
        myTrail = LineRes.Activate(this.gameObject);
    }


    private  void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a Default block changes state here, so a block already touched or falling ignores
        // later contacts.
        if(this.m_State != State.Default) return;

        switch(coll.gameObject.tag)
        {
            case "Player":
            {
                m_State = State.Touched;

            } break;
            case "Rock":
            {
                // The side sign is the same as for the player: for example a rock at x 2 and a
                // block at x 4 give -1.
                m_Dir = coll.transform.position.x - this.transform.position.x;
                if (m_Dir < 0)
                {
                    m_Dir = -1;
                }
                else
                {
                    m_Dir = 1;
                }
                m_State = State.Break;
            } break;
        }
    }

    private  void OnCollisionStay2D(Collision2D coll)
    {
        // Stay covers a player or rock already in contact when the block returns to Default after
        // a reset.
        if(this.m_State != State.Default) return;

        switch(coll.gameObject.tag)
        {
            case "Player":
            {
                m_State = State.Touched;
            } break;
            case "Rock":
            {
                m_Dir = coll.transform.position.x - this.transform.position.x;
                if (m_Dir < 0)
                {
                    m_Dir = -1;
                }
                else
                {
                    m_Dir = 1;
                }
                m_State = State.Break;
            } break;
        }
    }

    private  void OnCollisionExit2D(Collision2D coll)
    {
        // Exit matters only after the player has touched the block; other states ignore it.
        if(m_State != State.Touched) return;

        switch(m_BType)
        {
            //======================
            case BlockType.Normal:
            //======================
            {
                // Player and Rock share the side calculation, and the inner switch then picks the
                // state; the outer cases admit no other tag, so the inner default is only reached
                // with "Rock".
                switch(coll.gameObject.tag)
                {
                    //------------------
                    case "Player":
                    //------------------
                    case "Rock":
                    {
                        m_Dir = coll.transform.position.x - this.transform.position.x;
                        if (m_Dir < 0)
                        {
                            m_Dir = -1;
                        }
                        else
                        {
                            m_Dir = 1;
                        }

                        //--------------
                        switch(coll.gameObject.tag)
                        {
                            case "Player":
                            {
                                m_State = State.Released;
                            } break;

                            case "Rock":
                            default:
                            {
                                m_State = State.Break;
                            } break;
                        }
                        //--------------
                    }
                    break;
                }
            }
            break;

            //======================
            case BlockType.Gem:
            //======================
            {
                // A gem is collected the moment the player steps off: it never falls or gets a
                // trail.
                switch(coll.gameObject.tag)
                {
                    //------------------
                    case "Player":
                    {
                        m_Dir = coll.transform.position.x - this.transform.position.x;
                        if (m_Dir < 0)
                        {
                            m_Dir = -1;
                        }
                        else
                        {
                            m_Dir = 1;
                        }

                        //--------------



                        GetComponent<Collider2D>().enabled = false;

                        ReqestGem();

                        // The particle effect is parented to the block at its centre and played in
                        // place of the hidden sprite.
                        var particle = StageBasePoint.instantiateGemPartcle();
                        particle.transform.SetParent( this.transform );
                        particle.transform.SetLocalPosition(0,0,0);
                        particle.GetComponent<ParticleSystem>().Play();

                        m_ImageCompo.enabled = false;

                        // Destroyed leaves the gem invisible and without collision until
                        // ResetBlock.
                        m_State = State.Destroyed;

                        //--------------
                    }
                    break;
                    //------------------
                    case "Rock":
                    {
                        m_Dir = coll.transform.position.x - this.transform.position.x;
                        if (m_Dir < 0)
                        {
                            m_Dir = -1;
                        }
                        else
                        {
                            m_Dir = 1;
                        }

                        //--------------
                        m_State = State.Break;
                        //--------------
                    }
                    break;
                }
            }
            break;
        }
    }

    private  void OnTriggerEnter2D(Collider2D col)
    {
        // There is no state check here, so a rock trigger turns a block in any state, falling ones
        // included, to Break, and FixedUpdate then hides it.
        switch(col.gameObject.tag)
        {
            case "Rock":
            {
                m_Dir = col.transform.position.x - this.transform.position.x;
                if (m_Dir < 0)
                {
                    m_Dir = -1;
                }
                else
                {
                    m_Dir = 1;
                }
                m_State = State.Break;
            } break;
        }

    }


    public void ResetBlock()
    {
        //親または子の状態を切り替えている場合の対応
        m_ImageCompo.enabled = true;

        // Restores the Awake position, clears rotation and makes the block ready for the player
        // again.
        this.transform.localPosition = ResetPos;
        this.transform.rotation = Quaternion.identity;
        this.m_State = State.Default;

        if ( m_rigid != null )
        { 
            // Turns the block kinematic again and zeroes its velocities, so it hangs in place
            // until the next release.
            m_rigid.isKinematic = true;
            m_rigid.velocity = Vector2.zero;
            m_rigid.angularVelocity = 0;
        }
        if ( m_Col != null )
        { 
            m_Col.enabled = true;
        }

        // Deactivating the trail hands it back to the LineRes pool.
        if ( myTrail != null ) {
            myTrail.SetActive( false );
            myTrail = null;
        }

        // Every reset returns the block to Normal; if it was a Gem, the sprite changes on the next
        // Update.
        ChangeBlock(Block_normal.BlockType.Normal);

    }
}
