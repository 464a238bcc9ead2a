/*
 * Runs a state machine keyed by values of T, with optional enter, main and exit actions for each
 * state. Update calls the current state's enter action on its first update and its main action on
 * every update, then advances the timers. When an action calls Set during Update, Update then runs
 * the old state's exit action and arms the new state's enter action for the next update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TState<T> where T : IComparable
{
	T					m_PrevState;
	T					m_State;

	int					m_Step;

	float				m_Time;
    float               m_StepTime;
    float               m_ElapseTime;

    bool                m_LogPrint;

    bool                m_StillUpdate;

    bool                m_1stUpdate = true;
	
	/// 各ステイトに対応した処理
	private Dictionary<T, Action[]> m_Func = new Dictionary<T, Action[]>();
	
	public TState()
	{
	}

	public float Time
	{
		get { return m_Time; }
	}

    public float StepTime
    {
        get { return m_StepTime; }
    }


	public int Step
	{
		get { return m_Step; }
		set 
		{
			m_StepTime = 0.0f;
			m_Step = value;
		}
	}

    // ログプリント
    public void SetLogPrint(bool onoff)
    {
        m_LogPrint = onoff;
    }
	
	public float ElapseTime
	{
        get { return m_ElapseTime; }
	}
	
	// 初回アップデートか？
	public bool Is1stUpdate()
	{
		return m_1stUpdate;
	}

	// ステート判定
	public bool Is(T state)
	{
		return m_State.CompareTo(state) == 0;
	}

	// ステート判定
	public bool Is(T state, int step)
	{
		return m_State.CompareTo(state) == 0 && m_Step == step;
	}

	// 現在のステートを取得
	public T GetState()
	{
		return m_State;
	}

	// ステート設定
	public void Set(T state, int step = 0)
	{
		// Outside Update this resets the timer and first-update flag at once and runs no exit
		// action; inside Update those steps are left to Update.
		m_PrevState = m_State;
		m_State = state;
		m_Step = step;

        m_StepTime = 0.0f;

        if (!m_StillUpdate)
        {
            m_1stUpdate = true;
            m_Time = 0f;
        }

        if (m_LogPrint)
        {
            Debug.Log("ChangeState: " + m_PrevState.ToString() + " to " + m_State.ToString());
        }
	}

	//------------------------------------------------------------------------------------------------
	// 各処理をセット
	public void Add(T state, Action func) { m_Func.Add(state, new Action[] { null, func, null }); }
	/// <summary>
	/// Slot 0 is enter, 1 is main, 2 is exit; adding the same state twice throws from
	/// Dictionary.Add.
	/// </summary>
	public void Add(T state, Action enter_func, Action main_func) { m_Func.Add(state, new Action[] { enter_func, main_func, null }); }
	public void Add(T state, Action enter_func, Action main_func, Action exit_func) { m_Func.Add(state, new Action[] { enter_func, main_func, exit_func }); }

	//------------------
	// 更新
	public void Update(float time)
	{
        m_StillUpdate = true;
		m_ElapseTime = time;

		//--------------------------------
		// ステート解析
		T oldState = m_State;

		//--------------------------------
		// 該当ステートが無ければ処理しない
		if (!m_Func.ContainsKey(m_State))
		{
			m_StillUpdate = false;
			return;
		}

		if (m_1stUpdate && m_Func[m_State][0] != null)
			m_Func[m_State][0]();

		if (m_Func[m_State][1] != null)
			m_Func[m_State][1]();

		// Step time is added after the actions, so a Set inside an action starts the new state
		// with this update's time already counted; Time is zeroed below instead.
		m_Time += time;
        m_StepTime += time;

        m_1stUpdate = false;

		//--------------------------------
		// Func内でステートが変化したら別処理
		if (!oldState.Equals(m_State))
		{
			// The old exit action and the new enter flag apply only when the new state is
			// registered.
			if(m_Func.ContainsKey(m_State))
			{
				if (m_Func[oldState][2] != null)
					m_Func[oldState][2]();

				m_1stUpdate = true;
			}

			m_Time = 0f;
		}

        m_StillUpdate = false;
	}
}
