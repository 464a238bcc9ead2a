/*
 * Captures a screenshot of every prefab in the stage parts resource folder, one at a time. Start
 * builds the list of Resources paths. Update then runs a state machine that loads each prefab,
 * places it at the origin, captures the screen to a file named after it, waits a few frames,
 * destroys it and moves on, until the list runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AutoStageCapture : MonoBehaviour {

	/// <summary>
	/// Nop and End have no work in Update, so reaching End leaves the component idle.
	/// </summary>
	private enum Step {
		Nop,
		Load,
		Capture,
		Wait,
		Next,
		End,
	}

	private List<string> m_FileList = new List<string>();
	private int m_Index;
	private Step m_Step;
	private int m_Wait;

	void Start () {
		string path = Application.dataPath + "/Resources/Stage/parts";
		m_FileList.AddRange( Directory.GetFiles(path) );

		m_FileList.RemoveAll(name=>!name.EndsWith(".prefab"));

		for(int idx = 0;idx < m_FileList.Count;idx++) {
			// Converts an absolute file path into a Resources path, for example
			// ".../Assets/Resources/Stage/parts/a.prefab" becomes "Stage/parts/a", because
			// Resources.Load expects a path relative to Resources with no extension.
			string item = m_FileList[idx].Substring( m_FileList[idx].IndexOf("Stage") );
			item = item.Replace("\\", "/");
			item = item.Remove( item.IndexOf(".prefab") );
			m_FileList[idx] = item;
		}

		m_Index = 0;
		m_Step = Step.Load;
	}
	
	void Update () {
		switch( m_Step ) {

		case Step.Nop:
			break;

		case Step.Next:
			m_Index++;
			if( m_Index >= m_FileList.Count ) {
				m_Step = Step.End;
				Debug.Log("-- End Capture. --");
			} else {
				m_Step = Step.Load;
			}
			break;

		case Step.Load:
			Debug.Log("Process: "+m_FileList[m_Index]);
			GameObject prefab = Resources.Load(m_FileList[m_Index]) as GameObject;
			current = GameObject.Instantiate(prefab);
			current.transform.SetPosition(0f, 0f, 0f);
			m_Step = Step.Capture;
			break;

		case Step.Capture:
		{
			string path = m_FileList[m_Index];
			string file = Path.GetFileNameWithoutExtension(path);
			string full = "Patterns\\" +file+ ".png";
			UnityEngine.Application.CaptureScreenshot(full);
			m_Step = Step.Wait;
		}
			break;

		case Step.Wait:
			// m_Wait is tested before it is incremented, so the object is destroyed on the fourth
			// Wait frame (0, 1, 2, then 3 passes), which gives the capture time to be written; the
			// reset lets the next file wait again.
			if( m_Wait++ >= 3 ) {
				DestroyImmediate(current);
				m_Step = Step.Next;
				m_Wait = 0;
			}
			break;

		}
	}

	private GameObject current;
}
