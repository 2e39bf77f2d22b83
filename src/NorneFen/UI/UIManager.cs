/*
 * Acts as the scene's shared UI hub, reached through ManagerBase's instance. It finds the UIRoot,
 * maps button names to sprite names, and opens and closes the scene-loading and waiting overlays.
 * It also downloads textures by URL for UITexture widgets. Texture requests are pooled per URL in
 * mUrlTextures: LoadTexture registers targets and callbacks and starts one ProcessLoadTexture
 * coroutine per URL, and Update prunes destroyed targets and spins the loading placeholders every
 * frame. The waiting overlay stays open while any id passed to StartWaiting is still outstanding,
 * and Escape either clears all waits or closes the top dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;
using DC;
using NorneFen.FX;

namespace NorneFen.UI
{
	public class UIManager : ManagerBase<UIManager>
	{
		public List<UIButtonSprite> buttonSprites = new List<UIButtonSprite>();

		/// <summary>
		/// Prefab for the scene-loading overlay; mLoadingSceneDialog holds the open instance, and a
		/// non-null instance means the overlay is showing.
		/// </summary>
		public UIDialogBase loadingSceneDialog;
		protected UIDialogBase mLoadingSceneDialog;

		public UIDlgWaiting waitingDialog;
		protected UIDlgWaiting mWaitingDialog;
		/// <summary>
		/// Ids of callers still waiting. The waiting dialog stays open while this set is not empty,
		/// and adding the same id twice counts once.
		/// </summary>
		private HashSet<string> mWaitingIds = new HashSet<string>();

		public Texture loadingTexture;
		public float loadingRotationSpeed = 180f;
		public int dialogLayer = 15;

		// 실제 연결된 Dialog 들
		public List<UIDialogData> dialogPrefabs = new List<UIDialogData>();
		/// <summary>
		/// Maps the names given to OpenCommonDialog(string) to component types that are added onto
		/// the common dialog; nothing in this class fills it.
		/// </summary>
		public Dictionary<string, Type> mCommonDialogs = new Dictionary<string, Type>();

		/// <summary>
		/// One entry per URL: every UITexture showing that URL, the spinners shown over them while
		/// loading, and callbacks run once a download succeeds.
		/// </summary>
		public class UrlTexture
		{
			public string url;
			public Texture texture;
			public bool loading;
			public bool loaded;
			public List<UITexture> textures = new List<UITexture>();
			public List<UITexture> loadingTextures = new List<UITexture>();
			public EventDelegates1<Texture> onLoaded = new EventDelegates1<Texture>();
		}
		/// <summary>
		/// Keyed by URL, so every widget showing the same URL shares one download and one result.
		/// </summary>
		protected Dictionary<string, UrlTexture> mUrlTextures = new Dictionary<string, UrlTexture>();
		
		public List<UISceneConfig> sceneConfigs = new List<UISceneConfig>();

		public float editorLoadingDelay = 2f;

		private UIRoot mUIRoot;

		/// <summary>
		/// Unity's null test is also true for a destroyed object, so a root lost in a scene change
		/// triggers a new search; the getter can still return null when no root qualifies.
		/// </summary>
		public UIRoot uiRoot
		{
			get
			{
				if( !mUIRoot )
				{
					RefreshUIRoot();
				}
				return mUIRoot;
			}
		}

		public virtual void RebuildDialogPrefabs()
		{
		}

		protected override void Awake()
		{
			base.Awake();
			RefreshUIRoot();

			// log
			string list = string.Empty;
			foreach( UIDialogData dd in dialogPrefabs )
			{
				if( dd == null || !dd.dialog )
					continue;
				list += "\n" + dd.dialogType + "/" + dd.dialog.name + "(" + dd.dialog.GetType().ToString() + ")";
			}
			Debug.Log( "UIManager.Awake() " + dialogPrefabs.Count.ToString() + " dialogs registered" + list );
		}


		protected virtual void Update()
		{
			if( Input.GetKeyDown( KeyCode.Escape ) )
			{
				if( mWaitingDialog )
				{
					EndWaiting( string.Empty );
				}
				else
				{
					UIDialogBase dialog = NorneFen.Util.Generic.topDialog;
					// A dialog whose openedTime equals this frame's time is skipped, so the key
					// press that opened it cannot also close it.
					if( dialog && dialog.openedTime != Time.time && dialog.closeOnEscape )
					{
						dialog.CloseDialog();
						dialog = NorneFen.Util.Generic.topDialog;
					}
				}
			}

			foreach( KeyValuePair<string, UrlTexture> pair in mUrlTextures )
			{
				for( int ii = 0; ii < pair.Value.textures.Count; ii++ )
				{
					if( pair.Value.textures[ ii ] == null )
					{
						// deleted instance;
						pair.Value.textures.RemoveAt( ii-- );
					}
				}
				// Removing an entry invalidates the foreach enumerator, so the loop must stop
				// right after. Any other emptied entries are removed on later frames, one per
				// frame.
				if( pair.Value.textures.Count == 0 )
				{
					mUrlTextures.Remove( pair.Key );
					break;
				}

				for( int ii = 0; ii < pair.Value.loadingTextures.Count; ii++ )
				{
					UITexture loadingTexture = pair.Value.loadingTextures[ ii ];
					if( loadingTexture == null )
					{
						pair.Value.loadingTextures.RemoveAt( ii-- );
						continue;
					}
					// Prepends a z-rotation of loadingRotationSpeed degrees per second to the
					// spinner; at 180 each spinner turns half a circle per second.
					loadingTexture.transform.localRotation = Quaternion.Euler( 0f, 0f, loadingRotationSpeed * Time.deltaTime ) * loadingTexture.transform.localRotation;
				}
			}
		}

		/// <summary>
		/// Takes the first UIRoot that has no UIDialogBase on it. When none qualifies, mUIRoot
		/// keeps its previous value.
		/// </summary>
		public void RefreshUIRoot()
		{
			// UIRoot를 찾을때, DialogBase 관련 컴포넌트가 없는 UIRoot
			UIRoot[] roots = GameObject.FindObjectsOfType<UIRoot>();
			foreach( UIRoot root in roots )
			{
				if( root.GetComponent<UIDialogBase>() )
					continue;
				mUIRoot = root;
				break;
			}
		}


		/// <summary>
		/// Returns the spriteName of the first entry whose name matches, or the given name
		/// unchanged when none matches.
		/// </summary>
		public string GetSpriteName( string name )
		{
			foreach( UIButtonSprite buttonSprite in buttonSprites )
			{
				if( buttonSprite.name == name )
				{
					return buttonSprite.spriteName;
				}
			}
			return name;
		}
	

		// loading : UITexture
		public void LoadTexture( string url, UITexture texture, System.Action<Texture> onLoaded )
		{
			// With an empty URL nothing is registered and the callback never runs.
			if( string.IsNullOrEmpty( url ) )
			{
				return;
			}

			UrlTexture urlTexture;
			if( !mUrlTextures.TryGetValue( url, out urlTexture ) )
			{
				urlTexture = new UrlTexture();
				urlTexture.url = url;
				mUrlTextures.Add( url, urlTexture );
			}

			if( texture )
			{
				// A widget that is already registered is treated as absent below, so it gets no
				// second spinner and is not assigned again; its callback is still added.
				if( urlTexture.textures.Find( x => x == texture ) != null )
				{
					// already registered
					texture = null;
				}
				else
				{
					urlTexture.textures.Add( texture );
				}
			}
			if( onLoaded != null )
			{
				// The callback is kept for a download still to come. When the texture is already
				// loaded it is also called at once below.
				urlTexture.onLoaded.Add( onLoaded );
			}

			if( urlTexture.loaded )
			{
				if( texture )
				{
					texture.mainTexture = urlTexture.texture;
				}
				if( onLoaded != null )
				{
					onLoaded( urlTexture.texture );
				}
			}
			else
			{
				// The loading flag keeps concurrent requests for one URL down to a single
				// coroutine.
				if( !urlTexture.loading )
				{
					StartCoroutine( ProcessLoadTexture( urlTexture ) );
				}
				// A spinner is only made when there is a target widget and a loadingTexture is
				// set.
				if( texture && loadingTexture )
				{
					GameObject go = new GameObject( "Texture (Loading)" );
					Transform spinnerTransform = go.transform;
					UITexture spinner = go.AddComponent<UITexture>();
					spinnerTransform.parent = texture.transform;
					spinnerTransform.localScale = new Vector3( 1f, 1f, 1f );
					spinnerTransform.localPosition = Vector3.zero;
					// The spinner is square with the smaller side of its target, so a 200x100
					// target gets a 100x100 spinner. Its depth of target depth + 1 draws it above
					// the target.
					spinner.width = texture.width < texture.height ? texture.width : texture.height;
					spinner.height = texture.width < texture.height ? texture.width : texture.height;
					spinner.depth = texture.depth + 1;
					spinner.mainTexture = loadingTexture;
					urlTexture.loadingTextures.Add( spinner );
				}
			}
		}

		/// <summary>
		/// Sets loading for the whole download so LoadTexture starts no second coroutine. The using
		/// block disposes the WWW once the results are handed out.
		/// </summary>
		protected IEnumerator ProcessLoadTexture( UrlTexture urlTexture )
		{
			urlTexture.loading = true;
			bool failed;
			using( WWW www = new WWW( urlTexture.url ) )
			{
				yield return www;
				urlTexture.texture = www.texture;
				// A failed download is shown nowhere and its entry is not marked loaded, so a later
				// request for the URL downloads it again.
				failed = !string.IsNullOrEmpty( www.error );

				foreach( UITexture image in urlTexture.textures )
				{
					if( !image || failed )
					{
						// destroyed on Dialog close
						continue;
					}
					image.material = null;
					image.mainTexture = www.texture;
				}
				foreach( UITexture lt in urlTexture.loadingTextures )
				{
					// A spinner is destroyed with its target when a dialog closes during the download.
					if( lt )
						Destroy( lt.gameObject );
				}
				urlTexture.loadingTextures.Clear();
				if( !failed )
					urlTexture.onLoaded.Invoke( urlTexture.texture );

			}
			// loaded is set only on success, and loading is cleared in both cases, so a failed URL
			// can be requested again.
			urlTexture.loaded = !failed;
			urlTexture.loading = false;
		}




		/// <summary>
		/// Looks up the component type registered under commonType, opens the common dialog and
		/// adds that component to it. It logs an exception and returns null when the name is
		/// unknown, the type is not a MonoBehaviour, or no dialog opens.
		/// </summary>
		public UIDlgCommon OpenCommonDialog( string commonType )
		{
			Type type;
			if( !mCommonDialogs.TryGetValue( commonType, out type ) )
			{
				Debug.LogException( new Exception( "UIManager.OpenCommonDialog() error : no such type " + commonType + " !!!" ) );
				return null;
			}

			// AddComponent below needs a component type, so other types are rejected here.
			if( !type.IsSubclassOf( typeof( MonoBehaviour ) ) )
			{
				Debug.LogException( new Exception( "UIManager.OpenCommonDialog() error : type '" + type.ToString() + "' is not sub class of MonoBehaviour !!!" ) );
				return null;
			}

			// The parameterless overload returns null in this class, so a subclass must override
			// it for this path to succeed.
			UIDlgCommon dlg = OpenCommonDialog();
			if( !dlg )
			{
				Debug.LogException( new Exception( "UIManager.OpenCommonDialog(int) error : OpenCommonDialog() returns null !!!" ) );
				return null;
			}
			dlg.gameObject.AddComponent( type );
			return dlg;
		}
		public virtual UIDlgCommon OpenCommonDialog(){ return null; }


		public virtual UIDlgCommon OpenErrorDialog(){ return null; }

		/// <summary>
		/// Does nothing without a prefab or while the overlay is already open. DontDestroyOnLoad
		/// keeps the overlay through the scene change until EndLoadingScene or OnLevelWasLoaded
		/// closes it.
		/// </summary>
		public void StartLoadingScene()
		{
			if( !loadingSceneDialog )
			{
				return;
			}
			if( mLoadingSceneDialog )
			{
				return;
			}

			mLoadingSceneDialog = NorneFen.Util.Generic.OpenDialog<UIDialogBase>( loadingSceneDialog );
			DontDestroyOnLoad( mLoadingSceneDialog.gameObject );
		}
		public void EndLoadingScene()
		{
			if( !mLoadingSceneDialog )
			{
				return;
			}
			mLoadingSceneDialog.CloseDialog();
			mLoadingSceneDialog = null;
		}

		/// <summary>
		/// The id is recorded even when the dialog is already open. Cameras are switched off and
		/// the dialog is opened only for the first waiter.
		/// </summary>
		public void StartWaiting( string waitId )
		{
			if( !waitingDialog )
			{
				return;
			}

			mWaitingIds.Add( waitId );
			if( mWaitingDialog )
			{
				return;
			}
			NorneFen.Util.Generic.EnableCameras( false );
			mWaitingDialog = NorneFen.Util.Generic.OpenDialog<UIDlgWaiting>( waitingDialog );
			DontDestroyOnLoad( mWaitingDialog.gameObject );
		}
		public void EndWaiting( string waitId )
		{
			if( !mWaitingDialog )
			{
				return;
			}

			// An empty id drops every waiter at once; the Escape handling in Update uses this.
			if( string.IsNullOrEmpty( waitId ) )
			{
				mWaitingIds.Clear();
			}
			else
			{
				mWaitingIds.Remove( waitId );
			}

			if( mWaitingIds.Count != 0 )
			{
				return;
			}

			mWaitingDialog.CloseDialog();
			mWaitingDialog = null;

			// When a dialog remains on top, only its UICamera and the UICameras of its sub cameras
			// are re-enabled. Otherwise EnableCameras(true) reverses the call made in
			// StartWaiting.
			if( NorneFen.Util.Generic.topDialog )
			{
				UICamera uiCam = NorneFen.Util.Generic.topDialog.GetComponent<UICamera>();
				if( uiCam )
				{
					uiCam.enabled = true;
				}
				foreach( Camera cam in NorneFen.Util.Generic.topDialog.subCameras )
				{
					UICamera camUICam = cam.GetComponent<UICamera>();
					if( camUICam )
					{
						camUICam.enabled = true;
					}
				}
			}
			else
			{
				NorneFen.Util.Generic.EnableCameras( true );
			}
		}

		// 씬을 변경시 Scene Loading Dialog 닫기.
		protected virtual void OnLevelWasLoaded()
		{
			bool shouldClose = true;
			// The overlay closes by default. The last config whose sceneName matches the loaded
			// scene decides otherwise.
			for( int ii = 0; ii < sceneConfigs.Count; ii++ )
			{
				if( sceneConfigs[ ii ].sceneName == Application.loadedLevelName )
				{
		   			shouldClose = sceneConfigs[ ii ].closeLoadingOnLoaded;
				}
			}
			if( shouldClose )
			{
				EndLoadingScene();
			}

			// The previous UIRoot may have been unloaded with the old scene, so the search is
			// repeated.
			RefreshUIRoot();
		}
	}
}
