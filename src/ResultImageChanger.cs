/*
 * Swaps the sprites on the result screen's line, window and button images for the variant of the
 * current game time zone. Start loads one sprite set per time zone from Resources into m_IconRes,
 * keyed by sprite name, then gathers seven Images by hierarchy path and drops any not found.
 * SetSprite replaces each image's sprite with the same-named sprite of the chosen zone, leaving
 * images whose sprite name has no match unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultImageChanger : MonoBehaviour
{
	private	List<Image>								m_TargetButtonList = new List<Image>();
	private	Dictionary<UserData.GameTimeZone, Dictionary<string, Sprite>>	m_IconRes = new Dictionary<UserData.GameTimeZone, Dictionary<string, Sprite>>();

	internal Image uiImageSprite(string hierarchy_name)
	{
		// GameObject.Find returns only active objects, so an inactive target logs an error and is
		// skipped.
		var go = GameObject.Find(hierarchy_name);
		if (go == null)
		{
			Debug.LogError( hierarchy_name + ": obj - not exists.");
			return null;
		}

		var img = go.GetComponent<Image>();
		if (img == null)
		{
			Debug.LogError( hierarchy_name + ": img - not exists.");
			return null;
		}
		return img;
	}

	internal void SetupIconResource( UserData.GameTimeZone timezone, string path )
	{
		var	images_dic = new Dictionary<string, Sprite>();
		Sprite[] sprites = Resources.LoadAll<Sprite>( path );
		foreach(var sp in sprites)
		{
			// Add throws if two sprites under the path share a name, and a second call for the
			// same zone throws as well.
			images_dic.Add( sp.name, sp );
		}
		m_IconRes.Add( timezone, images_dic );
		images_dic = null;
		sprites = null;
	}

	void Start()
	{
		SetupIconResource( UserData.GameTimeZone.Morning,	"Common/icon_morn" );
		SetupIconResource( UserData.GameTimeZone.Day,		"Common/icon_day" );
		SetupIconResource( UserData.GameTimeZone.Evening,	"Common/icon_evening" );
		SetupIconResource( UserData.GameTimeZone.Night,	"Common/icon_night" );

		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/PlayerUI/line" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/PlayerUI/ResultWindow" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/buttons/RetryButton" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/buttons/ShareButton" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/buttons_HighScore/RetryButton" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/buttons_HighScore/FavoriteButton" ) );
		m_TargetButtonList.Add( uiImageSprite( "ResultScene/CanvasMain/ButtonRoot/buttons_HighScore/ShareButton" ) );
		m_TargetButtonList.RemoveAll( sp => (sp == null) );

		SetSprite( SingletonMono<UserData>.I().GetGameTimeZone() );
	}

	private void Update()
	{
	}

	private void SetSprite(UserData.GameTimeZone timezone)
	{
		for (int i = 0; i < m_TargetButtonList.Count; i++)
		{
			string spritename = m_TargetButtonList[i].sprite.name;
			// Indexing throws if SetupIconResource never loaded this zone.
			if (m_IconRes[ timezone ].ContainsKey(spritename))
			{
				m_TargetButtonList[i].sprite = m_IconRes[ timezone ][ spritename ];
			}
		}
	}
}
