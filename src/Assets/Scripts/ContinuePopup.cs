/*
 * Drives a continue prompt. Open fills the button and explanation text for one of three offers
 * (watch an ad, use kits, buy kits) and then animates the popup in. The Yes and No handlers record
 * the answer and animate it out. A TState machine ticked from Update moves through Nop, In and
 * Out; Nop means hidden and is the only state in which Open succeeds. Callers poll isHidden,
 * answer and type; no callback is given.
 */
using UnityEngine;

public class ContinuePopup : MonoBehaviour
{
    private AnimatorEx m_Anim;
    [SerializeField]
    private GameObject AD;
    [SerializeField]
    private GameObject Kit;
    [SerializeField]
    private GameObject Button;
    [SerializeField]
    private GameObject Explain;
    private Type m_PopupType;

    private Answer m_LastAnswer = Answer.Unknown;
    public enum Answer
    {
        Unknown = -1,
        Yes = 0,
        No,
    }
    private enum State
    {
        Nop,
        In,
        Loop,
        Out,
    }
    public enum Type
    {
        Ads,
        UseKit,
        BuyKit,
    }
    /// <summary>
    /// Loop has no handler and In never leaves its own state, so the popup stays open until OnOK,
    /// OnClose or Close moves it to Out.
    /// </summary>
    private TState<State> m_State = new TState<State>();

    void Start()
    {
        m_Anim = new AnimatorEx(GetComponent<Animator>(), "Base Layer.");

        m_State.Add(State.Nop, null);
        m_State.Add(State.In, StateIn);
        m_State.Add(State.Loop, null);
        m_State.Add(State.Out, StateOut);
        m_State.Set(State.Nop, 0);
    }

    void Update()
    {
        m_State.Update(Time.deltaTime);
    }

    private void StateIn()
    {
        // The first tick only starts the in clip and returns; later ticks do nothing even after it
        // settles, because leaving In is left to the handlers.
        if( m_State.Is1stUpdate() )
        {
            m_Anim.Play("in");
            return;
        }
        if( m_Anim.isStable )
        {
        }
    }

    private void StateLoop()
    {
    }

    private void StateOut()
    {
        if( m_State.Is1stUpdate() )
        {
            m_Anim.Play("out");
            return;
        }
        if( m_Anim.isStable )
        {
            // Once the out clip settles, the popup is shrunk to zero and returned to Nop so Open
            // works again, then deactivated. Nop is set before SetActive(false) because Update no
            // longer runs on an inactive object.
            gameObject.transform.SetLocalScale(0, 0, 0);
            m_State.Set(State.Nop, 0);
            gameObject.SetActive(false);
        }
    }

    /* Noボタンを押した！
     */
    public void OnClose()
    {
        // Records No and starts closing whatever the current state. The answer stays readable
        // through the answer property until Open or Reset clears it.
        if( Sound.player != null )
        {
            Sound.player.Play("decide__DM-CGS-28");
        }
        m_LastAnswer = Answer.No;
        m_State.Set(State.Out);
    }
    /* Yesボタンを押した！
     */
    public void OnOK()
    {
        if (Sound.player != null)
        {
            Sound.player.Play("soundeffectlab_decision9");
        }
        m_LastAnswer = Answer.Yes;
        m_State.Set(State.Out);
    }

    /// <summary>
    /// Returns false and changes nothing unless the popup is hidden. use_kit_num only feeds the
    /// explanation text, e.g. UseKit with 3 formats 3 into it.
    /// </summary>
    public bool Open( Type type = Type.Ads, int use_kit_num = 0 )
    {
        if( m_State.Is(State.Nop) )
        {
            var BtnStr = "View AD to Continue";
            var ExpStr = "View AD to Continue";
            switch( type )
            {
                //..必要キット数消費して、継続.
                case Type.UseKit:
                    Kit.SetActive(true);
                    AD.SetActive(false);
                    Explain.SetActive(true);
                    BtnStr = "Continue !";
                    switch (Application.systemLanguage)
                    {
                        case SystemLanguage.Japanese:
                            ExpStr = string.Format("Use {0} kits, to continue", use_kit_num);
                            break;
                        default:
                            ExpStr = string.Format("Use {0} kits, to continue", use_kit_num);
                            break;
                    }
                    break;

                //..購入して、続ける.
                case Type.BuyKit:
                    Kit.SetActive(true);
                    AD.SetActive(false);
                    Explain.SetActive(true);
                    UnityEngine.Purchasing.ProductMetadata metaData = null;
                    metaData = SingletonMono<PurchaseMgr>.I().GetProductData(PurchaseMgr.ItemName.ContinueKit3);
                    // Without price data for the three-kit product, the call falls back to the ad
                    // offer.
                    if( metaData == null )
                    {
                        //..価格データが間に合わなかったので、広告でつなぐ.
                        UnityEngine.Debug.Log("Continue popup Re-open(Type.Ads)");
                        // The nested call runs while still in Nop, so it succeeds and sets
                        // m_PopupType to Ads, and its result is returned directly. The Kit and AD
                        // toggles set above are overwritten by the Ads case.
                        return Open(Type.Ads);
                    }
                    //..metadata is enabled here.
                    BtnStr = string.Format("Buy Repair kits - " + metaData.localizedPriceString);
                    // The localized price is concatenated into the label, then every
                    // space-backslash pair is replaced by a fullwidth yen sign.
                    BtnStr = BtnStr.Replace(" \\", "￥");
                    ExpStr = string.Format("Need {0} kits, to continue", use_kit_num);
                    break;

                //..広告視聴で、続ける.
                case Type.Ads:
                default:
                    Kit.SetActive(false);
                    AD.SetActive(true);
                    Explain.SetActive(true);
                    BtnStr = "Continue !";
                    ExpStr = "View movie, to continue";
                    break;
            }
            Button.GetComponentInChildren<UnityEngine.UI.Text>().text = BtnStr;
            Explain.GetComponent<UnityEngine.UI.Text>().text = ExpStr;

            gameObject.SetActive(true);
            m_LastAnswer = Answer.Unknown;
            // Every successful open resets the answer to Unknown, so a Yes or No left from an
            // earlier popup is not read as this one's.
            m_PopupType = type;
            m_State.Set(State.In, 0);
            return true;
        }
        return false;
    }
    public void Close()
    {
        // Close is ignored from Nop, so a hidden popup is not animated out; unlike the handlers,
        // it leaves the answer unchanged.
        if (!m_State.Is(State.Nop))
        {
            m_State.Set(State.Out, 0);
        }
    }

    /// <summary>
    /// Clears only the answer; the state and visibility are untouched.
    /// </summary>
    public void Reset()
    {
        m_LastAnswer = Answer.Unknown;
    }

    public bool isHidden
    {
        get { return m_State.Is(State.Nop); }
    }

    public Answer answer
    {
        get { return m_LastAnswer; }
    }
    public Type type
    {
        get { return m_PopupType; }
    }
}
