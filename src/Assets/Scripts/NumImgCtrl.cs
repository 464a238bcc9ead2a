/*
 * Shows a non-negative integer across a list of digit objects, with index 0 as the ones digit,
 * drawn with number sprites or UI text. Awake must run first: it loads or reuses the cached
 * sprites for m_ResourcePath, picks the per-digit setter, and works out the largest value, the
 * layout centre and the digit spacing. Set stores a target that Update approaches about every
 * 0.033 s, while SetImm jumps straight to it. _UpdateNumber splits the value into digits, hides
 * unused leading slots and, when centred, moves the visible digits around the centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class NumImgCtrl : MonoBehaviour {
	public enum Target {
		Sprite,
		UIImage,
		UIText,
	}

	public enum Align {
		Default,
		Center,
	}

	public Align m_Align = Align.Default;
	public Target m_Target = Target.Sprite;
	System.Action<int,int> m_ChangeSpriteFunction = null;

	public List<GameObject> m_NumObjects;

	public class Res {
		public Dictionary<int,Sprite> sprites = new Dictionary<int, Sprite>();
		public void Load(string path) {
			Sprite[] all_sprites = Resources.LoadAll<Sprite>(path);
			foreach( var sprite in all_sprites ) {
				int number = -1;
				// The key is the last character of the sprite name, so "num_7" is stored as 7.
				// Names that do not end in a digit are skipped, and two sprites ending in the same
				// digit would make Add throw.
				string s_num = sprite.name[sprite.name.Length-1].ToString();
				if( int.TryParse(s_num, out number) ) {
					sprites.Add(number, sprite);
				}
			}
		}
	}
	/// <summary>
	/// Shared by every instance and keyed by path, so each sprite folder is loaded once and then
	/// reused.
	/// </summary>
	static Dictionary<string,Res> gRes = new Dictionary<string, Res> ();

	[HideInInspector()]
	public string	m_ResourcePath;
	Res				m_MyRes;

	Vector3 m_Center;
	float m_CenteringOffset;

	int	m_MaxNumber;

	public int m_DefaultNumber = 0;
	public int m_CurrentNumber = 0;
	public int m_AimNumber = 0;

	public bool m_IsVisible = true;
	List<Vector3> m_DefaultPos = new List<Vector3>();
	float update_interval;
	List<Sprite> m_Sprites = new List<Sprite>();

	public int keta {
		get {
			return m_NumObjects.Count;
		}
	}

	void Awake () {
		switch( m_Target ) {
		case Target.Sprite:
		case Target.UIImage:
			// Only sprite and UI image targets load sprites; for UIText, m_MyRes stays unset and
			// is not used.
			if( ! gRes.ContainsKey(m_ResourcePath) ) {
				m_MyRes = new Res();
				m_MyRes.Load(m_ResourcePath);
				gRes.Add(m_ResourcePath, m_MyRes);
			} else {
				m_MyRes = gRes[m_ResourcePath];
			}
			if( m_MyRes.sprites.Count == 0 ) {
				Debug.LogError("m_Sprites.Count is Zero.");
			}
			ListupSprite();
			break;
		}

		switch( m_Target ) {
		case Target.Sprite:
			m_ChangeSpriteFunction = change_sprite;
			break;
		case Target.UIImage:
			m_ChangeSpriteFunction = change_ui_image;
			break;
		case Target.UIText:
			m_ChangeSpriteFunction = change_ui_text;
			break;
		}

		// オブジェクトの数から、桁数の最大値を取得
		m_MaxNumber = 0;
		m_Center = Vector3.zero;
		for( int i=0 ; i < m_NumObjects.Count ; i++ ) {
			// Builds the largest value that fits, which is all nines: three objects give 9 + 90 +
			// 900 = 999.
			m_MaxNumber += 9 * (int)Mathf.Pow(10f, i);
			var pos = m_NumObjects[i].transform.localPosition;
			m_DefaultPos.Add(pos);
			m_Center += pos;
		}
		m_Center /= m_NumObjects.Count;

		// オブジェクトの間隔を計算
		if( m_NumObjects.Count >= 2 ) {
			// Spacing is the x distance between the first two digits; with fewer than two objects
			// it stays 0, so centring does not move anything.
			m_CenteringOffset = m_NumObjects[1].transform.localPosition.x - m_NumObjects[0].transform.localPosition.x;
		}

		// 初期値セット
		SetImm(m_DefaultNumber);
	}

	void Start() {
		SetVisible(m_IsVisible);
	}

	void Update () {
		update_interval -= Time.deltaTime;
		if( update_interval <= 0f ) {
			_UpdateNumber();
			// Adding the interval instead of resetting it keeps the average rate when a frame runs
			// past the deadline.
			update_interval += 0.033f;
		}
	}

	public void _UpdateNumber(bool force=false) {
		if( m_ChangeSpriteFunction == null ) {
			return;
		}
		if( (! force) && (m_AimNumber == m_CurrentNumber) ) {
			return;
		}

		if( m_AimNumber > m_CurrentNumber ) {
			// Gaps over 50 move in steps of 10, smaller ones by 1. For example, going from 0 to
			// 123, it steps 10 up to 80 (gap 43) and then counts by 1.
			if( m_AimNumber - m_CurrentNumber > 50 ) {
				m_CurrentNumber += 10;
			} else {
				m_CurrentNumber += 1;
			}
		} else if( m_AimNumber < m_CurrentNumber ) {
			if( m_CurrentNumber - m_AimNumber > 50 ) {
				m_CurrentNumber -= 10;
			} else {
				m_CurrentNumber -= 1;
			}
		}
		int number = m_CurrentNumber;


		// 必要な桁数を計算
		int tmp = number;
		int col = 0;
		// Counts decimal digits. Zero counts as 1, and the count is capped at the object count, so
		// with three objects any larger value is shown as 999.
		while(tmp > 0) {
			col++;
			tmp = tmp / 10;
			if( tmp <= 0 ) break;
		}
		if( col <= 0 ) {
			col = 1;
		}
		if( col > m_NumObjects.Count ) {
			col = m_NumObjects.Count;
		}

		// オーバーフローチェック
		int max = (int)Mathf.Pow(10f, col);
		if( number >= max ) {
			number = max - 1;
		}

		// 各桁の数字をバッファに格納
		List<int> colNum = new List<int>();
		int digit = 1;
		// Digits are stored least significant first: 42 gives [2,4], which is then padded with -1
		// to the object count, giving [2,4,-1].
		while( number > 0 ) {
			int lower = number % 10;
			number  = ( number - lower ) / 10;
			colNum.Add(lower);
			digit++;
		}
		if( colNum.Count == 0 ) {
			colNum.Add(0);
		}

		// 元桁数から最大桁数まで -1 を入れておく
		int colSource = colNum.Count;
		while(colNum.Count < m_NumObjects.Count) {
			colNum.Add(-1);
		}

		// 数値に応じた数字イメージを表示
		for( int i=0 ; i < m_NumObjects.Count ; i++ ) {
			int val = colNum[i];
			// Slot 0 is always shown, so zero appears as "0"; slots padded with -1 are hidden.
			if( (val >= 0) || (i == 0) ) {
				m_NumObjects[i].SetActive(m_IsVisible);
				m_ChangeSpriteFunction( i, val );
			} else {
				m_NumObjects[i].SetActive(false);
			}
		}

		// センタリング処理
		if( m_Align == Align.Center ) {
			int col2 = m_NumObjects.Count;
			bool is_even = ( ( col2 & 0x01 ) == 0x00 );
			float half_ofs = m_CenteringOffset * 0.5f;

			// 最大位置を中央からオフセット
			float ofs = half_ofs * ( colSource - 1 );
			// Starts half a spacing times (digits − 1) before the centre and places each visible
			// digit one spacing further. With spacing 20 and two digits, they land at centre −10
			// and centre +10.
			var pos = m_Center;
			pos.x -= ofs;

			ofs = half_ofs;

			// センタリングに従って再配置
			for( int i=0 ; i < m_NumObjects.Count ; i++ ) {
				// Hidden slots are skipped, so the visible digits stay evenly spaced.
				if( ! m_NumObjects[i].activeSelf ) continue;
				m_NumObjects[i].transform.SetLocalPosition( pos.x, pos.y, pos.z );
				pos.x += m_CenteringOffset;
			}
		}
	}
	void ListupSprite() {
		m_Sprites.Clear();
		switch( m_Target ) {
		case Target.Sprite:
			for( int i=0 ; i < m_NumObjects.Count ; i++ ) {
				var spriteRend = m_NumObjects[i].GetComponent<SpriteRenderer>();
				var sprite = spriteRend.sprite;
				m_Sprites.Add( sprite );
			}
			break;
		case Target.UIImage:
			for( int i=0 ; i < m_NumObjects.Count ; i++ ) {
				var image = m_NumObjects[i].GetComponent<UnityEngine.UI.Image>();
				var sprite = image.sprite;
				m_Sprites.Add( sprite );
			}
			break;
		}
	}

	void change_sprite(int idx, int _val) {
		m_NumObjects[idx].GetComponent<SpriteRenderer>().sprite = m_MyRes.sprites[_val];
	}
	void change_ui_image(int idx, int _val) {
		m_NumObjects[idx].GetComponent<UnityEngine.UI.Image>().sprite = m_MyRes.sprites[_val];
	}
	void change_ui_text(int idx, int _val) {
		m_NumObjects[idx].GetComponent<UnityEngine.UI.Text>().text = _val.ToString();
	}

	/// <summary>
	/// Values outside 0..m_MaxNumber are clamped. Setting the interval makes the next Update take a
	/// step at once.
	/// </summary>
	public void Set(int val, bool imm=false) {
		// 即時反映
		if( imm ) {
			SetImm(val);
		} else {
			m_AimNumber = val;

			// 最大値補正
			if( m_AimNumber > m_MaxNumber ) {
				m_AimNumber = m_MaxNumber;
			}

			// 最小値補正
			if( m_AimNumber < 0 ) {
				m_AimNumber = 0;
			}

			// 次のフレームで更新されるように待ち時間を詰める
			update_interval = 0.033f;
		}
	}

	/// <summary>
	/// Sets the current and target values together and forces a redraw, since without force
	/// _UpdateNumber would return early because they are equal.
	/// </summary>
	void SetImm(int val) {
		// 最大値補正
		if( val > m_MaxNumber ) {
			val = m_MaxNumber;
		}

		// 最小値補正
		if( val < 0 ) {
			val = 0;
		}

		m_AimNumber = m_CurrentNumber = val;

		_UpdateNumber(true);
	}

	public void SetVisible(bool visible) {
		if( m_IsVisible == visible ) {
			return;
		}

		for( int n=0 ; n < m_NumObjects.Count ; n++ ) {
			m_NumObjects[n].SetActive(visible);
		}

		m_IsVisible = visible;
	}
}
