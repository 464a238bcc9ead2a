/*
 * Fades a title-and-message popup in, waits for an answer, reports it through a callback and fades
 * out. Start gathers every Image and Button under the parts root, registers the Open and Close
 * states, and opens at once; Update ticks the machine. With Type.NoButton a press of mouse button
 * 0 answers No; with Type.HasButton, OnClick_Yes or OnClick_No supplies the answer. In either case
 * the callback fires once, fading out begins half a second later, and the popup ends in Nop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SimplePopup : MonoBehaviour
{

    [SerializeField]
    private GameObject m_PartsRoot;

    [SerializeField]
    private GameObject m_TitleTextObj;

    [SerializeField]
    private GameObject m_ContentTextObj;

    /// <summary>
    /// Optional: Callback skips it when null, so a popup opened without Set still runs but reports
    /// nothing.
    /// </summary>
    private System.Action<Answer> m_Cb;
    private Answer m_Ans;
    [SerializeField]
    private Type m_Type = Type.NoButton;

    [SerializeField]
    private float m_FadeSec = 0.34f;

    /// <summary>
    /// Fade level from 0 to 1, shared by opening and closing; SetAlpha clamps it before use.
    /// </summary>
    private float m_CurrAlpha;

    private List<Image> m_FrameParts = new List<Image>();

    // ボタン.
    private List<Button> m_Buttons = new List<Button>();

    private Color m_FontRGB = new Color(0x10/255.0f, 0x10/255.0f, 0x10/255.0f);

    /// <summary>
    /// Full window alpha is 240/255 and scales with the fade, e.g. 120/255 at half fade.
    /// </summary>
    private Color m_WindowRGB = new Color(0xfa/255.0f, 0xfa/255.0f, 0xfa/255.0f, 240.0f/255.0f);

    /* ステート.
     */
    public enum State
    {
        Nop,
        Open,
        Close,
    }
    private TState<State> m_State = new TState<State>();

    /* 0:ボタンなし
     */
    public enum Type
    {
        NoButton,
        HasButton,
    }
    public enum Answer
    {
        Waiting,
        Yes,
        No,
        Cancel,
        /// <summary>
        /// Ok and NoAns share the values of Yes and No, so a check for Ok also matches Yes.
        /// </summary>
        Ok = Yes,
        NoAns = No,
    }

    // Use this for initialization
    void Start()
    {

        foreach( var parts in m_PartsRoot.GetComponentsInChildren<Image>() )
        {
            m_FrameParts.Add(parts);
        }
        foreach (var parts in m_PartsRoot.GetComponentsInChildren<Button>())
        {
            m_Buttons.Add(parts);
        }

        //..StateMachine setup.
        m_State.Add(State.Nop, null);
        m_State.Add(State.Open, StateOpen);
        m_State.Add(State.Close, StateClose);
        m_State.Set(State.Nop);

        Open();
    }

    // Update is called once per frame
    void Update()
    {
        m_State.Update(Time.deltaTime);
    }

    private void Callback(Answer ans)
    {
        if (m_Cb != null)
        {
            m_Cb(ans);
        }
    }

    public void OnClick_Yes()
    {
        m_Ans = Answer.Yes;
    }

    public void OnClick_No()
    {
        m_Ans = Answer.No;
    }

    private void StateOpen()
    {
        if (m_State.Is1stUpdate())
        {
        }
        switch (m_State.Step)
        {
            case 0:
                if (m_CurrAlpha < 1)
                {
                    // Each frame adds deltaTime / m_FadeSec, e.g. about 0.049 at 60 fps with 0.34
                    // s, reaching 1 after about 21 frames; a duration of zero or less jumps
                    // straight to full.
                    m_CurrAlpha += m_FadeSec > 0 ? Time.deltaTime / m_FadeSec : 1;
                    if (m_CurrAlpha >= 1)
                    {
                        m_CurrAlpha = 1;
                        //..Noボタン無しなら、タッチしたらコールバック.
                        if (m_Type == Type.NoButton)
                        {
                            // NoButton goes to step 1, where any press answers; HasButton goes to
                            // step 2, which waits for a button handler.
                            m_State.Step = 1;
                        }
                        else if (m_Type == Type.HasButton)
                        {
                            m_State.Step = 2;
                        }
                    }
                }
                SetAlpha(m_CurrAlpha);
                break;
            case 1:
                // Only presses after the fade-in count here, and the answer is always No.
                if (Input.GetMouseButtonDown(0))
                {
                    m_Ans = Answer.No;
                    Callback(m_Ans);
                    m_State.Step = 3;
                }
                break;
            case 2:
                // Open reset m_Ans to Waiting, so a button click during the fade-in is kept and
                // reported as soon as the fade completes.
                if( m_Ans != Answer.Waiting )
                {
                    Callback(m_Ans);
                    m_State.Step = 3;
                }
                break;
            case 3:
                // Keeps the popup fully visible for 0.5 s after the callback before the fade-out
                // starts.
                if (m_State.StepTime > 0.5f)
                {
                    m_State.Set(State.Close);
                }
                break;
        }
    }

    private void StateClose()
    {
        // When the popup is already transparent, the fade is skipped and the state returns
        // straight to Nop.
        if( m_State.Is1stUpdate() && m_CurrAlpha <= 0 )
        {
            m_State.Set(State.Nop);
            return;
        }
        m_CurrAlpha -= m_FadeSec > 0 ? Time.deltaTime / m_FadeSec : 1;
        if (m_CurrAlpha < 0)
        {
            m_CurrAlpha = 0;
            m_State.Set(State.Nop);
        }
        SetAlpha(m_CurrAlpha);
    }

    /* テキストをセットして、オープン.
     */
    public void Set(string title, string message, Action<Answer> callback)
    {
        // Only stores the texts and callback; it does not open the popup, so Open has to follow
        // unless Start has not yet run.
        m_TitleTextObj.GetComponent<Text>().text = title;
        m_ContentTextObj.GetComponent<Text>().text = message;
        m_Cb = callback;
    }

    /* オープン.
     */
    public void Open()
    {
        m_CurrAlpha = 0;
        m_Ans = Answer.Waiting;
        SetAlpha( m_CurrAlpha );
        m_State.Set(State.Open);
    }


    /* クローズ. */
    public void Close()
    {
        // Only an open popup can be closed; closing early cuts the open sequence short without
        // calling the callback.
        if( !m_State.Is(State.Open) )
        {
            return;
        }
        m_State.Set(State.Close);
    }
    /* アルファ.
     */
    private void SetAlpha(float alpha)
    {
        if( alpha < 0 )
        { alpha = 0; }
        if (alpha > 1)
        { alpha = 1; }

        //..文字色
        Color clr = m_FontRGB;
        // Each color keeps its base alpha scaled by the fade, so the text reaches full opacity and
        // the window 240/255.
        clr.a *= alpha;
        m_TitleTextObj.GetComponent<Text>().color = clr;
        m_ContentTextObj.GetComponent<Text>().color = clr;

        //..枠カラー
        clr = m_WindowRGB;
        clr.a *= alpha;
        for (int i = 0; i < m_FrameParts.Count; i++)
        {
            m_FrameParts[i].color = clr;
        }

        //..ボタン
        for (int i = 0; i < m_Buttons.Count; i++)
        {
        }
    }
}
