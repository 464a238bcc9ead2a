/*
 * Runs a block carrying a child "flag" object that drops away once the player steps off it. A
 * state field links the callbacks: contact with a "Player" collider moves Default to Touched, and
 * the player leaving moves it to Released with a side sign. The next FixedUpdate then turns on
 * physics, counts one dropped block and moves to Fall. Update parks the block at y -9000 once it
 * has fallen past that height. ResetBlock puts everything back and sets Init, so the next Update
 * re-initialises the flag child before the block reacts to the player again.
 */
using UnityEngine;

public class Block_Flag : MonoBehaviour
{
    [SerializeField]
    private float interval;

    private enum State
    {
        Init,
        Default,
        Touched,
        Released,
        Fall,
        Destroyed,
    };

    /// <summary>
    /// Starts in Default, so a freshly spawned block reacts to the player at once; Init is entered
    /// only through ResetBlock.
    /// </summary>
    private State m_State = State.Default;

    /// <summary>
    /// Local position captured during Awake and written back by ResetBlock.
    /// </summary>
    private Vector3 ResetPos;


    private Collider2D  m_Col;
    private Rigidbody2D m_rigid;

    private LineRenderer m_Renderer;
    //ラインレンダラーの終点用オブジェクト
    private GameObject   LineRendEndObj;
    //ブロックに注ぐ光線GameObject
    static private GameObject trail = null;
    private GameObject myTrail;
    /// <summary>
    /// Setup runs in Awake, so m_CompFlag is already assigned when another script calls
    /// SetFlagNumber right after instantiating the block.
    /// </summary>
    private void Awake()
    {
        Start_internal();
    }
    //フラッグオブジェクト(Child)
    private GameObject m_FlagObj;
    //フラッグオブジェクト(Child)が持つcomponent
    private FlagJump   m_CompFlag;
    private void Start_internal()
    {
        //-------------------------------------------------------------------------
        //二次元ライン用のエンドポイントを用意する
        //-------------------------------------------------------------------------
        LineRendEndObj = new GameObject();
        // The line end point is a sibling under the block's parent, one unit further along z, so
        // it stays where the block started after the block falls.
        LineRendEndObj.transform.SetParent(this.transform.parent);
        LineRendEndObj.transform.SetLocalPosition(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z + 1);
        LineRendEndObj.transform.SetLocalScale(0, 0, 0);
        LineRendEndObj.transform.Rotate(0.0f, 0.0f, 0.0f);


        //-------------------------------------------------------------------------
        //Tell me 「m_FlagObj」object & Component
        m_FlagObj = this.gameObject.transform.FindChild("flag").gameObject;
        if ( m_FlagObj == null )
        {
            Debug.Log("Not found 「m_FlagObj」");
        }

        // The flag child's component is cached here; SetFlagNumber and the Init branch of Update
        // depend on it.
        m_CompFlag = m_FlagObj.GetComponent<FlagJump>();
        if ( m_CompFlag == null )
        {
            Debug.Log("Not found 「m_CompFlag」");
        }
        //-------------------------------------------------------------------------

        ResetPos = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.z);
        // Cached so ResetBlock can restore physics and collision without looking the components up
        // again.
        m_Col  = this.GetComponent<Collider2D>();
        m_rigid = this.GetComponent<Rigidbody2D>();
    }

    private void Update()
    {


        if ( this.m_State == State.Init )
        {
            // Runs one frame after ResetBlock: the flag child is re-initialised against this
            // block's transform before the block accepts the player again.
            m_FlagObj.GetComponent<FlagJump>().OnBlockInit(this.transform);

            this.m_State = State.Default;
        }
        //---------------------------------------------------------------------
        //脱落
        //---------------------------------------------------------------------
        else if ( this.m_State == State.Released )
        {

        }
        //---------------------------------------------------------------------
        //落下
        //---------------------------------------------------------------------
        else if ( this.m_State == State.Fall )
        {
            //落ち切ったらブロックを非表示にする
            if ( this.transform.localPosition.y < -9000.0f )
            {
                // Pins the block at y -9000 and z 0 once it has passed that height; for example a
                // y of -9003.7 is set back to -9000.
                this.transform.SetLocalPosition(
                    this.transform.localPosition.x,
                    -9000.0f,
                    0.0f
                );


                // Only the end-point helper is destroyed here; the block object itself stays so
                // ResetBlock can reuse it.
                Destroy(LineRendEndObj);

                // Destroyed matches no branch in Update, FixedUpdate or the collision handlers, so
                // the block stays idle until ResetBlock.
                this.m_State = State.Destroyed;
            }
        }
    }

    /// <summary>
    /// Either +1 or -1, set in OnCollisionExit2D from the side the player left on, and used as the
    /// torque sign.
    /// </summary>
    private float m_Dir;
    void FixedUpdate()
    {
        // Released lasts a single physics step: the push is applied once and one dropped block is
        // counted before the state moves on.
        if ( this.m_State == State.Released )
        {
            OnPlayerExit( m_Dir );

            //-----------------------
            //ブロック計測
            //-----------------------
            SingletonMono<UserData>.I().step_box++;



            this.GetComponent<Collider2D>().enabled = false;
            this.m_State = State.Fall;
        }
    }

    /// <summary>
    /// Forwards to the flag child's component, so it needs Awake to have run first.
    /// </summary>
    public void SetFlagNumber( int num )
    {
        m_CompFlag.SetFlagNumber(num);
    }

    private void OnPlayerExit( float dir )
    {
        var rigid = this.GetComponent<Rigidbody2D>();
        rigid.isKinematic = false;
        Random.Range(0.0f, 1.0f );
        // Torque is scaled by a random value in [0, 1] and given the opposite sign to dir; for
        // example dir 1 with a random 0.4 gives -100.
        rigid.AddTorque( -250.0f * Random.Range(0.0f, 1.0f ) * dir, ForceMode2D.Force );
        // The large constant downward force drops the block almost at once instead of letting it
        // drift.
        rigid.AddForce( Vector2.down * 40000.0f, ForceMode2D.Force );
        this.GetComponent<Collider2D>().enabled = false;
    }



    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a block in Default can become Touched, so a block that is falling or being
        // re-initialised ignores the player.
        if(this.m_State != State.Default) return;

        switch(coll.gameObject.tag)
        {
            case "Player":
            {
                this.m_State = State.Touched;
            } break;
        }
    }

    private void OnCollisionStay2D(Collision2D coll)
    {
        // Stay also catches a player who was already standing on the block when it went back to
        // Default, which produces no new Enter.
        if(this.m_State != State.Default) return;

        switch(coll.gameObject.tag)
        {
            case "Player":
            {
                this.m_State = State.Touched;
            } break;
        }
    }

    private  void OnCollisionExit2D(Collision2D coll)
    {
        // Exit events matter only after the player has touched the block.
        if(this.m_State != State.Touched) return;

        switch(coll.gameObject.tag)
        {
            case "Player":
                {
                    // The sign of the x offset decides the side; for example a player at x 3 and a
                    // block at x 5 give -2, so -1, and equal positions give +1.
                    this.m_Dir = coll.transform.position.x - this.transform.position.x;
                    if (this.m_Dir < 0)
                    {
                        this.m_Dir = -1;
                    }
                    else
                    {
                        this.m_Dir = 1;
                    }
                    m_State = State.Released;
                }
                break;
            case "Rock":
                {
                    // A "Rock" leaving a touched block has its y position changed by -90, and the
                    // block's state stays as it is.
                    coll.transform.AddPositionY(-90.0f);
                }
                break;
        }
    }

    //========================================================================
    //method : ResetBlock
    //========================================================================
    public void ResetBlock()
    {
        // Brings the block back to where it was at Awake and clears any spin it picked up while
        // falling.
        this.transform.localPosition = ResetPos;
        this.transform.rotation = Quaternion.identity;
        // Init instead of Default, so the next Update re-initialises the flag child first.
        this.m_State = State.Init;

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
    }
}
