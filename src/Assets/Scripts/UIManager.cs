/*
 * Holds references to the scene's NGUI root and its key children, sizes the UI for the screen, and
 * owns the shared cameras, cover objects, instant message and loading spinner. Each Init call
 * looks these up again under the object named UI Root, which must exist, because later steps use
 * it without a null check. SetZoom then scales the cameras and UI together. The loading spinner is
 * reference counted across StartLoadingAnimation and EndLoadingAnimation.
 */
using System;
using UnityEngine;


public class UIManager : NetworkMessageReceiver
{
	private static UIManager _instance = null;
	public static UIManager Instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(UIManager)) as UIManager;
				if(_instance == null) {
					_instance = new GameObject(typeof(UIManager).ToString(), typeof(UIManager)).GetComponent<UIManager>();
				}
			}
			return _instance;
		}
	}
	/// <summary>
	/// Never creates an instance; it stays null until Instance has run.
	/// </summary>
	public static UIManager SafeInstance { get { return (_instance != null) ? _instance : null; } }				// 다른 쓰레드에서 GameObejct, Component 등을 참조해서 가져오면 crash 발생하므로 이 함수는 반드시 main thread 에서 호습하도록 할 것.
	
	public GameObject uiRoot {
		get { return _uiRoot; }
		set {
			if(_uiRoot != value) {
				_uiRoot = value;
			}
		}
	}
	private GameObject _uiRoot = null;
	
	public Transform trSpace {
		get { return _trSpace; }
		set {
			if(_trSpace != value) {
				_trSpace = value;
			}
		}
	}
	private Transform _trSpace = null;

	public Transform trTrailPanel {
		get { return _trTrailPanel; }
		set {
			if(_trTrailPanel != value) {
				_trTrailPanel = value;
			}
		}
	}
	private Transform _trTrailPanel = null;
	

	public SceneBase sceneBase {
		get { return _sceneBase; }
		set {
			if(_sceneBase != value) {
				_sceneBase = value;
			}
		}
	}
	private SceneBase _sceneBase = null;
	
	
	public InstantMessage instantMessage {
		get { return _instantMessage; }
		set {
			if(_instantMessage != value) {
				_instantMessage = value;
			}
		}
	}
	private InstantMessage _instantMessage = null;
	

	private GameObject _blackCover = null;
	private GameObject _fadeOutCover = null;
	private GameObject _loadingAnimation = null;

	private int loadingAnimationCount = 0;

	private float zoom = 1f;
	
	private bool _initialized = false;

	Camera mainCamera = null;
	Camera particleCamera = null;

	/// <summary>
	/// Camera orthographic size at zoom 1; Init also divides the 960x540 reference size by it.
	/// </summary>
	public int preMultipliedZoom = 6;

	
	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void Init()
	{
		QualitySettings.vSyncCount = 0;

		// The flag does not gate the rest: every call looks the objects up again and creates a new
		// BlackCover and FadeOutCover.
		if(_initialized == false) {
			_initialized = true;
		}
		
		_uiRoot = GameObject.Find("UI Root");
		
		if(_uiRoot != null) {
			_trSpace = _uiRoot.transform.Find("Space");
			if(_trSpace != null) {
				_trTrailPanel = _trSpace.Find("TrailPanel");
			}
		}

		if(_uiRoot != null ) {
			_sceneBase = _uiRoot.GetComponent<SceneBase>();
		} else {
			_sceneBase = null;
		}
		
		// 각 플랫폼마다의 화면 비율에 따른 resize
		int autoWidth = 960 / preMultipliedZoom;			// NGUI config와 같아야, Screen.width가 1.0f 로 나오지 않는다
		int autoHeight = 540 / preMultipliedZoom;			// NGUI config와 같아야, Screen.height가 1.0f 로 나오지 않는다
		bool spaceResize = true;
		if(autoWidth > autoHeight) {
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
		} else {
			Screen.orientation = ScreenOrientation.Portrait;
		}
		UIRoot uiRoot = _uiRoot.GetComponent<UIRoot>();
		if(spaceResize) {
			GameManager.Instance.Log("Screen width: " + Screen.width);
			GameManager.Instance.Log("Screen height: " + Screen.height);
			// Screens narrower than 16:9 get a taller manualHeight so the full width still fits.
			// For 1024x768, 92160 < 122880, so manualHeight = 160*768/1024 = 120; 1920x1080 is not
			// narrower and keeps 90.
			if(Screen.width * autoHeight < Screen.height * autoWidth ) {
				uiRoot.manualHeight = autoWidth * Screen.height / Screen.width;
			} else {
				uiRoot.manualHeight = autoHeight;
			}
		} else {
			uiRoot.manualHeight = autoHeight;
		}
		
		// Cameras are cached after the first Init, so later calls keep the first ones found.
		if(mainCamera == null) {
			mainCamera = _uiRoot.transform.Find("Camera").GetComponent<Camera>();
		}
		if(particleCamera == null) {
			if(_uiRoot.transform.Find("Camera_for_particle") != null) {
				// 씬파일에 미리 만들어진 카메라가 있다면,
				particleCamera = _uiRoot.transform.Find("Camera_for_particle").GetComponent<Camera>();
			} else {
				// When the scene lacks a particle camera, a copy is loaded from Resources, renamed
				// and parented under UI Root, so the Find above succeeds next time.
				GameObject newCameraObject = UnityEngine.Object.Instantiate(Resources.Load("System/Camera_for_particle") as GameObject) as GameObject;
				newCameraObject.name = "Camera_for_particle";
				newCameraObject.transform.parent = _uiRoot.transform;
				particleCamera = newCameraObject.GetComponent<Camera>();
			}
		}

		_blackCover = ResourceManager.Instance.CreateObject("System", "BlackCover", this._uiRoot);
		_fadeOutCover = ResourceManager.Instance.CreateObject("System", "FadeOutCover", this._uiRoot);
		if(_fadeOutCover) {
			_fadeOutCover.GetComponent<Fade>().ShowCoverImage(true);
		}
		
		Transform trInstantPanel = _uiRoot.transform.Find("InstantPanel");
		// The panel is created if missing because the lookups just below chain Find calls on it.
		if(trInstantPanel == null) {
			GameObject instantPanelObject = NGUITools.AddChild(_uiRoot);
			instantPanelObject.name = "InstantPanel";
		}
		
		GameObject instantMessageObject = null;
		Transform trInstantMessage = _uiRoot.transform.Find("InstantPanel").Find("InstantMessage");
		if(trInstantMessage == null) {
			// Renamed so that the Find above matches it on the next Init instead of creating
			// another.
			instantMessageObject = ResourceManager.Instance.CreateObject("System", "InstantMessage", _uiRoot.transform.Find("InstantPanel").gameObject);
			instantMessageObject.name = "InstantMessage";
			_instantMessage = instantMessageObject.GetComponent<InstantMessage>();
		} else {
			_instantMessage = trInstantMessage.GetComponent<InstantMessage>();
		}

		if(_loadingAnimation == null) {
			_loadingAnimation = ResourceManager.Instance.CreateObject("System", "LoadingCircle1", null);
		}
		if(_loadingAnimation != null) {
			_loadingAnimation.SetActive(false);
			loadingAnimationCount = 0;
		}
		
		// Applies zoom 1 now that the cameras exist; SetZoom does nothing while either camera is
		// null.
		SetZoom(1f);
	}

	/// <summary>
	/// Both cameras get preMultipliedZoom * zoom as their orthographic size, e.g. 6 * 1.5 = 9, and
	/// the UI, InstantPanel, covers and spinner are scaled by the same factor as the view.
	/// </summary>
	public void SetZoom(float _zoom)
	{
		if(mainCamera != null && particleCamera != null) {
			zoom = _zoom;
			particleCamera.orthographicSize = preMultipliedZoom * _zoom;
			mainCamera.orthographicSize = preMultipliedZoom * _zoom;
			if(_uiRoot != null) {
				Transform trUI = _uiRoot.transform.Find("UI");
				Transform trPopup = _uiRoot.transform.Find("InstantPanel");
				if(trUI != null) {
					trUI.localScale = new Vector3(_zoom, _zoom, _zoom);
				}
				if(trPopup != null) {
					trPopup.localScale = new Vector3(_zoom, _zoom, _zoom);
				}
			}
			if(_blackCover != null) {
				_blackCover.transform.localScale = new Vector3(_zoom, _zoom, _zoom);
			}
			if(_fadeOutCover != null) {
				_fadeOutCover.transform.localScale = new Vector3(_zoom, _zoom, _zoom);
			}
			if(_loadingAnimation != null) {
				_loadingAnimation.transform.localScale = new Vector3(_zoom, _zoom, _zoom);
			}
		}
	}

	public float GetZoom()
	{
		return zoom;
	}
	
	public Vector3 GetCurrentMousePointForUIRootLocal()
	{
		if(_uiRoot != null) {
			Matrix4x4 m = _uiRoot.transform.worldToLocalMatrix;
			// Maps the mouse position from screen to world through NGUI's current camera, then
			// into UI Root local space; returns Vector3.zero when there is no root.
			return m.MultiplyPoint3x4(UICamera.currentCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f)));
		}
		return Vector3.zero;
	}
	
	public void StartLoadingAnimation()
	{
		if(_loadingAnimation == null) {
			_loadingAnimation = ResourceManager.Instance.CreateObject("System", "LoadingCircle1", null);
		}
		if(_loadingAnimation != null) {
			_loadingAnimation.SetActive(true);
		}
		// Counted so that overlapping loads share one spinner: two starts and one end keep it
		// visible.
		loadingAnimationCount++;
	}
	
	public void EndLoadingAnimation()
	{
		loadingAnimationCount--;
		if(loadingAnimationCount <= 0) {
			if(_loadingAnimation != null) {
				_loadingAnimation.SetActive(false);
			}
			// Clamped so surplus end calls are not carried over: without it, a count of -1
			// followed by two starts and one end would hide the spinner early.
			loadingAnimationCount = 0;
		}
	}

	public void FadeOut()
	{
		if(_fadeOutCover) {
			_fadeOutCover.GetComponent<Fade>().FadeOut();
		}
	}

	public void ShowInstantMessage(string message, float lifetime = 2)
	{
		if(_instantMessage != null) {
			// lifetime is truncated to whole seconds, so 2.7 becomes 2.
			_instantMessage.ShowMessage(message, (int)lifetime);
		} else {
			GameManager.Instance.Log("ShowInstantMessage...there is no instantMessage object.");
		}
	}
	
	/// <summary>
	/// Returns the InstantPanel child with this name, or creates it from folder/name when it is
	/// missing and forceCreate is true; the rename lets the next call find it by name. Returns null
	/// when the panel is absent, or when the child is missing and forceCreate is false.
	/// </summary>
	public GameObject GetInstantPanelPopup(string folder, string name , bool forceCreate = true)
	{
		GameObject popupObject = null;
		if(_uiRoot != null && _uiRoot.transform.Find("InstantPanel") != null) {
			if(_uiRoot.transform.Find("InstantPanel").Find(name) != null) {
				popupObject = _uiRoot.transform.Find("InstantPanel").Find(name).gameObject;		
			} else if(forceCreate == true) {
				popupObject = ResourceManager.Instance.CreateObject(null, folder + "/" + name , _uiRoot.transform.Find("InstantPanel").gameObject);
				popupObject.name = name;
			}
		}
		return popupObject;
	}
	
	public Camera GetParticleCamera()
	{
		return particleCamera;
	}
}
