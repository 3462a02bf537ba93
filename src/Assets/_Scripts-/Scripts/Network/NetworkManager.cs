/*
 * Sends form-encoded POST requests to login, map-editor, game and warsim scripts and passes each
 * successful JSON reply back to the caller. Each public Send method starts a coroutine that may
 * show the loading animation and then waits for its prerequisite: Init for login and editor, a set
 * address for the game and warsim paths. It then throttles against the shared _lastSendTime, adds
 * the uuid, order and version fields, and posts. When the reply's error value is 0, its result
 * node goes to receiver.ProcessNetworkMessage under the same order; other values and transport
 * errors are logged, and some game-server cases move to the Splash scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class NetworkManager : NetworkMessageReceiver {

	#region Singleton
	private static NetworkManager _instance = null;
	/// <summary>
	/// Returns the cached instance, or else finds one in the loaded scenes, or else creates a new
	/// GameObject carrying this component. Only this getter assigns _instance.
	/// </summary>
	public static NetworkManager Instance {
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType( typeof( NetworkManager ) ) as NetworkManager;
				
				if (_instance == null) {
					_instance = new GameObject( typeof( NetworkManager ).ToString(), typeof( NetworkManager ) ).GetComponent<NetworkManager>();
				}
			}
			
			return _instance;
		}
	}	
	/// <summary>
	/// Unlike Instance, this never searches or creates, so it returns null until Instance has been
	/// read at least once, even if a NetworkManager already exists in the scene.
	/// </summary>
	public static NetworkManager SafeInstance
	{
		get
		{
			if (_instance != null)
				return _instance;
			else
				return null;
		}
	}
	#endregion
		
	private bool    _initialized      = false; // 초기화
	private string  _loginServerUri   = null; // 로그인 서버 주소
	/// <summary>
	/// Nothing in this class assigns this or _warsimServerUri except the property setters, so game
	/// and warsim requests stay suspended until outside code sets them.
	/// </summary>
	private string  _gameServerUri    = null; // 게임 서버 주소
	private string  _warsimServerUri  = null; // 워심 서버 주소
	private string  _uuid             = null; // 유일 아이디
	/// <summary>
	/// Shared by every send path; 0 means nothing has been sent yet, which lets the first locked
	/// request skip the throttle wait.
	/// </summary>
	private float   _lastSendTime     = 0.0f; // 마지막 전송 시간
				
	public bool Initialized { get { return _initialized; } set { if(_initialized != value) _initialized = value; } }
	public string LoginServerUri { get { return _loginServerUri; }  set { if(_loginServerUri  != value) _loginServerUri  = value; } }
	public string GameServerUri { get { return _gameServerUri; }  set { if(_gameServerUri  != value) _gameServerUri  = value; } }
	public string WarsimServerUri { get { return _warsimServerUri; }  set { if(_warsimServerUri  != value) _warsimServerUri  = value; } }
	public string UUID { get { return _uuid; }  set { if(_uuid  != value) _uuid  = value; } }

	public void Awake () {
		// Keeps the manager and its running request coroutines alive across scene loads, including
		// the ChangeScene calls made below.
		DontDestroyOnLoad ( gameObject );
	}
	
	/// <summary>
	/// Runs only once; later calls change nothing. Login and editor coroutines block until this
	/// sets _initialized, so those requests queue up harmlessly if sent before Init.
	/// </summary>
	public void Init() {
		if( !_initialized ) {
			// 네트워크 정보 설정
			_loginServerUri = "http://login.example/";
			_uuid = GameUtils.GetUniqueID();

			_initialized = true;
		}
	}

	/// <summary>
	/// Sends the packet to login server.
	/// </summary>
	/// <param name="order">Order.</param>
	public void SendPacketToLoginServer( NetworkMessageReceiver receiver, string order, WWWForm form = null, bool lockInput = true ) {
		// Returns immediately; the reply arrives later through receiver.ProcessNetworkMessage, and
		// only if the server reports error 0 and receiver is not null.
		StartCoroutine( CoSendPacketToLoginServer( receiver, order, form, lockInput ) );
	}
	
	public void SendPacketToEditorServer( NetworkMessageReceiver receiver, string order, WWWForm form = null, bool lockInput = true ) {
		StartCoroutine( CoSendPacketToEditorServer( receiver, order, form, lockInput ) );
	}

	/// <summary>
	/// Waits for GameServerUri to be set before sending, whereas SendPacketToGameServerUri posts
	/// straight to the given address.
	/// </summary>
	public void SendPacketToGameServer( NetworkMessageReceiver receiver, string order, WWWForm form = null, bool lockInput = true ) {
		StartCoroutine( CoSendPacketToGameServer( receiver, order, form, lockInput ) );
	}
	
	public void SendPacketToGameServerUri( string serverUri, NetworkMessageReceiver receiver, string order, WWWForm form = null, bool lockInput = true ) {
		StartCoroutine( CoSendPacketToGameServerUri( serverUri, receiver, order, form, lockInput ) );
	}

	public void SendPacketToWarsimServer( NetworkMessageReceiver receiver, string order, WWWForm form = null, bool lockInput = true ) {
		StartCoroutine( CoSendPacketToWarsimServer( receiver, order, form, lockInput ) );
	}

	IEnumerator CoSendPacketToLoginServer( NetworkMessageReceiver receiver, string order, WWWForm form, bool lockInput ) {
		if( lockInput ) {
			// The animation starts before any waiting, so the lock also covers the time spent
			// waiting for Init and for the throttle.
			UIManager.Instance.StartLoadingAnimation();
		}

		while( !_initialized ) {
			yield return null;
		}

		if( lockInput ) {
			// Spaces locked requests at least 0.8 s apart: with a last send at 10.0 and Time.time
			// at 10.5, this loops until Time.time reaches 10.8. Unlocked requests skip the wait
			// but still update _lastSendTime below, which delays later locked ones.
			while( _lastSendTime > 0.0f && _lastSendTime + 0.8f > Time.time ) {
				yield return null;
			}
		}

		_lastSendTime = Time.time;

		if( form == null ) {
			form = new WWWForm();
		}

		// The same timestamp is appended to both uuid and order, so with order "X" and timestamp
		// 12345 the string passed to Aes.EncryptString is "X:12345".
		int currTimestamp = GameUtils.GetCurrentTimestamp();
		string time = currTimestamp.ToString();

		// 헤더 정보 첨부
		form.AddField( "uuid", Aes.EncryptString( _uuid + ":" + time ));
		form.AddField( "order", Aes.EncryptString( order + ":" + time ));
		// 앱 버전 정보 첨부
		form.AddField( "version", AppInfo.Instance.appVersion );

		// 메시지 전송
		WWW www = new WWW( _loginServerUri + "login.php", form.data );

		// Suspends the coroutine until the request finishes, successfully or not.
		yield return www;

		try {
			if( www.error == null ) {
				GameManager.Instance.Log( "Login Server Message : Order = " + order );

				var data = JSON.Parse( www.text );
				// Only error 0 reaches the receiver; every other value is logged and the receiver
				// gets no callback.
				if( data[ "error" ].AsInt == 0 ) {
					if( receiver != null ) {
						receiver.ProcessNetworkMessage( order, data[ "result" ] );
					}
				} else {
					GameManager.Instance.Log( "Network Error : restart app!" );
					GameManager.Instance.Log( "URL : " + _loginServerUri + "login.php" );
					GameManager.Instance.Log( "UUID : " + _uuid );
					GameManager.Instance.Log( "Order : " + order );

					if( data[ "error" ].AsInt == 100 ) {
						GameManager.Instance.Log( "UUID Error" );
					} else if( data[ "error" ].AsInt == 101 ) {
						GameManager.Instance.Log( "Order Error" );
					} else if( data[ "error" ].AsInt == 102 || data[ "error" ].AsInt == 103 || data[ "error" ].AsInt == 104 ) {
						GameManager.Instance.Log( "Checksum Error" );
					} else if( data[ "error" ].AsInt == 99 ) {
						GameManager.Instance.Log( "Unknown Order" );
					}
				}
			} else {
				GameManager.Instance.Log( "Network Error : restart app!" );
				GameManager.Instance.Log( "URL : " + _loginServerUri + "login.php" );
				GameManager.Instance.Log( "UUID : " + _uuid );
				GameManager.Instance.Log( "Order : " + order );
				GameManager.Instance.Log( "Error : " + www.error ); //연결오류
				GameManager.Instance.Log( "Error Text : " + www.text ); //연결오류
			}
		} catch( System.Exception e ) {
			Debug.LogException( e );
		}

		// Runs after the try block, so the request is disposed and the loading animation ends even
		// when parsing or the receiver throws.
		www.Dispose();
		www = null;

		if( lockInput ) {
			UIManager.Instance.EndLoadingAnimation();
		}
	}
	
	/// <summary>
	/// Same flow as the login request, but it posts to mapeditor.php on the login server address
	/// and logs under a different label.
	/// </summary>
	IEnumerator CoSendPacketToEditorServer( NetworkMessageReceiver receiver, string order, WWWForm form, bool lockInput ) {
		if( lockInput ) {
			UIManager.Instance.StartLoadingAnimation();
		}
		
		while( !_initialized ) {
			yield return null;
		}
		
		if( lockInput ) {
			while( _lastSendTime > 0.0f && _lastSendTime + 0.8f > Time.time ) {
				yield return null;
			}
		}
		
		_lastSendTime = Time.time;
		
		if( form == null ) {
			form = new WWWForm();
		}
		
		int currTimestamp = GameUtils.GetCurrentTimestamp();
		string time = currTimestamp.ToString();
		
		// 헤더 정보 첨부
		form.AddField( "uuid", Aes.EncryptString( _uuid + ":" + time ));
		form.AddField( "order", Aes.EncryptString( order + ":" + time ));
		// 앱 버전 정보 첨부
		form.AddField( "version", AppInfo.Instance.appVersion );
		
		// 메시지 전송
		WWW www = new WWW( _loginServerUri + "mapeditor.php", form.data );
		
		yield return www;
		
		try {
			if( www.error == null ) {
				GameManager.Instance.Log( "Map Editor Server Message : Order = " + order );
				
				var data = JSON.Parse( www.text );
				if( data[ "error" ].AsInt == 0 ) {
					if( receiver != null ) {
						receiver.ProcessNetworkMessage( order, data[ "result" ] );
					}
				} else {
					GameManager.Instance.Log( "Network Error : restart app!" );
					GameManager.Instance.Log( "URL : " + _loginServerUri + "mapeditor.php" );
					GameManager.Instance.Log( "UUID : " + _uuid );
					GameManager.Instance.Log( "Order : " + order );
					
					if( data[ "error" ].AsInt == 100 ) {
						GameManager.Instance.Log( "UUID Error" );
					} else if( data[ "error" ].AsInt == 101 ) {
						GameManager.Instance.Log( "Order Error" );
					} else if( data[ "error" ].AsInt == 102 || data[ "error" ].AsInt == 103 || data[ "error" ].AsInt == 104 ) {
						GameManager.Instance.Log( "Checksum Error" );
					} else if( data[ "error" ].AsInt == 99 ) {
						GameManager.Instance.Log( "Unknown Order" );
					}
				}
			} else {
				GameManager.Instance.Log( "Network Error : restart app!" );
				GameManager.Instance.Log( "URL : " + _loginServerUri + "mapeditor.php" );
				GameManager.Instance.Log( "UUID : " + _uuid );
				GameManager.Instance.Log( "Order : " + order );
				GameManager.Instance.Log( "Error : " + www.error ); //연결오류
				GameManager.Instance.Log( "Error Text : " + www.text ); //연결오류
			}
		} catch( System.Exception e ) {
			Debug.LogException( e );
		}
		
		www.Dispose();
		www = null;
		
		if( lockInput ) {
			UIManager.Instance.EndLoadingAnimation();
		}
	}

	IEnumerator CoSendPacketToGameServer( NetworkMessageReceiver receiver, string order, WWWForm form, bool lockInput ) {
		// Polls each frame; because no lockInput handling happens here, the loading animation only
		// starts once an address exists and the inner coroutine runs.
		while( _gameServerUri == null ) {
			yield return null;
		}

		// Waiting on the nested coroutine makes this one finish only when the inner request has
		// completed.
		yield return StartCoroutine( CoSendPacketToGameServerUri( _gameServerUri, receiver, order, form, lockInput ) );
	}
	
	/// <summary>
	/// Unlike the login path, this does not wait for Init, so _uuid may still be null if Init has
	/// not run.
	/// </summary>
	IEnumerator CoSendPacketToGameServerUri( string serverUri, NetworkMessageReceiver receiver, string order, WWWForm form, bool lockInput ) {
		if( lockInput ) {
			UIManager.Instance.StartLoadingAnimation();
		}

		if( lockInput ) {
			while( _lastSendTime > 0.0f && _lastSendTime + 0.8f > Time.time ) {
				yield return null;
			}
		}

		_lastSendTime = Time.time;

		if( form == null ) {
			form = new WWWForm();
		}

		int currTimestamp = GameUtils.GetCurrentTimestamp();
		string time = currTimestamp.ToString();

		// 헤더 정보 첨부
		form.AddField( "uuid", Aes.EncryptString( _uuid + ":" + time ));
		form.AddField( "order", Aes.EncryptString( order + ":" + time ));
		// 앱 버전 정보 첨부
		form.AddField( "version", AppInfo.Instance.appVersion );

		// 메시지 전송
		WWW www = new WWW( serverUri + "game.php", form.data );

		yield return www;

		try {
			if( www.error == null ) {
				GameManager.Instance.Log( "Game Server Message : Order = " + order );

				var data = JSON.Parse( www.text );
				if( data[ "error" ].AsInt == 0 ) {
					if( receiver != null ) {
						receiver.ProcessNetworkMessage( order, data[ "result" ] );
					}
				} else {
					GameManager.Instance.Log( "Network Error : restart app!" );
					GameManager.Instance.Log( "URL : " + serverUri + "game.php" );
					GameManager.Instance.Log( "UUID : " + _uuid );
					GameManager.Instance.Log( "Order : " + order );

					if( data[ "error" ].AsInt == 100 ) {
						GameManager.Instance.Log( "UUID Error" );
					} else if( data[ "error" ].AsInt == 101 ) {
						GameManager.Instance.Log( "Order Error" );
					} else if( data[ "error" ].AsInt == 102 || data[ "error" ].AsInt == 103 || data[ "error" ].AsInt == 104 ) {
						GameManager.Instance.Log( "Checksum Error" );
					} else if( data[ "error" ].AsInt == 99 ) {
						GameManager.Instance.Log( "Unknown Order" );
					} else if( data[ "error" ].AsInt == 98 ) {
						GameManager.Instance.Log( "Server Error" );
					} else if( data[ "error" ].AsInt == 97 ) {
						GameManager.Instance.Log( "Server Query Error" );
					} else if( data[ "error" ].AsInt == 96 ) {
						// Shows the system confirm popup and passes this GameObject with the
						// string "GoToSplash", which matches the method at the end of this class,
						// so renaming that method means updating this string.
						GameManager.Instance.Log( "Account Error" );
						GameObject confirmPopup = UIManager.Instance.GetInstantPanelPopup( "System", "ConfirmPopupSystem" );
						if( confirmPopup != null ) {
							confirmPopup.SetActive( true );
							confirmPopup.GetComponent< ConfirmPopup >().Init( this.gameObject, "GoToSplash", "일정 시간 동안 명령이 없어서 자동으로 로그아웃되었습니다." );
						}
					} else if( data[ "error" ].AsInt == 95 ) {
						GameManager.Instance.Log( "Inspection Time" );
						// Clears the maintainance field before reloading the Splash scene.
						AppInfo.Instance.maintainance = 0;
						GameManager.Instance.ChangeScene( "Splash" );
					}
				}
			} else {
				GameManager.Instance.Log( "Network Error : restart app!" );
				GameManager.Instance.Log( "URL : " + serverUri + "game.php" );
				GameManager.Instance.Log( "UUID : " + _uuid );
				GameManager.Instance.Log( "Order : " + order );
				GameManager.Instance.Log( "Error : " + www.error ); //연결오류
				GameManager.Instance.Log( "Error Text : " + www.text ); //연결오류
				// Only the game-server path leaves for the Splash scene on a transport error; the
				// other paths just log it.
				GameManager.Instance.ChangeScene( "Splash" );
			}
		} catch( System.Exception e ) {
			Debug.LogException( e );
		}

		www.Dispose();
		www = null;

		if( lockInput ) {
			UIManager.Instance.EndLoadingAnimation();
		}
	}

	/// <summary>
	/// Same sequence as the login request, but it waits for WarsimServerUri instead of Init and
	/// uses a shorter 0.3 s throttle.
	/// </summary>
	IEnumerator CoSendPacketToWarsimServer( NetworkMessageReceiver receiver, string order, WWWForm form, bool lockInput ) {
		if( lockInput ) {
			UIManager.Instance.StartLoadingAnimation();
		}
		
		while( _warsimServerUri == null ) {
			yield return null;
		}
		
		if( lockInput ) {
			while( _lastSendTime > 0.0f && _lastSendTime + 0.3f > Time.time ) {
				yield return null;
			}
		}
		
		_lastSendTime = Time.time;
		
		if( form == null ) {
			form = new WWWForm();
		}
		
		int currTimestamp = GameUtils.GetCurrentTimestamp();
		string time = currTimestamp.ToString();
		
		// 헤더 정보 첨부
		form.AddField( "uuid", Aes.EncryptString( _uuid + ":" + time ));
		form.AddField( "order", Aes.EncryptString( order + ":" + time ));
		// 앱 버전 정보 첨부
		form.AddField( "version", AppInfo.Instance.appVersion );
		
		// 메시지 전송
		WWW www = new WWW( _warsimServerUri + "warsim.php", form.data );
		
		yield return www;
		
		try {
			if( www.error == null ) {
				// Unlike the other paths, a successful transport logs nothing before parsing.
				var data = JSON.Parse( www.text );
				if( data[ "error" ].AsInt == 0 ) {
					if( receiver != null ) {
						receiver.ProcessNetworkMessage( order, data[ "result" ] );
					}
				} else {
					GameManager.Instance.Log( "Network Error : restart app!" );
					GameManager.Instance.Log( "URL : " + _warsimServerUri + "warsim.php" );
					GameManager.Instance.Log( "UUID : " + _uuid );
					GameManager.Instance.Log( "Order : " + order );
					
					if( data[ "error" ].AsInt == 100 ) {
						GameManager.Instance.Log( "UUID Error" );
					} else if( data[ "error" ].AsInt == 101 ) {
						GameManager.Instance.Log( "Order Error" );
					} else if( data[ "error" ].AsInt == 102 || data[ "error" ].AsInt == 103 || data[ "error" ].AsInt == 104 ) {
						GameManager.Instance.Log( "Checksum Error" );
					} else if( data[ "error" ].AsInt == 99 ) {
						GameManager.Instance.Log( "Unknown Order" );
					} else if( data[ "error" ].AsInt == 98 ) {
						GameManager.Instance.Log( "Server Error" );
					}
				}
			} else {
				GameManager.Instance.Log( "Network Error : restart app!" );
				GameManager.Instance.Log( "URL : " + _warsimServerUri + "warsim.php" );
				GameManager.Instance.Log( "UUID : " + _uuid );
				GameManager.Instance.Log( "Order : " + order );
				GameManager.Instance.Log( "Error : " + www.error ); //연결오류
				GameManager.Instance.Log( "Error Text : " + www.text ); //연결오류
			}
		} catch( System.Exception e ) {
			Debug.LogException( e );
		}
		
		www.Dispose();
		www = null;
		
		if( lockInput ) {
			UIManager.Instance.EndLoadingAnimation();
		}
	}

	/// <summary>
	/// No order is handled here; every order goes to the base implementation.
	/// </summary>
	public override void ProcessNetworkMessage( string order, JSONNode data ) {
		switch( order ) {
		default :
			base.ProcessNetworkMessage( order, data );
			break;
		}
	}

	/// <summary>
	/// Target named by string in the error-96 popup.
	/// </summary>
	public void GoToSplash() {
		GameManager.Instance.ChangeScene( "Splash" );	
	}
}
