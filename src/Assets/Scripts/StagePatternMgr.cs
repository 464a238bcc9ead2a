/*
 * Declares a MonoBehaviour holding a two-state TState with empty Start and Update, plus two
 * classes made only of private fields.
 */
using UnityEngine;

public class StagePatternMgr : MonoBehaviour
{
    enum State
    {
        Idle,
        FloorCreate,
    }

    TState<State> m_State = new TState<State>();

	void Start ()
    {
	    
	}
	
	void Update ()
    {
	
	}
}
public class FloorInfo
{
    int LeftEnd;
    int RightEnd;
    int Hight;
}

public class StagePattern
{
    int EntryMinRateOfProgression;
    int EntryMaxRateOfProgression;
    FloorInfo[] floor;
}
