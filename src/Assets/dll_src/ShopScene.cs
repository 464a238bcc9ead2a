/*
 * Builds and runs a horizontally scrolling shop whose pages are three repair-kit entries followed
 * by every buyable avatar. Start creates the items, lays them out, and records each one in two
 * dictionaries keyed by id: negative constants for kits and AvatarInfo keys for avatars. Each
 * frame, Update scales items by their distance from the centre and UpdateBuyButton enables only
 * the centred item. Kits can be bought with gems or through PurchaseMgr after a confirmation
 * dialog. Avatars are unlocked with gems or a social action. A rewarded video grants 50 gems.
 * Modal flows switch off the canvas raycaster and switch it back on when they finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;


public class ShopScene : MonoBehaviour
{
	/// <summary>
	/// Deactivated at the end of Start, so the shop stays hidden until something outside this class
	/// activates it.
	/// </summary>
	[SerializeField] GameObject m_SceneRoot;
	/// <summary>
	/// Root of the watch-video earn button; its position is where the 50-gem burst starts, and it
	/// is hidden when no supported ad service is available.
	/// </summary>
	[SerializeField] GameObject m_EarnRoot;
	/// <summary>
	/// Found by hierarchy path in Start; its GemCounter shows the balance and plays the gem burst.
	/// </summary>
	GameObject m_GemCounter;
	
	[SerializeField] GameObject m_ItemPosBase;
	/// <summary>
	/// Snap scroller; its page index drives which item is interactable and which avatar page is
	/// shown on open.
	/// </summary>
	[SerializeField] ScrollSnapSelector m_ScrollView;
	/// <summary>
	/// Parent of every created item; Start sets its width to the laid-out length.
	/// </summary>
	[SerializeField] RectTransform m_ContentObject;

	TitleScene m_Title;
	VideoAdsDispatcher m_VideoAds;
	Camera m_UICamera;
	/// <summary>
	/// Set only at the end of Start. OnEnable can run before Start, so this guards the refresh
	/// until the items exist.
	/// </summary>
	bool isStartAtOnce = false;
	/// <summary>
	/// Together with the interval, a countdown that Update runs before showing the earn button.
	/// </summary>
	bool reqAdsIconOnOpen = false;
	float reqAdsIconInterval = 0.0f;

	/// <summary>
	/// Set when OnBuy sends the player to a social action; OnApplicationPause plays the pending
	/// sound on resume and clears it.
	/// </summary>
	bool se_request = false;

	/// <summary>
	/// Lock sprites for avatars whose price is not a gem amount; the entry for Price.none is the
	/// fallback.
	/// </summary>
	private Dictionary<AvatarInfo.Price, Sprite> m_LockIcon = new Dictionary<AvatarInfo.Price, Sprite>();
	/// <summary>
	/// Item root objects by id. SetItemInteractable and UpdateAvatarUI branch on the sign of the
	/// id, so kit ids must stay negative.
	/// </summary>
	private Dictionary<int, GameObject> m_ItemList = new Dictionary<int, GameObject>();
	/// <summary>
	/// The "scaler" child of each item, resized by Update and OnEnable.
	/// </summary>
	private Dictionary<int, GameObject> m_ItemScaler = new Dictionary<int, GameObject>();
	/// <summary>
	/// Page index seen on the previous frame; a difference from the scroller's current index means
	/// the page changed.
	/// </summary>
	private int m_PrevIndex = -1;

	// Buy Repair Kit.
	private const int RepairKits1_ID = -100;
	/// <summary>
	/// Kit ids are negative so they are kept apart from avatar entries in the shared dictionaries.
	/// </summary>
	private const int RepairKits3_ID = -110;
	private const int RepairKits15_ID = -120;
	/// <summary>
	/// Gem costs checked both when enabling the gem buttons and again when buying.
	/// </summary>
	private const int RepairKits1_GemPrice = 2000;
	private const int RepairKits3_GemPrice = 6000;
	private const int RepairKits15_GemPrice = 24000;
	/// <summary>
	/// Kits occupy pages 0 to 2, so the first avatar is page 3.
	/// </summary>
	private const int KITS_NUM = 3;

	/// <summary>
	/// Used as the horizontal step for every item, kits and avatars alike; with the -32 margin in
	/// Start, item centres are 224 apart.
	/// </summary>
	private const float ShopItemSize_Kit = 256;
	
	private Dictionary<int, Sprite> m_RepairKitSprite = new Dictionary<int, Sprite>();
	
	/// <summary>
	/// Minimum scale of off-centre items, 0.4.
	/// </summary>
	private float unselectScale = 160.0f / 400.0f;
	/// <summary>
	/// Distance in world x from the origin at which an item reaches the minimum scale.
	/// </summary>
	private float unselectDistance = 192;


	/// <summary>
	/// Runs after a video ends. On success it reloads the save, adds 50 gems, records the ad use
	/// and saves. It then hides the earn button, rebuilds the dispatcher with a 3 s delay before
	/// the button returns, plays the burst, and re-enables the centred item so its gem button
	/// reflects the new balance. The raycaster is restored in every case, undoing OnAdsToGem.
	/// </summary>
	void OnVideoAdsEnd( bool success ) 
	{
		if( success ){
			SingletonMono<UserData>.I().Load();
			SingletonMono<UserData>.I().AddUserGem(50);
			SingletonMono<UserData>.I().UpdateShopAdsToGemAuthCount();
			SingletonMono<UserData>.I().Save();

			SetAdsToGemEnable(false);
			UpdateVideoAdsInfo(3.0f);
			
			StartGemCounter(50, m_EarnRoot.transform.position);

			ShopItem item = m_ScrollView.currentIndexObject;
			if( item != null ){
				int item_id = item.id;
				SetItemInteractable(item_id, true);
			}
		}
		UISupport.SetCanvasRaycasterEnable(true);
	}

	
	/// <summary>
	/// Sorts sprites from one sheet into kit images and lock icons by name, ignoring other names.
	/// Add throws if a name appears twice. Start and the lock fallback will throw if a needed
	/// sprite is absent.
	/// </summary>
	void Awake()
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>("Common/continue3");
		foreach( var sprite in sprites ){
			switch( sprite.name ){
			case "shop_kit1":
				m_RepairKitSprite.Add( RepairKits1_ID, sprite );
				break;
			case "shop_kit3":
				m_RepairKitSprite.Add( RepairKits3_ID, sprite );
				break;
			case "shop_kit15":
				m_RepairKitSprite.Add( RepairKits15_ID, sprite );
				break;
				
			case "shop_lockFB":
				m_LockIcon.Add(AvatarInfo.Price.facebookLike, sprite);
				break;
			case "shop_lock_error":
				m_LockIcon.Add(AvatarInfo.Price.none, sprite);
				break;
			}
		}
	}
	
	/// <summary>
	/// Called on each reopen to refresh money prices; the 1-kit entry has no product, so _SetPrice
	/// returns for it.
	/// </summary>
	void UpdateIAPPrice()
	{
		_SetPrice(RepairKits1_ID);
		_SetPrice(RepairKits3_ID);
		_SetPrice(RepairKits15_ID);
	}
	
	/// <summary>
	/// Maps a kit id to its product and rewrites the money label and click handler. When the
	/// metadata or price string is missing, it leaves the label set in Start unchanged.
	/// </summary>
	void _SetPrice( int repair_kit_id )
	{
		PurchaseMgr.ItemName nItemName;
		switch (repair_kit_id) {
		case RepairKits1_ID:
			return;
		case RepairKits3_ID:
			nItemName = PurchaseMgr.ItemName.ContinueKit3;
			break;
		case RepairKits15_ID:
			nItemName = PurchaseMgr.ItemName.ContinueKit15;
			break;
		default:
			return;
		}
		

		ProductMetadata product = null;
		product = SingletonMono<PurchaseMgr>.I().GetProductData ( nItemName );

		string moneyPrice = null;
		if (product != null) {
			moneyPrice = product.localizedPriceString;
			Debug.Log("moneyPrice: " + moneyPrice);
		}

		if( !string.IsNullOrEmpty( moneyPrice ) ) {
			var kits_button = m_ItemList[repair_kit_id].gameObject;
			var scaler = kits_button.transform.FindChild("scaler").gameObject;
			var byMoney = scaler.transform.Find ("byMoney");
			var byMoney_go = byMoney.gameObject;
			var byMoney_price_go = byMoney_go.transform.Find ("Price").gameObject;
			var price_text = byMoney_price_go.GetComponent<UnityEngine.UI.Text>();
			price_text.text = moneyPrice;
			
			int tmpid = repair_kit_id;
			// The id is copied into a local so the lambda captures a fixed value.
			UnityAction callBack = () => { OnBuyKits_Purchase(tmpid); };
			
			// Clearing first keeps repeated OnEnable calls from stacking purchase handlers.
			byMoney_go.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
			byMoney_go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(callBack);
			
			// The money button is enabled only when the device reports some network reachability.
			byMoney_go.GetComponent<UnityEngine.UI.Button>().interactable = ( !(                                     Application.internetReachability == NetworkReachability.NotReachable)  );
		}
	}


	/// <summary>
	/// Nudges the scroller down for a few aspect ratios, matched within 0.01. For example, 1024x768
	/// gives 1.3333, which matches 4:3 and moves it down 5; 16:9 (1.78) matches none and leaves it
	/// unchanged. The shift adds to the current position, and Start calls this once.
	/// </summary>
	void AdjustScrollViewPosition()
	{
		float rateX = (float)Screen.width / Screen.height;
		
		// 4:3
		const float INTERVAL = 1.0f / 100.0f;
		
		const float BASE_DISTANCE__4_3  = 1.3333334f;
		const float BASE_DISTANCE__11_9 = 1.5f;
		const float BASE_DISTANCE__5_3  = 1.6f;
		if( Mathf.Abs( rateX - BASE_DISTANCE__4_3 ) < INTERVAL ){
			// 4:3
			m_ScrollView.transform.AddLocalPositionY( -5.0f );
		}
		else if( Mathf.Abs( rateX - BASE_DISTANCE__11_9 ) < INTERVAL ){
			// 11:9
			m_ScrollView.transform.AddLocalPositionY( -3.0f );
		}
		else if( Mathf.Abs( rateX - BASE_DISTANCE__5_3 ) < INTERVAL ){
			// 5:3
			m_ScrollView.transform.AddLocalPositionY( -2.0f );
		}
	}

	
	void Start ()
	{
		// These lookups rely on objects with these exact names and paths existing; a missing one
		// throws here.
		m_UICamera = GameObject.Find("UICamera").GetComponent<Camera>();
		m_PrevIndex = m_ScrollView.hIndex;
		m_GemCounter = GameObject.Find("TitleScene/Canvas/Game_UI/UserGemRoot/UserGemPoint");

		var prefab = Resources.Load<GameObject>("PlayerShop/shopitem");

		// Repair Kit prefabs.
		var prefab1 = Resources.Load<GameObject>("PlayerShop/RepairKit1");
		var prefab3 = Resources.Load<GameObject>("PlayerShop/RepairKit3");
		var prefab15 = Resources.Load<GameObject>("PlayerShop/RepairKit15");

		var sprites = Resources.LoadAll<Sprite>("Stage/Player/Journey_ROBO01");

		var title_obj = GameObject.Find("TitleScene_Script");
		m_Title = title_obj.GetComponent<TitleScene>();

		
		AdjustScrollViewPosition();

		// _LENGTH is the span between the first and last item centres. For example, 3 kits plus a
		// shop count of 5 gives 7 * 224 = 1568, so the first item starts at x = -784, and each
		// created item advances pos by 224.
		float _margin = -32;
		float _LENGTH = (float)(KITS_NUM + AvatarInfo.GetShopListCount() - 1) * (ShopItemSize_Kit + _margin);
		Vector2 pos = new Vector2(0, 0);
		pos.x -= _LENGTH * 0.5f;

		// Buy Repair Kit
		PurchaseMgr iap_mgr = SingletonMono<PurchaseMgr>.I();
		int[] item_ids = new int[]{ RepairKits1_ID, RepairKits3_ID, RepairKits15_ID };
		int[] item_gem_prices = new int[]{ RepairKits1_GemPrice, RepairKits3_GemPrice, RepairKits15_GemPrice };
		GameObject[] kit_prefabs = new GameObject[]{ prefab1, prefab3, prefab15 };
		// The 1-kit entry uses Unknown because it is sold only for gems.
		PurchaseMgr.ItemName[] itemnames = new PurchaseMgr.ItemName[]{ PurchaseMgr.ItemName.Unknown, PurchaseMgr.ItemName.ContinueKit3, PurchaseMgr.ItemName.ContinueKit15 };
		for( int kit_index=0; kit_index<KITS_NUM; ++kit_index ){
			GameObject obj = null;
			int price = 0;
			// Placeholder shown when online but no metadata is returned; "----" replaces it when
			// offline.
			var _BEFORE_PRICE = "Purcase";
			var item_id = -1;
			ProductMetadata product = null;

			item_id = item_ids[kit_index];
			obj = GameObject.Instantiate(kit_prefabs[kit_index]);
			// Check if the internet is available.
			if( Application.internetReachability == NetworkReachability.NotReachable ) {
				_BEFORE_PRICE = "----";
			} else {
				product = iap_mgr.GetProductData( itemnames[kit_index] );
				if( product != null ){
					_BEFORE_PRICE = product.localizedPriceString;
				}
			}

			price = item_gem_prices[kit_index];

			obj.transform.SetParent(m_ContentObject, false);
			obj.transform.SetLocalPosition(0,0,0);
			
			var js = obj.GetComponent<ShopItem>();
			js.id = item_id;
			// Add throws on a duplicate id.
			m_ItemList.Add(item_id, obj);
			
			var scaler = obj.transform.FindChild("scaler").gameObject;
			var image = scaler.transform.Find("image").GetComponent<Image>();
			// Throws if Awake found no sprite for this kit.
			Sprite sp = m_RepairKitSprite[item_id];
			image.sprite = sp;

			RectTransform rt = obj.GetComponent<RectTransform>();
			rt.anchoredPosition = pos;
			pos.x += ShopItemSize_Kit + _margin;
			m_ItemScaler.Add(item_id, scaler);

			int tmpid = item_id;

			{
				var byGem = scaler.transform.Find("byGem").gameObject;
				var price_go = byGem.transform.Find("FixValue").gameObject;

				// Gem price.
				var price_text = price_go.GetComponent<UnityEngine.UI.Text>();
				price_text.text = price.ToString();
				UnityAction callBack = () => { OnBuyKits_Gem(tmpid); };
				byGem.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(callBack);
				byGem.GetComponent<UnityEngine.UI.Button>().interactable = true;
			}
			
			// IAP price.
			{
				// A kit prefab without a byMoney child is sold for gems only.
				var byMoney = scaler.transform.Find("byMoney");
				if( byMoney != null ) {
					var byMoney_go = byMoney.gameObject;
					var byMoney_price_go = byMoney_go.transform.Find("Price").gameObject;
					
					var price_text = byMoney_price_go.GetComponent<UnityEngine.UI.Text>();
					price_text.text = _BEFORE_PRICE;
					UnityAction callBack = () => { OnBuyKits_Purchase(tmpid); };
					byMoney_go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(callBack);
					byMoney_go.GetComponent<UnityEngine.UI.Button>().interactable = ( !(                                     Application.internetReachability == NetworkReachability.NotReachable)  );
				}
			}

			// Every kit starts disabled; only the centred item is enabled later.
			SetItemInteractable( item_id, false );
		}
		
		
		// Walks AvatarInfo.ItemList in its own order, skipping non-buyable entries;
		// GetIndexFromAvatarId relies on this same order to find pages.
		foreach (var kv in AvatarInfo.ItemList){
			
			var index = kv.Key;
			var item = kv.Value;
			
			if(!item.buyable) continue;
			
			var obj = GameObject.Instantiate(prefab);
			
			obj.transform.SetParent(m_ContentObject, false);
			
			obj.transform.SetLocalPosition(0,0,0);
			
			var js = obj.GetComponent<ShopItem>();
			js.id = index;
			m_ItemList.Add(index, obj);
			
			// Shop item sprite.
			
			var scaler = obj.transform.FindChild("scaler").gameObject;
			var image = scaler.transform.Find("image").GetComponent<Image>();
			float now_height = image.GetComponent<RectTransform>().sizeDelta.y;
			bool hit_image = false;
			foreach( var sprite in sprites ){
				if( sprite.name == item.sprite ) {
					hit_image = true;
					image.sprite = sprite;
					image.material = Resources.Load<Material>( "Stage/player/CharaMask" );
					// Fits the sprite to the image's existing height while keeping its aspect. For
					// example, a height of 200 and a 2x4-unit sprite give a scale of 50 and a size
					// of 100x200.
					float new_scale = now_height / sprite.bounds.size.y;
					image.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2( sprite.bounds.size.x * new_scale, sprite.bounds.size.y * new_scale );
				}
			}
			// With no matching sprite, the image keeps the prefab's sprite and an error is logged.
			if( !hit_image ){
				Debug.LogError( "hit_image:" + hit_image );
			}
			
			SetItemInteractable( js.id, false );
		
		
			// Lock icon.
			var lock_icon = scaler.transform.Find("lock").gameObject;
			if( SingletonMono<UserData>.I().IsAvatarUlocked(index) ){// if unlock
				lock_icon.SetActive(false);
			} else {// if lock
				// A non-negative price is a gem cost shown as digits. A negative price is a
				// special unlock shown by icon, falling back to the none icon.
				var gem_price = (int)item.price;
				if( gem_price >= 0 ) {
					lock_icon.GetComponent<NumImgCtrl>().Set( gem_price );
				} else {
					lock_icon.GetComponent<NumImgCtrl>().SetVisible( false );
					if( m_LockIcon.ContainsKey(item.price) ){
						lock_icon.GetComponent<UnityEngine.UI.Image>().sprite = m_LockIcon[item.price];
					} else {
						lock_icon.GetComponent<UnityEngine.UI.Image>().sprite = m_LockIcon[AvatarInfo.Price.none];
					}
				}
			}
			
			// You icon.
			if(SingletonMono<UserData>.I().avatarId != index) {
				var you_icon = scaler.transform.Find("you").gameObject;
				you_icon.SetActive(false);
			}

			
			RectTransform rt = obj.GetComponent<RectTransform>();
			rt.anchoredPosition = pos;
			pos.x += ShopItemSize_Kit + _margin;
			m_ItemScaler.Add(index, scaler);
			
			int tmpid = index;
			UnityAction callBack = () => { OnBuy(tmpid); };
			// The first Button found under the item gets the buy handler.
			obj.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(callBack);
		}

		// コンテンツのサイズ指定
		Vector2 cs = m_ContentObject.sizeDelta;
		// The content width equals the centre-to-centre span, not including item widths.
		cs.x = _LENGTH;
		m_ContentObject.sizeDelta = cs;

		// 初期状態のアイテム設定
		UpdateAvatarUI(SingletonMono<UserData>.I().avatarId);

		// Opens on the equipped avatar's page. The page count includes the kit entries because
		// they are children of the content object too.
		m_ScrollView.hIndex = GetIndexFromAvatarId( SingletonMono<UserData>.I().avatarId );
		m_ScrollView.horizontalPages = m_ContentObject.childCount;

		UpdatePriceUI( SingletonMono<UserData>.I().avatarId );
		SetItemInteractable( SingletonMono<UserData>.I().avatarId, true );		

		// The view is reset while still active, then the shop root is hidden.
		m_ScrollView.ResetView();
		m_SceneRoot.SetActive(false);
		isStartAtOnce = true;
	}


	/// <summary>
	/// Finds the equipped avatar's page. It reads the avatar id from UserData, counts buyable
	/// entries before it in ItemList order, and adds KITS_NUM. For example, if it is the third
	/// buyable entry, the page is 2 + 3 = 5. If it is not found, page 3, the first avatar, is
	/// returned.
	/// </summary>
	private int GetIndexFromAvatarId( int avatarId )
	{
		int index = 0;
		foreach( var kv in AvatarInfo.ItemList ) {
			if( kv.Key == SingletonMono<UserData>.I().avatarId ) {
				return index + KITS_NUM;// 装備アイテムのインデックスは0～2だから、それに合わせる。
			}
			if( kv.Value.buyable ) ++index;
		}
		return KITS_NUM;
	}

	
	/// <summary>
	/// Each reopen after Start recreates the ad dispatcher with no delay and jumps to the equipped
	/// avatar's page. The old page is disabled and the current avatar enabled. Scales snap to 1 for
	/// the equipped item and 0.4 for the others before Update animates them, and money prices are
	/// reloaded.
	/// </summary>
	void OnEnable()
	{
		UpdateVideoAdsInfo(0.0f);
		if(isStartAtOnce){

			var prev_avatarId = SingletonMono<UserData>.I().avatarId;

			// The old page is kept so its item can be disabled below; otherwise it would stay
			// interactable after the jump.
			m_PrevIndex = m_ScrollView.hIndex;
			m_ScrollView.hIndex = GetIndexFromAvatarId( SingletonMono<UserData>.I().avatarId );
			
			UpdateAvatarUI(prev_avatarId);

			UpdatePriceUI( SingletonMono<UserData>.I().avatarId );

			var prevItem = m_ScrollView.GetContentsObjectByIndex(m_PrevIndex);
			if( prevItem != null ){
				SetItemInteractable(prevItem.id, false);
			}
			SetItemInteractable( SingletonMono<UserData>.I().avatarId, true );
			
			m_ScrollView.ResetView();


			foreach (var kv in m_ItemList){
				GameObject _scaler;
				if(!m_ItemScaler.TryGetValue(kv.Key, out _scaler))  continue;
				float new_scl = 1;
				if( SingletonMono<UserData>.I().avatarId == kv.Key ) {
					new_scl = 1;
				} else {
					new_scl = unselectScale;
				}
				RectTransform rt = _scaler.GetComponent<RectTransform>();
				rt.SetLocalScale( new_scl, new_scl, 1.0f );
			}
			
			UpdateIAPPrice ();
		}
	}

	
	/// <summary>
	/// Builds a new dispatcher from the ad-reward permission check. For AdColony or UnityAds, it
	/// hooks the finish callback and schedules the earn button after the interval; for any other
	/// type, it hides the button.
	/// </summary>
	void UpdateVideoAdsInfo( float interval )
	{
		m_VideoAds = new VideoAdsDispatcher( SingletonMono<UserData>.I().CheckAuth_ShopAdsToGem() );
		switch(m_VideoAds.adsServiceType){
		case VideoAdsDispatcher.AdsServiceType.AdColony:
		case VideoAdsDispatcher.AdsServiceType.UnityAds:
			m_VideoAds.onVideoFinish = OnVideoAdsEnd;
			reqAdsIconOnOpen = true;
			break;
		default:
			m_EarnRoot.SetActive(false);
			reqAdsIconOnOpen = false;
			break;
		}
		reqAdsIconInterval = interval;
	}
	
	/// <summary>
	/// Runs the earn-button countdown. While the shop is active, it rescales items within -20% to
	/// 120% of the viewport width by distance from world x = 0. For example, distance 0 gives 1, 96
	/// gives 0.5 * 0.6 + 0.4 = 0.7, and 192 or more gives 0.4.
	/// </summary>
	void Update ()
	{
		if(reqAdsIconOnOpen){
			reqAdsIconInterval -= Time.deltaTime;
			if(reqAdsIconInterval <= 0.0f){
				SetAdsToGemEnable(true);
				reqAdsIconOnOpen = false;
			}
		}
		
		
		if( m_Title.isShopActive ){
			float center_x = Screen.width * 0.5f;
			
			foreach (var kv in m_ItemList){
				GameObject _scaler;
				if(!m_ItemScaler.TryGetValue(kv.Key, out _scaler))  continue;
				
				RectTransform rt = _scaler.GetComponent<RectTransform>();
				Vector2 widhPos = (Vector2)m_UICamera.WorldToViewportPoint(rt.position);
				
				// -20% < x < 120%
				if( widhPos.x < -0.2f || 1.2f < widhPos.x ){
					continue;
				}
				
				float dist = Mathf.Abs(rt.position.x);
				float d = (unselectDistance - dist) / unselectDistance;
				float new_scl = Mathf.Max(0.0f, d) * (1.0f - unselectScale) + unselectScale;
				rt.SetLocalScale( new_scl, new_scl, 1.0f );
			}
		}
		
		// Runs every frame, shop active or not, so page changes are always tracked.
		UpdateBuyButton();
	}
	
	
	/// <summary>
	/// When the centred page differs from last frame, it plays a sound, disables the previous item
	/// and enables the new one. m_PrevIndex is updated every frame regardless.
	/// </summary>
	void UpdateBuyButton( bool se_play = true )
	{
		if(m_PrevIndex != m_ScrollView.currentIndex){
			if( se_play ) {
				Sound.player.Play("kurage_button72", 1.0f, 1.0f, false, 0, 0);
			}

			var prevItem = m_ScrollView.GetContentsObjectByIndex(m_PrevIndex);
			if( prevItem != null ){
				var item_id = prevItem.id;
				SetItemInteractable(item_id, false);
			}
			
			var item = m_ScrollView.currentIndexObject;
			if( item != null ){
				int item_id = item.id;
				UpdatePriceUI( item_id );
			}
		}
		
		m_PrevIndex = m_ScrollView.currentIndex;
	}
	
	/// <summary>
	/// Negative ids, meaning kits, have no lock or "you" icon and are skipped. For avatars it reads
	/// unlock and equip state straight from the saved data.
	/// </summary>
	void UpdateAvatarUI(int item_id)
	{
		if( item_id >= 0 ) {
			var unlocked = UserData.savedata.avatar_unlocked[item_id];
			var youIcon = UserData.savedata.avatar_id == item_id;
			
			GameObject scaler = m_ItemScaler[item_id];
			scaler.transform.Find("lock").gameObject.SetActive( !unlocked );
			scaler.transform.Find("you").gameObject.SetActive( youIcon );
		}
	}
	
	/// <summary>
	/// Always enables the item; the real gating is inside SetItemInteractable.
	/// </summary>
	void UpdatePriceUI( int item_id)
	{
		bool enable = false;

		enable = true;
		SetItemInteractable( item_id, enable );
	}
	
	/// <summary>
	/// For an avatar, toggles its first Button. For a kit, the image button follows enable, the gem
	/// button also needs enough gems, and the money button also needs reachability. For example,
	/// with 5000 gems the 1-kit gem button is enabled and the 3-kit one (6000) is not; an unknown
	/// kit id falls back to a 999999 cost.
	/// </summary>
	void SetItemInteractable(int item_id, bool enable) {
		if( item_id >= 0 ) {
			GameObject item = m_ItemList[item_id];
			var button = item.GetComponentInChildren<UnityEngine.UI.Button>();
			button.interactable = enable;
		} else {
			GameObject item = m_ItemScaler[item_id];
			GameObject image_go = item.transform.Find("image").gameObject;
			// image.
			var buy_button = image_go.GetComponent<UnityEngine.UI.Button>();
			buy_button.interactable = enable;
			
			// byGem.
			uint need_gem;
			need_gem = 999999;
			if( item_id == RepairKits1_ID ) {
				need_gem = RepairKits1_GemPrice;
			} else	if( item_id == RepairKits3_ID ) {
				need_gem = RepairKits3_GemPrice;
			} else	if( item_id == RepairKits15_ID ) {
				need_gem = RepairKits15_GemPrice;
			}

			var byGem = item.transform.Find("byGem").gameObject;
			if( byGem != null ) {
				var byGem_goj = byGem.GetComponent<UnityEngine.UI.Button>();
				var gem_count = SingletonMono<UserData>.I().GetUserGemCount();
				var gem_enough = gem_count >= need_gem;
				byGem_goj.interactable = enable && gem_enough;
			}

			// byMoney.
			var byMoney = item.transform.Find("byMoney");
			if( byMoney != null ) {
				var byMoney_goj = byMoney.gameObject.GetComponent<UnityEngine.UI.Button>();
				var can_buy = !( Application.internetReachability == NetworkReachability.NotReachable );
				byMoney_goj.interactable = enable && can_buy;
			}
		}
	}

	/// <summary>
	/// Enabling activates the root before playing the light-on state so the Animator can run.
	/// Disabling plays the off state but leaves the root active.
	/// </summary>
	void SetAdsToGemEnable( bool enable )
	{
		if(enable){
			m_EarnRoot.SetActive(true);
			
			var layerName = "Base Layer.";
			var stateName = layerName + "EarnLightOn";
			m_EarnRoot.GetComponent<Animator>().Play(stateName, -1);
			m_EarnRoot.GetComponent<Animator>().speed = 1.0f;
		} else {
			var layerName = "Base Layer.";
			var stateName = layerName + "EarnLightOff";
			m_EarnRoot.GetComponent<Animator>().Play(stateName, -1);
			m_EarnRoot.GetComponent<Animator>().speed = 1.0f;
		}
	}
	
	/// <summary>
	/// Requests num gems from random points within 20 units of start_pos and plays one sound for
	/// the whole burst.
	/// </summary>
	void StartGemCounter( int num, Vector2 start_pos )
	{
		var base_pos = start_pos;
		
		for(int i=0; i<num; ++i){
			var dist = Random.Range(0.0f, 20.0f);
			var rad = Random.Range(0.0f, Mathf.PI*2.0f);
			var cos = Mathf.Cos(rad);
			var sin = Mathf.Sin(rad);
			base_pos = start_pos;
			base_pos.x += cos * dist;
			base_pos.y += sin * dist;
			
			m_GemCounter.GetComponent<GemCounter>().ReqGem(base_pos, 0.0f, Mathf.PI*2.0f, 1.0f, 4.0f, 0.5f, 2.0f);
		}
		
		Sound.player.Play("soundeffect-lab_roll-finish1", 1.0f, 1.0f, false, 0, 0);
	}
	
	/// <summary>
	/// On resume, plays the sound deferred by OnBuy when the player left for a social action.
	/// </summary>
	void OnApplicationPause (bool pause)
	{
		if(!pause){
			if(se_request){
				Sound.player.Play("soundeffectlab_decision9", 1.0f, 1.0f, false, 0, 0);
				se_request = false;
			}
		}
	}
	/// <summary>
	/// Only the 3- and 15-kit entries have IAP. Input stays off until Cancel is pressed or the
	/// purchase coroutine finishes.
	/// </summary>
	public void OnBuyKits_Purchase( int item_id )
	{
		switch(item_id)
		{
		case RepairKits3_ID:
			Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
			
			UISupport.SetCanvasRaycasterEnable(false);
			PlatformDialog.SetButtonLabel(TextData.purchaseNotice_Yes, TextData.purchaseNotice_No);
			PlatformDialog.Show(TextData.purchaseNotice, PlatformDialog.Type.OKCancel, delegate { StartCoroutine( coroutine_IAPProcess(PurchaseMgr.ItemName.ContinueKit3) ); }, delegate { UISupport.SetCanvasRaycasterEnable(true); });
			break;
		case RepairKits15_ID:
			Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
			UISupport.SetCanvasRaycasterEnable(false);
			PlatformDialog.SetButtonLabel(TextData.purchaseNotice_Yes, TextData.purchaseNotice_No);
			PlatformDialog.Show(TextData.purchaseNotice, PlatformDialog.Type.OKCancel, delegate { StartCoroutine( coroutine_IAPProcess(PurchaseMgr.ItemName.ContinueKit15) ); }, delegate { UISupport.SetCanvasRaycasterEnable(true); });
			break;
		}
	}
	
	/// <summary>
	/// Checks the balance, reloads, adds kits, deducts gems and saves, then refreshes buttons so
	/// the gem button disables if the balance fell below the price. For example, 6500 gems buying 3
	/// kits leaves 500.
	/// </summary>
	public void OnBuyKits_Gem( int item_id )
	{
		switch(item_id)
		{
		case RepairKits1_ID:
		{
			if( SingletonMono<UserData>.I().GetUserGemCount() >= RepairKits1_GemPrice ){
				Sound.player.Play("soundeffect-lab_clearing1", 1.0f, 1.0f, false, 0, 0);
				
				SingletonMono<UserData>.I().Load();
				SingletonMono<UserData>.I().AddContinueKit(1);
				ConsumeGem(RepairKits1_GemPrice);
				SingletonMono<UserData>.I().Save();
				SetItemInteractable(item_id, true);
			}
			else{
				Sound.player.Play("ng__DM-CGS-22", 1.0f, 1.0f, false, 0, 0);
			}
			break;
		}
		case RepairKits3_ID:
		{
			Debug.Log("OnBuyKits_Gem() - RepairKits3_ID.");
			if( SingletonMono<UserData>.I().GetUserGemCount() >= RepairKits3_GemPrice ){
				Sound.player.Play("soundeffect-lab_clearing1", 1.0f, 1.0f, false, 0, 0);
				
				SingletonMono<UserData>.I().Load();
				SingletonMono<UserData>.I().AddContinueKit(3);
				ConsumeGem(RepairKits3_GemPrice);
				SingletonMono<UserData>.I().Save();
				SetItemInteractable(item_id, true);
			}
			else{
				Sound.player.Play("ng__DM-CGS-22", 1.0f, 1.0f, false, 0, 0);
			}
			break;
		}
		case RepairKits15_ID:
		{
			Debug.Log("OnBuyKits_Gem() - RepairKits15_ID.");
			if( SingletonMono<UserData>.I().GetUserGemCount() >= RepairKits15_GemPrice ){
				Sound.player.Play("soundeffect-lab_clearing1", 1.0f, 1.0f, false, 0, 0);
				
				SingletonMono<UserData>.I().Load();
				SingletonMono<UserData>.I().AddContinueKit(15);
				ConsumeGem(RepairKits15_GemPrice);
				SingletonMono<UserData>.I().Save();
				SetItemInteractable(item_id, true);
			}
			else{
				Sound.player.Play("ng__DM-CGS-22", 1.0f, 1.0f, false, 0, 0);
			}
			break;
		}
		}
	}
	
	/// <summary>
	/// Deducts gems and pushes the new balance to the on-screen counter.
	/// </summary>
	public void ConsumeGem( uint num )
	{
		SingletonMono<UserData>.I().ConsumeUserGem(num);
		m_GemCounter.GetComponent<GemCounter>().SetCount((int)SingletonMono<UserData>.I().GetUserGemCount());
	}

	/// <summary>
	/// Polls every frame until PurchaseMgr is no longer purchasing, then restores input whatever
	/// the result.
	/// </summary>
	IEnumerator coroutine_IAPProcess( PurchaseMgr.ItemName eName )
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large); 
		SingletonMono<PurchaseMgr>.I().Purchase( eName );
		while(SingletonMono<PurchaseMgr>.I().isPurchasing){
			yield return 0;
		}
		UISupport.SetCanvasRaycasterEnable(true);
	}

	
	/// <summary>
	/// Ignores taps while the scroller is still moving. A locked avatar is unlocked by social
	/// action or by gems. An unlocked, unequipped avatar is simply equipped, and tapping the
	/// equipped one does nothing but restore input.
	/// </summary>
	public void OnBuy(int item_id)
	{
		if(!m_ScrollView.isStabled) {
			return;
		}
		
		UISupport.SetCanvasRaycasterEnable(false);
		
				
		GameObject item;
		if(!m_ItemList.TryGetValue(item_id, out item)) return;
		
		int prev_avatar_id = SingletonMono<UserData>.I().avatarId;
		int avatar_id = item_id;
		
		bool is_unloacked = SingletonMono<UserData>.I().IsAvatarUlocked(avatar_id);
		
		
		if( is_unloacked == false ){
			
			bool decided = false;
			
			var price = AvatarInfo.Get(avatar_id).price;
			switch(price){
			case AvatarInfo.Price.facebookLike:
				URLSupport.JumpToFacebook();
				ElnebexAnalytics.CustomEvent("Facebook",  new Dictionary<string, object>{ { "FromShop", 1}} );
				decided = true;
				se_request = true;
				break;

			// Marked as decided with no action here; only the deferred sound is requested.
			case AvatarInfo.Price.twitterFollow:
				decided = true;
				se_request = true;
				break;

			default:
				// The balance is widened to long before comparing it with the price.
				if( (long)SingletonMono<UserData>.I().GetUserGemCount() >= (int)price ){
					decided = true;
					Sound.player.Play("soundeffect-lab_clearing1", 1.0f, 1.0f, false, 0, 0);
				}
				else{
					Sound.player.Play("ng__DM-CGS-22", 1.0f, 1.0f, false, 0, 0);
				}
				break;
			}			
			
			if(decided){
				
				SingletonMono<UserData>.I().Load();

				// The gem cost is checked again after reloading, since the saved balance may
				// differ; negative special prices skip deduction.
				if( (int)price >= 0 ) {
					if( (int)price <= (long)SingletonMono<UserData>.I().GetUserGemCount() ) {
						ConsumeGem((uint)price);
					} else {
						Sound.player.Play("ng__DM-CGS-22", 1.0f, 1.0f, false, 0, 0);
						UISupport.SetCanvasRaycasterEnable(true);
						m_GemCounter.GetComponent<GemCounter>().SetCount((int)SingletonMono<UserData>.I().GetUserGemCount());
						return;
					}
				}

				SingletonMono<UserData>.I().UnlockAvatar(avatar_id);
				SingletonMono<UserData>.I().SetAvatar(avatar_id);
				// Both the old and new avatar are refreshed so the lock and "you" icons move
				// correctly.
				UpdateAvatarUI(prev_avatar_id);
				UpdateAvatarUI(avatar_id);
				UpdatePriceUI(avatar_id);
				SingletonMono<UserData>.I().Save();
				ElnebexAnalytics.CustomEvent("Avatar",  new Dictionary<string, object>{ { "Open", avatar_id}} );
				ElnebexAnalytics.CustomEvent("Avatar",  new Dictionary<string, object>{ { "Set", avatar_id}} );
			}
		}else if( item_id != SingletonMono<UserData>.I().avatarId ){
			
			Sound.player.Play("soundeffectlab_decision9", 0.6f, 1.0f, false, 0, 0);
			
			SingletonMono<UserData>.I().Load();
			SingletonMono<UserData>.I().SetAvatar(avatar_id);
			UpdateAvatarUI(prev_avatar_id);
			UpdateAvatarUI(avatar_id);
			SingletonMono<UserData>.I().Save();
			ElnebexAnalytics.CustomEvent("Avatar",  new Dictionary<string, object>{ { "Set", avatar_id}} );
		}
		UISupport.SetCanvasRaycasterEnable(true);
	}
	
	/// <summary>
	/// Hides the shop through TitleScene when one was found, otherwise loads the title scene.
	/// </summary>
	public void OnBackButton()
	{
		Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
		
		if( m_Title == null ){
			SceneLoader.LoadAsyncTransitionImmediately("Title");
		}else{
			m_Title.OffShop();
		}
	}
	
	public void OnPlayButton()
	{
		// Input is disabled before the scene load and is not re-enabled here.
		UISupport.SetCanvasRaycasterEnable(false);
		
		Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
		SceneLoader.LoadAsyncTransitionImmediately("StageSelect");
	}
	
	/// <summary>
	/// Input stays off until OnVideoAdsEnd restores it.
	/// </summary>
	public void OnAdsToGem()
	{
		UISupport.SetCanvasRaycasterEnable(false);
		m_VideoAds.Play(1);
		Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
	}
	
	/// <summary>
	/// Only plays the button sound.
	/// </summary>
	public void OnButtonTest()
	{
		Sound.player.Play("decide__DM-CGS-28", 1.0f, 1.0f, false, 0, 0);
	}
}
