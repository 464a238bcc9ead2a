using UnityEngine;

public class PresentBox : MonoBehaviour {

	private enum State
	{
		Nop,
		Appear,
		Drumnroll,
		Disappear,
	}


	[SerializeField]
    private ParticleSystem smokeL;
    [SerializeField]
    private ParticleSystem smokeR;
    [SerializeField]
    private GemCounter m_GemCounter;
    [SerializeField]
    private UnityEngine.GameObject m_Cursor;
    [SerializeField]
    private NumImgCtrl m_99;
    [SerializeField]
    private NumImgCtrl m_999;

    bool isLanding = false;

    /* アニメーション.
     */
    AnimatorEx m_Anim;
    //..移動箇所の計算に使用する.
    BoxCollider2D m_Coll;
    SpriteRenderer m_Renderer;

    /* ステート.
     */
    TState<State> m_State = new TState<State>();

	int m_hSE = -1;

	void Awake()
	{
        m_Anim = new AnimatorEx(GetComponent<Animator>(), "Base Layer.");
        m_Anim.Stop();

        m_Coll = GetComponent<BoxCollider2D>();
        m_Renderer = GetComponent<SpriteRenderer>();

        m_Cursor.SetActive(false);

        //..StateMachine setup.
        m_State.Add(State.Nop, null);
        m_State.Add(State.Appear, StateAppear);
        m_State.Add(State.Drumnroll, StateDrumnroll);
        m_State.Add(State.Disappear, StateDisappear);
        m_State.Set(State.Nop);
	}
    void Start()
    {
    }
	// Update is called once per frame
	void Update ()
    {
        m_State.Update(Time.deltaTime);
    }

    public float offsetY
    {
        get
        {
        	return m_Coll.size.y * 0.5f * transform.lossyScale.y;
        }
    }

    private void ResetPosition()
    {
        Vector3 pos = Vector3.zero;
        pos.y = 500;
       	transform.position = pos;
       	GetComponent<Rigidbody2D>().position = pos;
       	GetComponent<Rigidbody2D>().velocity = Vector3.zero;
       	GetComponent<Rigidbody2D>().angularVelocity = 0;
    }

    /* プレゼント出現！.
     */
    public void Available()
    {
        gameObject.SetActive(true);
        isLanding = false;
        m_State.Set(State.Appear);
        m_Anim.Stop();
        ResetPosition();
    }
    /* ステート：現れた状態.
     * 現れた状態では、ボタンを押せるように.
     */
    private void StateAppear()
    {
        if( !isLanding ){ return; }
        if (m_State.Step == 0)
        {
            if (!m_Anim.isStable) { return; }
            m_State.Step = 1;
        }
        if( m_State.Step == 1 )
        {
            if( m_State.StepTime >= 1.65f )
            {
                m_Cursor.SetActive(true);
            }
        }
        if (
#if !UNITY_EDITOR
            Input.touches.Length > 0 &&
            Input.touches[0].phase == TouchPhase.Began &&
            m_Coll.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.touches[0].position))
#else
            Input.GetMouseButtonDown(0)
#endif
            )
        {
            m_Cursor.SetActive(false);
            UISupport.SetCanvasRaycasterEnable(false);
            m_State.Set(State.Drumnroll);
        }
    }

    private void StateDrumnroll()
    {
        if( m_State.Is1stUpdate() )
        {
            m_Anim.Play( "drumn" );
			m_hSE = Sound.player.Play("soundeffect-lab_tympani-roll1");
        }
        switch( m_State.Step )
        {
            case 0:
                if( m_Anim.isStable )
                {
                    m_Anim.Stop();
					Sound.player.Stop(m_hSE, 0.6f );
                    m_State.Step++;
                }
                break;
            case 1:
                if (m_State.StepTime >= 0.6f)
                {
                    m_State.Set(State.Disappear);
                }
                break;
        }
    }

    private void StateDisappear()
    {
        if( m_State.Is1stUpdate() )
        {
			m_hSE = Sound.player.Play("soundeffect-lab_roll-finish1");
            m_Anim.Play( "open");
            int ran = UnityEngine.Random.Range(0, 100);
            int need = 95;
            int total_continue_num = SingletonMono<UserData>.I().GetTotalContinueKit();
            if (total_continue_num < 5)
            {
                need = 50 + (total_continue_num * 10);
            }
            need = Mathf.Max(need, 95);
            int total_gem = (int)SingletonMono<UserData>.I().GetUserGemCount();
            if (total_gem < 100)
            {
                need = 100;
            }
            need = 100;
            //..数を決定.
            int ranGemCount = UnityEngine.Random.Range(80, 120);

            Vector3 gemPos = transform.position;
            gemPos.y += offsetY;
            //..数に合わせて、宝石放出.
            for (int i = 0; i < ranGemCount; i++)
            {
                m_GemCounter.ReqGem(gemPos, 0, 2 * Mathf.PI, 0.5f, 3, 2, 2.5f);
            }

            //..テキスト出現.
            gemPos.y += offsetY*2;
            if (ranGemCount < 100)
            {
                m_99.gameObject.SetActive(true);
                m_99.gameObject.transform.position = gemPos;
                m_99.Set(ranGemCount,true);
                m_99.GetComponent<Animator>().Play("Base Layer.show");
            }
            else
            {
                m_999.gameObject.SetActive(true);
                m_999.gameObject.transform.position = gemPos;
                m_999.Set(ranGemCount, true);
                m_999.GetComponent<Animator>().Play("Base Layer.show");
            }

            SingletonMono<UserData>.I().Load();
            SingletonMono<UserData>.I().AddUserGem((uint)ranGemCount);
            SingletonMono<UserData>.I().ClearAvailablePresentBoxFlag();
            SingletonMono<UserData>.I().Save();
        }
        else if (m_Anim.isStable)
        {   //..リセットして、消しておく.
            ResetPosition();
            m_99.gameObject.SetActive(false);
            m_999.gameObject.SetActive(false);
            smokeL.gameObject.SetActive(false);
            smokeR.gameObject.SetActive(false);
            gameObject.SetActive(false);
            m_State.Set(State.Nop);
            UISupport.SetCanvasRaycasterEnable(true);
        }
    }
    
    private void OnCollisionEnter2D( Collision2D coll)
    {
        if( isLanding ){ return; }
		m_hSE = Sound.player.Play("soundeffect-lab_question1");
        isLanding = true;
        m_Anim.Play("bound");
        smokeL.gameObject.SetActive( true );
        smokeL.Play();
        smokeR.gameObject.SetActive(true);
        smokeR.Play();
        m_State.Set(State.Appear);
    }

    public void OnGritter()
    {
    }
}
