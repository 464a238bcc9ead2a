/*
 * Draws an unsigned number as a row of digit images. Awake loads the digit sprites for
 * m_ResourcePath, and all instances with the same path share them through a static cache. Start
 * adopts the existing child "user_Distance_0" as the ones digit. dispPoint counts the digits,
 * creates or destroys digit objects to match and positions them right to left. It then sets each
 * digit's sprite and scale. Awake and Start must run before dispPoint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DispNumMgr : MonoBehaviour
{
    [System.NonSerialized]
    public float BASE_FONT_SIZE = 64; // サイズ変化後
    [System.NonSerialized]
	public float BASE_FONT_SCALE = 0.2f; // 比率

	GameObject	m_NumPrefab;
	GameObject	m_GemPrefab;
	GameObject	m_Parent;
	List<GameObject> m_Numbers = new List<GameObject>();
	List<Image> m_Compo		= new List<Image>();

	float m_BasePoint;
	int m_GemBoxIndex;
	int request_num;

	public string m_ResourcePath;
	Res m_MyRes; // Resクラスです。public関係ない。
	string	m_ObjName = "user_Distance_";
    //--------------------------------------------------------------------------------
    static	Dictionary<string, Res> gRes = new Dictionary<string, Res>();
	//--------------------------------------------------------------------------------
	public void Awake()
	{
		// The first component with a given path loads it; later ones reuse the same Res instance.
		if (!gRes.ContainsKey(m_ResourcePath))
		{
			m_MyRes = new Res();
			m_MyRes.Load(m_ResourcePath);
			gRes.Add(m_ResourcePath, m_MyRes);
		}
		else
		{
			m_MyRes = gRes[m_ResourcePath];
		}

		if (m_MyRes.sprites.Count == 0)
		{
			Debug.LogError("m_Sprites.Count is Zero.");
		}
	}
    //--------------------------------------------------------------------------------
    public void Start()
    {
		// Prefab instantiated for each digit beyond the first.
		m_NumPrefab = Resources.Load( "Stage/user_Distance_" ) as GameObject;
		if ( m_NumPrefab == null )
		{
			Debug.Log("Not found 「m_NumPrefab」");
		}

		m_Parent = GameObject.Find("BestJourneyPoint");
		if ( m_Parent == null )
		{
			Debug.Log("Not found 「m_Parent」");
		}

		var obj									= this.transform.FindChild("user_Distance_0").gameObject;
		var	img									= obj.GetComponent<Image>();


		// Digit objects are named "1" followed by zeros for their place, so index 0 is
		// "user_Distance_1" and index 2 is "user_Distance_100".
		obj.name								= m_ObjName + "1";
		m_Numbers.Add(obj);
		m_Compo.Add(img);

	}
	//--------------------------------------------------------------------------------
	public void Update()
	{
	}
    //--------------------------------------------------------------------------------
	public void dispPoint(uint reqPoint)
    {
		uint CH = 0;

		{
			uint point = reqPoint;
			// Counts decimal digits; for example 305 gives 3, and 0 skips the loop and is raised
			// to 1 so a single zero is drawn.
			while ( 0 < point )
 		    {
 		       	point /= 10;
 	 	      	CH++;
 		   	}
			if ( CH == 0 )
				CH = 1;
		}

        //足りなければ
        if (m_Numbers.Count != CH)
        {
 	 	   	if ( m_Numbers.Count < CH )
 	 	   	{
			    for (int i = m_Numbers.Count; i < CH; ++i)
			    {
				    var obj				= Object.Instantiate( m_NumPrefab, new Vector3(), Quaternion.identity ) as GameObject;
				    var	img				= obj.GetComponent<Image>();
				    obj.transform.SetParent(this.transform);
				    string str			= string.Empty;
				    for ( int j = 0; j < i; ++j )
				    {
					    str += "0";
				    }
				    obj.name			= m_ObjName + "1"+str;
				    m_Numbers.Add(obj);
 		           	m_Compo.Add(img);
 		       	}

                for (int i = 0; i < CH; ++i)
				{
			        RectTransform rtf 	= this.m_Numbers[i].transform as RectTransform;
					// Index i is the 10^i digit, placed further right as i falls; with CH 3, size
					// 64 and scale 0.45, index 0 sits at 57.6 and index 2 at 0 (m_BasePoint stays
					// 0 in this class).
					rtf.anchoredPosition = new Vector2(m_BasePoint + (BASE_FONT_SIZE * (CH-i-1)) * BASE_FONT_SCALE, 0);
				}
 	 	   	}
 	 	   	else
 	 	   	{
				// 削除  
				var count									= m_Numbers.Count - CH;
				int index;
				for (int i = 0; i < count; ++i )
 	 	      	{
				    // Surplus digits are removed from the end of the lists, which hold the highest
				    // places.
				    index							= m_Numbers.Count-1;
					Destroy(m_Numbers[index]);
					m_Numbers.RemoveAt(index);

				    index							= m_Compo.Count-1;
					Destroy(m_Compo[index]);
					m_Compo.RemoveAt(index);
				}

                for (int i = 0; i < CH; ++i)
 	 	       	{
			        RectTransform rtf				= this.m_Numbers[i].transform as RectTransform;
 	 	 	       	rtf.anchoredPosition			= new Vector2(m_BasePoint + (BASE_FONT_SIZE * (CH-i-1)) * BASE_FONT_SCALE, 0);
 		       	}
 	 	   	}
        }

        {
 		   	uint	num									= reqPoint;
	 	   	for (int i = 0; i < m_Numbers.Count; ++i)
 		   	{
 		       	// Takes the digits lowest first; for example 305 gives 5, then 0, then 3.
 		       	uint	 	cnt							= num%10;

    	        if ( 0 <= cnt || i == 0 )
    	        {
					// The digit value is the key into the sprites dictionary, so sprites for 0
					// through 9 are needed.
					m_Compo[i].sprite					= m_MyRes.sprites[(int)cnt];	// スプライト表示

				    m_Numbers[i].transform.SetLocalScale(BASE_FONT_SCALE, BASE_FONT_SCALE, BASE_FONT_SCALE);	// 比率

				}

 		       	num /= 10;
 		   	}
        }
    }
    //--------------------------------------------------------------------------------
    public class Res
    {
        public Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
        //--------------------------------------------------------------------------------
        public void Load(string path)
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>(path);
            foreach (var i in sprites)
            {
                int k = -1;
                string s = i.name[i.name.Length - 1].ToString();

                // The key is the last character of the sprite name, so a name ending in 7 becomes
                // digit 7; names not ending in a digit are skipped, and two names with the same
                // last digit make Add throw.
                if (int.TryParse(s, out k))
                {
                    this.sprites.Add(k, i);
                }
            }
		}
    }
}
