/*
 * Holds the static avatar catalogue and the sound sets tied to each avatar's weight class. SE
 * wraps one named sound with random volume and pitch ranges and keeps the handle of the instance
 * it started. SEPlayer maps each SEType to a list of SE for running (looped) and for landing
 * (one-shot), and forwards Play, Stop and IsPlaying to every entry in the list. ItemList is filled
 * once in the static constructor, keyed by avatar id; Get and GetResourcePath4Stage look entries
 * up in it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarInfo : Singleton<AvatarInfo> {

	public enum SEType {
		Bicycle_Light = 0,
		Bicycle_Middle,
		Bicycle_Heavy,
		Engine_Light,
		Engine_Middle,
		Engine_Heavy,
	}
	/// <summary>
	/// Random.Range on floats can return either bound, so when min equals max (for example 0.6 and
	/// 0.6) the value is fixed.
	/// </summary>
	public class SE {
		#region Member Setting
		public string name = string.Empty;
		public bool loop = false;
		public float pitchMin = 1.0f;
		public float pitchMax = 1.0f;
		public float volMin = 1.0f;
		public float volMax = 1.0f;
		#endregion

		/// <summary>
		/// -1 means this SE has no started instance; Stop puts it back to -1.
		/// </summary>
		int handle = -1;
		public void Play( bool force_play=false ) {
			// Without force_play, a call on an SE that already holds a handle does not start a
			// second instance; it only picks a new volume and pitch for the existing one.
			if( handle < 0 || force_play ) {
				handle = Sound.player.Play(name, 1.0f, 1.0f, loop);
			}
			Sound.player.SetVolume(handle, Random.Range(volMin,volMax));
			Sound.player.SetPitch(handle, Random.Range(pitchMin,pitchMax));
		}
		public void Stop() {
			if( handle >= 0 ) {
				Sound.player.Stop(handle);
			}
			handle = -1;
		}
		public bool IsPlaying() {
			return Sound.player.IsPlaying(handle);
		}
	}
	public class SEPlayer {
		public enum SEKind {
			Running,
			Landing,
		}

		public void Play( SEType type, SEKind kind ) {
			var list = GetList(kind);
			if( list == null ) return;
			if( ! list.ContainsKey(type) ) return;
			// Landing sounds are restarted on every call so each landing is heard, while running
			// loops reuse the instance they already started.
			bool force_play = (kind==SEKind.Landing);
			foreach( var item in list[type] ) {
				item.Play(force_play);
			}
		}
		public void Stop( SEType type, SEKind kind ) {
			var list = GetList(kind);
			if( list == null ) return;
			if( ! list.ContainsKey(type) ) return;
			foreach( var item in list[type] ) {
				item.Stop();
			}
		}
		public bool IsPlaying( SEType type, SEKind kind ) {
			var list = GetList(kind);
			if( list == null ) return false;
			if( ! list.ContainsKey(type) ) return false;
			// Starts at true and ANDs each entry, so the result is true only when every SE in the
			// list reports playing.
			bool flg = true;
			foreach( var item in list[type] ) {
				flg &= item.IsPlaying();
			}
			return flg;
		}
		/// <summary>
		/// Any kind other than Running or Landing yields null, which Play and Stop treat as a no-op
		/// and IsPlaying as false.
		/// </summary>
		Dictionary<SEType,List<SE>> GetList( SEKind kind ) {
			switch( kind ) {
			case SEKind.Running:
				return m_RunSEList;
			case SEKind.Landing:
				return m_LandingSEList;
			default:
				return null;
			}
		}


		Dictionary<SEType,List<SE>> m_RunSEList = new Dictionary<SEType, List<SE>>();
		Dictionary<SEType,List<SE>> m_LandingSEList = new Dictionary<SEType, List<SE>>();
		/// <summary>
		/// Bicycle types layer two loops, the bicycle sound at volume 0.6 and the engine at 0.3,
		/// while engine types use one engine loop at 0.5. Pitch falls with weight: Light 1.2–1.5,
		/// Middle 1.0–1.2, Heavy 0.75–0.9.
		/// </summary>
		public SEPlayer() {
			m_RunSEList.Add( SEType.Bicycle_Light,
			                new List<SE>() {
				new SE() { name=BicycleSE, pitchMin=1.2f, pitchMax=1.5f, volMin=0.6f, volMax=0.6f, loop=true },
				new SE() { name=EngineSE,  pitchMin=1.2f, pitchMax=1.5f, volMin=0.3f, volMax=0.3f, loop=true },
			});
			m_RunSEList.Add( SEType.Bicycle_Middle,
			                new List<SE>() {
				new SE() { name=BicycleSE, pitchMin=1.0f, pitchMax=1.2f, volMin=0.6f, volMax=0.6f, loop=true },
				new SE() { name=EngineSE,  pitchMin=1.0f, pitchMax=1.2f, volMin=0.3f, volMax=0.3f, loop=true },
			});
			m_RunSEList.Add( SEType.Bicycle_Heavy,
			                new List<SE>() {
				new SE() { name=BicycleSE, pitchMin=0.75f, pitchMax=0.9f, volMin=0.6f, volMax=0.6f, loop=true },
				new SE() { name=EngineSE,  pitchMin=0.75f, pitchMax=0.9f, volMin=0.3f, volMax=0.3f, loop=true },
			});
			m_RunSEList.Add( SEType.Engine_Light,
			                new List<SE>() {
				new SE() { name=EngineSE, pitchMin=1.2f, pitchMax=1.5f, volMin=0.5f, volMax=0.5f, loop=true },
			});
			m_RunSEList.Add( SEType.Engine_Middle,
			                new List<SE>() {
				new SE() { name=EngineSE, pitchMin=1.0f, pitchMax=1.2f, volMin=0.5f, volMax=0.5f, loop=true },
			});
			m_RunSEList.Add( SEType.Engine_Heavy,
			                new List<SE>() {
				new SE() { name=EngineSE, pitchMin=0.75f, pitchMax=0.9f, volMin=0.5f, volMax=0.5f, loop=true },
			});


			// Landing entries keep the SE defaults of volume 1.0 and no loop; only the pitch band
			// changes, and it drops as the type gets heavier.
			m_LandingSEList.Add( SEType.Bicycle_Light,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=1.20f, pitchMax=1.35f },
			});
			m_LandingSEList.Add( SEType.Bicycle_Middle,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=1.00f, pitchMax=1.15f },
			});
			m_LandingSEList.Add( SEType.Bicycle_Heavy,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=0.80f, pitchMax=0.95f },
			});
			m_LandingSEList.Add( SEType.Engine_Light,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=1.10f, pitchMax=1.30f },
			});
			m_LandingSEList.Add( SEType.Engine_Middle,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=0.90f, pitchMax=1.10f },
			});
			m_LandingSEList.Add( SEType.Engine_Heavy,
			                new List<SE>() {
				new SE() { name=LandingSE, pitchMin=0.70f, pitchMax=0.90f },
			});
		}


		static string BicycleSE = "soundeffectlab_bicycle-run1";
		static string EngineSE  = "soundeffectlab_car-idling1";
		static string LandingSE = "soundarbour_landing1";
	}


	/// <summary>
	/// none and gem0 share the value 0, so they compare equal. The negative values stand for the
	/// two social-action entries rather than a gem amount.
	/// </summary>
	public enum Price {
		none = 0,
		gem0    = 0,
		gem300  = 300,
		gem500  = 500,
		gem1000 = 1000,
		gem2000 = 2000,
		gem3000 = 3000,
		gem4000 = 4000,
		gem5000 = 5000,
		gem6000 = 6000,
		gem7000 = 7000,
		gem8000 = 8000,
		gem9000 = 9000,
		gem9999 = 9999,
		facebookLike  = -1,
		twitterFollow = -2,
	}

	public class ItemData {
		public bool buyable = false;
		public int image_id = 0;
		public float graphicOffsetX = 0f;
		public SEType seType = SEType.Engine_Middle;
		public Price price = Price.gem300;
		/// <summary>
		/// Pads image_id to two digits, so id 3 gives "Journey_ROBO_03" and 10 gives
		/// "Journey_ROBO_10".
		/// </summary>
		public string sprite {
			get {
				return string.Format("Journey_ROBO_{0:00}", image_id);
			}
		}
		public string sprite4stg {
			get {
				return string.Format("Journey_ROBO_{0:00}", image_id); ;
			}
		}
	}

	public static readonly Dictionary<int,ItemData> ItemList;
	/// <summary>
	/// Keys are not contiguous and do not follow price order (id 50 sits between 0 and 1). Entries
	/// that set no seType, such as id 0, fall back to Engine_Middle. A repeated key would make Add
	/// throw and stop the type from initialising.
	/// </summary>
	static AvatarInfo() {
		var t = new Dictionary<int,ItemData>();
		t.Add( 0, new ItemData { buyable = true,  image_id = 0,  price=Price.none       });
		t.Add(50, new ItemData { buyable = true,  image_id = 2,  seType=SEType.Engine_Light,  price=Price.facebookLike, graphicOffsetX=-12f});
		t.Add( 1, new ItemData { buyable = true,  image_id = 3,  seType=SEType.Engine_Middle, price=Price.gem300  });
		t.Add( 2, new ItemData { buyable = true,  image_id = 8,  seType=SEType.Engine_Middle, price=Price.gem500  });
		t.Add( 3, new ItemData { buyable = true,  image_id = 7,  seType=SEType.Engine_Middle, price=Price.gem1000 });
		t.Add( 7, new ItemData { buyable = true,  image_id = 4,  seType=SEType.Bicycle_Middle,price=Price.gem2000 });
		t.Add( 4, new ItemData { buyable = true,  image_id = 5,  seType=SEType.Bicycle_Light, price=Price.gem3000, graphicOffsetX=-30f });
		t.Add( 5, new ItemData { buyable = true,  image_id = 1,  seType=SEType.Engine_Light, price=Price.gem4000 });
		t.Add( 6, new ItemData { buyable = true,  image_id = 9,  seType=SEType.Engine_Heavy, price=Price.gem5000 });
		t.Add( 8, new ItemData { buyable = true,  image_id = 10, seType=SEType.Bicycle_Heavy,price=Price.gem9999 });
		t.Add( 9, new ItemData { buyable = false, image_id = 6,  seType=SEType.Engine_Light, price=Price.none });
		ItemList = t;
	}

	/// <summary>
	/// Counts entries whose buyable is true; with the table above, that is 10 of the 11 entries,
	/// since only id 9 is excluded.
	/// </summary>
	public static int GetShopListCount() {
		int num = 0;
		foreach( var item in ItemList ) {
			if( item.Value.buyable ) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// An unknown id logs an error and returns the id 0 entry. The recursion ends only because id 0
	/// is in the table, so that key must stay.
	/// </summary>
	public static ItemData Get(int id) {
		ItemData val;
		if( ItemList.TryGetValue(id, out val) ) {
			return val;
		}
		Debug.LogError("AvatarInfo.Get("+id+"): not exists");
		return Get(0);
	}

	/// <summary>
	/// Unlike Get, an unknown id gives an empty string with no fallback; id 1 gives
	/// "Stage/PlayerShop/avatar/Journey_ROBO_03".
	/// </summary>
	public static string GetResourcePath4Stage(int id) {
		ItemData val;
		if( ItemList.TryGetValue(id, out val) ) {
			return "Stage/PlayerShop/avatar/"+val.sprite4stg;
		}
		return string.Empty;
	}
}
