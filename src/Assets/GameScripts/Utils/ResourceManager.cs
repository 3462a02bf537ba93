/*
 * Downloads, caches and loads Unity asset bundles listed by the login server, and serves prefabs,
 * UI atlases, pooled objects and per-material vertex pools from one component that persists across
 * scenes. At startup GetAppInfo asks the server for the app version and the bundle list, and the
 * reply fills assetBundles. StartDownloadBundleFiles then runs a coroutine that waits for that
 * reply, writes each missing bundle to the file cache and loads the permanent bundles, reporting
 * progress through the GetLoading accessors. Loading a bundle records each GameObject in
 * loadedPrefabs under a lowercase "bundle/object" key, which LoadPrefab, CreateObject and the
 * atlas lookups read. The bundle_loading and bundle_unloading flags serialize load and unload
 * coroutines, and recent_use stamps let unloading keep recently used bundles.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Xft;

#region BundleFileInfo
/// <summary>
/// Server-side description of one bundle file plus its runtime state; one instance per filename is
/// kept in assetBundles.
/// </summary>
public class BundleFileInfo
{
	public string filename;
	public int fileversion;
	public string downloadurl;
	public bool loaded; //already loaded
	public bool permanent; //do not unload
	/// <summary>
	/// Copy of bundle_use_count taken when the bundle is loaded or one of its prefabs or atlases is
	/// used; CoUnloadBundleFilesCritical compares it with the current count to decide what to keep.
	/// </summary>
	public int recent_use;

	public BundleFileInfo()
	{
		this.filename = null;
		this.fileversion = 0;
		this.downloadurl = null;
		this.loaded = false;
		this.permanent = false;
		recent_use = 0;
	}
}
#endregion

#region PrefabInfo
/// <summary>
/// One cached object in loadedPrefabs; bundleFileInfo and bundlename stay null for objects that
/// came from Resources.Load.
/// </summary>
public class PrefabInfo
{
	public BundleFileInfo bundleFileInfo;
	public string bundlename;
	public string objectname;
	public UnityEngine.Object obj;

	public PrefabInfo()
	{
		this.bundleFileInfo = null;
		this.bundlename = null;
		this.objectname = null;
		this.obj = null;
	}
}
#endregion

#region Resource Manager
/// <summary>
/// Scene-wide loader component reached through Instance; bundle, prefab and pool state lives in its
/// fields for the whole session.
/// </summary>
public class ResourceManager : NetworkMessageReceiver
{
	#region Singleton
	private static ResourceManager _instance = null;
	/// <summary>
	/// Reuses any ResourceManager already in the scene, otherwise creates a new GameObject carrying
	/// one, so callers never get null.
	/// </summary>
	public static ResourceManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType(typeof(ResourceManager)) as ResourceManager;
				if (_instance == null)
				{
					_instance = new GameObject(typeof(ResourceManager).ToString(), typeof(ResourceManager)).GetComponent<ResourceManager>();
				}
			}
			return _instance;
		}
	}
	/// <summary>
	/// Returns the cached instance without searching or creating one, so it is null until Instance
	/// has been read at least once.
	/// </summary>
	public static ResourceManager SafeInstance
	{
		get {
			if(_instance != null)
			{
				return _instance;
			}
			else
			{
				return null;
			}
		}
	}
	/// <summary>
	/// Keeps the manager and its caches alive across scene loads.
	/// </summary>
	public void Awake() { DontDestroyOnLoad(this.gameObject); }
	#endregion

	#region Private Variables

	private bool _initialized = false;

	/// <summary>
	/// getappinfo turns true once the server reply has been processed; gettingappinfo blocks a
	/// second request while one is pending.
	/// </summary>
	bool getappinfo = false; //get resource info from server
	bool gettingappinfo = false; //in progress being
	bool appversionok = false;

	bool fileDownloaded = false;
	bool fileDownloading = false;
	int fileDownloadingProgress = 0; //0~100
	int fileDownloadingTotal;
	int fileDownloadingCurrent; //0~(fileDownloadingTotal-1)
	string loadingState = "downloading";

	/// <summary>
	/// Set after each bundle step and cleared by GetDownloadStepChanged, so a UI can poll it once
	/// per step.
	/// </summary>
	bool downloadStepChanged = false; //when one bundle download ended, TRUE

	/// <summary>
	/// While false, TextAssets found in loaded bundles are handed to GameManager.LoadGameXml; it
	/// turns true after the startup load, so text assets in bundles loaded later are not passed on.
	/// </summary>
	bool xmlLoaded = false;

	/// <summary>
	/// Counter that grows by one each time a non-permanent bundle is loaded; it feeds recent_use.
	/// </summary>
	int bundle_use_count = 0;
	/// <summary>
	/// Lock flags: a load or unload waits until both are false before it starts its critical
	/// coroutine.
	/// </summary>
	bool bundle_loading = false;
	bool bundle_unloading = false;

	GameObject objPoolMeshParent;

	List<string> permanent_bundlenames = new List<string>();
	Dictionary<string, BundleFileInfo> assetBundles = new Dictionary<string, BundleFileInfo>();
	/// <summary>
	/// Key is lowercase "bundlename/objectname" for bundle objects, or the lowercase resource path
	/// for objects from Resources.
	/// </summary>
	Dictionary<string, PrefabInfo> loadedPrefabs = new Dictionary<string, PrefabInfo>();
	/// <summary>
	/// Atlas name to lowercase bundle name; the first registration for an atlas wins.
	/// </summary>
	Dictionary<string, string> atlasbundles = new Dictionary<string, string>();
	/// <summary>
	/// UIAtlas components found through loadedPrefabs; cleared by UnloadBundleFiles because the
	/// prefabs behind them may be dropped.
	/// </summary>
	Dictionary<string, UIAtlas> cachedAtlas = new Dictionary<string, UIAtlas>();
	/// <summary>
	/// Inactive reusable instances per prefab name; CreateObject takes from the front of each list.
	/// </summary>
	Dictionary<string, List<GameObject>> poolingObjectLists = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// The current pool per material; pools that reached the vertex limit move to vertexPoolMaxs
	/// and keep being updated in LateUpdate.
	/// </summary>
	Dictionary<Material, VertexPool> vertexPools = new Dictionary<Material, VertexPool>();
	List<VertexPool> vertexPoolMaxs = new List<VertexPool>();
	#endregion

	public void Init()
	{
		// Sets the Unity cache limit to 200 MB on every call; the _initialized flag does not guard
		// it.
		Caching.maximumAvailableDiskSpace = 209715200L; //200MB
		if (_initialized == false)
		{
			_initialized = true;
		}
	}

	#region Pooling Objects
	public void ClearPooling()
	{
		poolingObjectLists.Clear();
	}

	/// <summary>
	/// Appends without deactivating the object; the caller is expected to have disabled it, since
	/// CreateObject reactivates it on reuse.
	/// </summary>
	public void AddPoolingObject(GameObject obj, string prefabname)
	{
		if (poolingObjectLists.ContainsKey(prefabname) == false)
		{
			poolingObjectLists.Add(prefabname, new List<GameObject>());
		}
		List<GameObject> lists = poolingObjectLists[prefabname];
		lists.Add(obj);
	}

	/// <summary>
	/// Returns a pooled instance when auto_pooling is set and one is waiting, else instantiates the
	/// prefab under parent (or under the UI root when parent is null); returns null if there is no
	/// root or the prefab cannot be found.
	/// </summary>
	public GameObject CreateObject(string bundlename, string prefabname, GameObject parent = null, bool auto_pooling = false)
	{
		if (parent == null)
		{
			parent = UIManager.Instance.uiRoot;
			if (parent == null)
			{
				GameManager.Instance.Log("Error On CreateObject(). There is no root!");
				return null;
			}
		}

		GameObject obj = null;

		// A pooled object keeps whatever parent it already has; the parent argument is applied
		// only to fresh instances.
		if (auto_pooling && poolingObjectLists.ContainsKey(prefabname))
		{
			List<GameObject> lists = poolingObjectLists[prefabname];
			if (lists.Count > 0)
			{
				obj = lists[0];
				obj.SetActive(true);
				lists.RemoveAt(0);
			}
		}

		// Falls back to LoadPrefab, which checks loaded bundles first and then Resources.
		if (obj == null)
		{
			UnityEngine.Object prefab = LoadPrefab(bundlename, prefabname);
			if (prefab == null)
			{
				GameManager.Instance.PrintCallstack(gameObject);
				GameManager.Instance.Log("Object not exists! name: "+bundlename+"/"+prefabname);
				return null;
			}
			
			obj = InstantiateGameObject(parent, prefab);
		}

		if (obj == null)
			return null;

		return obj;
	}
	#endregion

	#region Downloading Bundle Files
	/// <summary>
	/// Sends the OS and market names to the login server; the reply arrives in
	/// ProcessNetworkMessage with order "get_app_info". Repeat calls are ignored while a request is
	/// pending or after a reply.
	/// </summary>
	public void GetAppInfo()
	{
		if (getappinfo == false && gettingappinfo == false)
		{ 
			gettingappinfo = true;
			
			WWWForm form = new WWWForm();
			form.AddField("osname", GenericSingleton<AppInfo>.Instance.osName);
			form.AddField("marketname", GenericSingleton<AppInfo>.Instance.appMarket);

			NetworkManager.Instance.SendPacketToLoginServer(this, "get_app_info", form, true);
		}
	}

	/// <summary>
	/// True only after the reply arrived and the client version was not older than the server
	/// version.
	/// </summary>
	public bool IsVersionCheckOk()
	{
		if (getappinfo && appversionok)
			return true;
		return false;
	}

	public bool IsLoadingOk()
	{
		if (!fileDownloading && fileDownloaded)
			return true;
		return false;
	}

	/// <summary>
	/// Read-and-clear: returns true at most once per completed bundle step.
	/// </summary>
	public bool GetDownloadStepChanged()
	{
		bool ret = downloadStepChanged;
		downloadStepChanged = false;
		return ret;
	}

	public int GetLoadingTotal()
	{
		return fileDownloadingTotal;
	}
	
	public int GetLoadingCurrent()
	{
		return fileDownloadingCurrent;
	}
	
	public int GetLoadingProgress()
	{
		return fileDownloadingProgress;
	}
	
	public string GetLoadingState()
	{
		return loadingState;
	}

	/// <summary>
	/// Handles the app-info reply: stores maintenance state and notices, checks the version, and
	/// records every listed bundle in assetBundles.
	/// </summary>
	public override void ProcessNetworkMessage(string order, JSONNode data)
	{
		if (order == "get_app_info")
		{
			int appversion = data["appversion"].AsInt;
			GenericSingleton<AppInfo>.Instance.maintainance = data["maintainance"].AsInt;
			List<int> noticeIds = GameUtils.GetPacketIntList(data["notice_ids"].Value);
			List<string> noticeContexts = GameUtils.GetPacketStringList(data["notice_contexts"].Value);
			// Notice ids and texts are paired by index, so both lists are expected to have the
			// same length.
			for(int i = 0; i < noticeIds.Count; i++)
			{
				GameNoticeInfo noticeInfo = new GameNoticeInfo();
				noticeInfo.notice_id = noticeIds[i];
				noticeInfo.notice_context = noticeContexts[i];
				GameManager.Instance.gameNoticeInfos.Add(noticeInfo);
			}
			List<string> filenames = GameUtils.GetPacketStringList(data["filenames"].Value);
			List<int> fileversions = GameUtils.GetPacketIntList(data["fileversions"].Value);
			List<string> downloadurls = GameUtils.GetPacketStringList(data["downloadurls"].Value);
			
			GameManager.Instance.Log("ClientAppVersion : "+GenericSingleton<AppInfo>.Instance.appVersion);
			GameManager.Instance.Log("ServerAppVersion : "+appversion);
			// An older client gets the update popup and appversionok stays false; the bundle list
			// below is still recorded and getappinfo still turns true.
			if (GenericSingleton<AppInfo>.Instance.appVersion < appversion)
			{
				GameObject confirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
				if (confirmPopup != null)
				{
					confirmPopup.SetActive(true);
					confirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickGotoUpdateApp", "앱의 최신 버전을 다운로드 받아주세요.\n앱이 업데이트 되지 않거나 이 창이 계속 보인다면 스마트폰을 재부팅하고 앱을 업데이트 해보세요.");
				}
			}
			else
				appversionok = true;

			//load asset bundles.
			for (int i = 0, imax = filenames.Count; i < imax; i++)
			{
				// Filenames, versions and URLs are three parallel lists joined by index; a
				// repeated filename makes Dictionary.Add throw.
				BundleFileInfo bf = new BundleFileInfo();
				bf.filename = filenames[i];
				bf.fileversion = fileversions[i];
				bf.downloadurl = downloadurls[i];
				assetBundles.Add(bf.filename, bf);

				GameManager.Instance.Log("Bundle file Info : "+bf.filename+", version "+bf.fileversion+", "+bf.downloadurl);
			}

			// Releases CoDownloadBundleFiles, which spins until getappinfo is true.
			gettingappinfo = false;
			getappinfo = true;
		}
		else
			base.ProcessNetworkMessage(order, data);
	}

	public void OnClickGotoUpdateApp()
	{
		Application.OpenURL("market://details?id=com.Ralmevio.AgeOfGalaxy");
		Application.Quit();
	}
	/// <summary>
	/// Clears Unity's cache before quitting, so the next start downloads again.
	/// </summary>
	public void OnClickAbnormalExit()
	{
		Caching.CleanCache();
		Application.Quit();
	}

	//global asset file download start
	public void StartDownloadBundleFiles()
	{
		// Starts at most one download run; later calls do nothing once a run is active or
		// finished.
		if (!fileDownloaded && !fileDownloading)
		{
			fileDownloading = true;
			fileDownloadingProgress = 0;
			fileDownloadingCurrent = 0;
			fileDownloadingTotal = 0;
			StartCoroutine(CoDownloadBundleFiles());
		}
	}

	/// <summary>
	/// Two phases: first every bundle in assetBundles is made present in the file cache, then each
	/// permanent bundle is loaded; progress counters restart for each phase.
	/// </summary>
	IEnumerator CoDownloadBundleFiles()
	{
		yield return new WaitForSeconds(0.1f);
		
		// Waits one frame at a time until the server's bundle list has arrived.
		while (getappinfo == false)
		{
			yield return null;
		}

		//bundle file download start
		fileDownloadingCurrent = 0;
		fileDownloadingTotal = assetBundles.Count;
		loadingState = "downloading";
		foreach (KeyValuePair<string, BundleFileInfo> p in assetBundles)
		{
			// Progress at the start of each bundle, e.g. with 4 bundles and the second one next:
			// 100*1/4 = 25.
			fileDownloadingProgress = (100 * fileDownloadingCurrent) / fileDownloadingTotal; //0~100
			
			yield return StartCoroutine(CoDownloadBundleFile(p.Value.filename, p.Value.downloadurl, p.Value.fileversion));
			// CoDownloadBundleFile sets "error" on a failed download and shows the exit popup; the
			// run stops here and never sets fileDownloaded.
			if (loadingState == "error")
				yield break; //download failed: loading stops at the popup
			
			fileDownloadingCurrent++;
			downloadStepChanged = true;//next bundle
		}
		//file download end
		
		//load permanant assets
		fileDownloadingProgress = 100;//0~100
		// Second phase counters: the total becomes the number of permanent bundle names set
		// through SetPermanentBundles.
		fileDownloadingCurrent = 0;
		fileDownloadingTotal = permanent_bundlenames.Count;
		loadingState = "loading";
		// Each load goes through CoLoadBundleFile with permanent set, so these bundles are never
		// stamped for unloading.
		for (int i = 0, imax = permanent_bundlenames.Count; i < imax; i++)
		{
			fileDownloadingProgress = (100 * fileDownloadingCurrent) / fileDownloadingTotal; //0~100
			
			yield return StartCoroutine(CoLoadBundleFile(permanent_bundlenames[i], true));
			fileDownloadingCurrent++;
			downloadStepChanged = true;//next bundle
		}
		//permanant asset load end
		
		fileDownloadingProgress = 100;//0~100
		fileDownloading = false;
		fileDownloaded = true;
		// From here on, text assets in later bundle loads are no longer passed to LoadGameXml.
		xmlLoaded = true; //in progress loading bundle, xmlLoaded is assigned "true"
	}

	/// <summary>
	/// Makes sure one bundle version exists in the file cache, deleting the previously cached
	/// version first and downloading only when the file is missing; progress moves from this
	/// bundle's start share to its end share.
	/// </summary>
	public IEnumerator CoDownloadBundleFile(string bundlename, string url, int version)
	{
		// Bundle i of n covers 100*i/n to 100*(i+1)/n, e.g. the second of 4 covers 25 to 50.
		int minProgress = (100 * fileDownloadingCurrent) / fileDownloadingTotal;
		int maxProgress = (100 * (fileDownloadingCurrent + 1)) / fileDownloadingTotal;
		loadingState = "downloading";

		fileDownloadingProgress = minProgress;

		// Cache file name carries the version, e.g. "ui" at version 3 is "ui_v3", so a new server
		// version gives a new file.
		string cachefilename = bundlename+"_v"+version;

		//delete old file in cache.
		if (PlayerPrefs.HasKey("BundleFile_" + bundlename))
		{
			// PlayerPrefs remembers the last cached name per bundle; if it was "ui_v2" and the
			// server now says version 3, the old file is deleted.
			string oldfilename = PlayerPrefs.GetString("BundleFile_" + bundlename);
			if (oldfilename != cachefilename)
			{
				if (GameUtils.ExistFileInCache(oldfilename) == true)
					GameUtils.DeleteFileInCache(oldfilename);
			}
		}
		//-----------

		if (GameUtils.ExistFileInCache(cachefilename) == false)
		{
			// Download is skipped entirely when the versioned file is already cached.
			WWW www = new WWW(url);
			while (!www.isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			yield return www;
			// Only a non-empty body with no error is written and recorded in PlayerPrefs; anything
			// else counts as a failure.
			if ((www.error == null) && (www.bytes != null) && (www.bytes.Length > 0))
			{
				GameUtils.WriteFileInCache(cachefilename, www.bytes);
				PlayerPrefs.SetString("BundleFile_" + bundlename, cachefilename);
				PlayerPrefs.Save();
			}
			else
			{
				GameManager.Instance.Log("bundle could not be cached : " + url);
				GameManager.Instance.Log("bundle errer : " + www.error);
				// This state is what makes CoDownloadBundleFiles stop after this call returns.
				loadingState = "error";
				GameObject confirmPopup = UIManager.Instance.GetInstantPanelPopup("System", "ConfirmPopupSystem", true);
				if (confirmPopup != null)
				{
					confirmPopup.SetActive(true);
					confirmPopup.GetComponent<ConfirmPopup>().Init(gameObject, "OnClickAbnormalExit", "추가 파일을 다운로드하지 못했습니다.\n네트워크 상태를 확인한 후 앱을 다시 실행해 주세요.");
				}
			}
			
			www.Dispose();
			www = null;
		}

		// Set even after a failure, so the bar still advances to this bundle's end share.
		fileDownloadingProgress = maxProgress;
	}

	/// <summary>
	/// Public entry for loading one bundle: waits until no load or unload is running, then runs the
	/// critical loader and waits for it to finish.
	/// </summary>
	public IEnumerator CoLoadBundleFile(string bundlename, bool permanent = false)
	{
		while (bundle_loading || bundle_unloading)
		{
			yield return new WaitForEndOfFrame();
		}

		// Unity runs a started coroutine up to its first yield at once, so bundle_loading is
		// already true on the next line; if the loader ends without yielding, the wait below is
		// skipped.
		StartCoroutine(CoLoadBundleFileCritical(bundlename, permanent));

		while (bundle_loading)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Loads one cached bundle, records its GameObjects in loadedPrefabs and forwards text assets
	/// while xmlLoaded is false; does nothing if the name is unknown or the bundle is already
	/// marked loaded.
	/// </summary>
	IEnumerator CoLoadBundleFileCritical(string bundlename, bool permanent)
	{
		bundle_loading = true;
		
		foreach (KeyValuePair<string, BundleFileInfo> p in assetBundles)
		{
			if (bundlename == p.Value.filename && p.Value.loaded == false)
			{
				p.Value.loaded = true;
				p.Value.permanent = permanent;
				// Only non-permanent bundles take a new use stamp, e.g. the third such load gets
				// recent_use 3.
				if (permanent == false)
				{
					bundle_use_count++;
					p.Value.recent_use = bundle_use_count;
				}

				string cachefilename = bundlename + "_v" + p.Value.fileversion;
				string url = p.Value.downloadurl;

				// The bundle is read from the file written by CoDownloadBundleFile; if that file
				// is absent, no objects are loaded.
				if (GameUtils.ExistFileInCache(cachefilename) == true)
				{
					byte[] assetbyte = GameUtils.ReadFileInCache(cachefilename);
					AssetBundleCreateRequest abc = AssetBundle.CreateFromMemory(assetbyte);
					while (!abc.isDone)
					{
						yield return new WaitForEndOfFrame();
					}
					yield return abc; //wait for one more frame.
					assetbyte = null;
					if (abc.assetBundle == null)
					{
						GameManager.Instance.Log("bundle " + bundlename + " could not be created from cache");
						// Clearing the flag lets a later call try this bundle again.
						p.Value.loaded = false;
					}
					else
					{
						GameManager.Instance.Log("bundle " + bundlename + " prepared");
						//load all objects
						UnityEngine.Object[] objects = abc.assetBundle.LoadAll();
						int loading_total = objects.Length;
						int loading_now = 0;
						string objectname = string.Empty;
						// Every object in the bundle is loaded at once; only GameObjects and
						// TextAssets are used.
						foreach (UnityEngine.Object obj in objects)
						{
							loading_now++;
							if (obj.GetType() == typeof(GameObject))
							{
								objectname = (bundlename + "/" + obj.name).ToLower();
								// On a name clash the first object stays and the newcomer is only
								// logged.
								if (loadedPrefabs.ContainsKey(objectname) == false)
								{
									PrefabInfo pi = new PrefabInfo();
									pi.bundleFileInfo = p.Value;
									pi.bundlename = bundlename.ToLower();
									pi.objectname = objectname;
									pi.obj = obj;
									loadedPrefabs.Add(objectname, pi);
								}
								else
								{
									GameManager.Instance.Log("Same name object detected!! (" + obj.GetType().ToString() + ": " + bundlename + "/" + obj.name + ")");
								}
							}
							else if (obj.GetType() == typeof(TextAsset) && !xmlLoaded)
							{
								GameManager.Instance.LoadGameXml(obj.name, (TextAsset)obj);
							}
						}

						yield return new WaitForEndOfFrame();
						
						// Unload(false) frees the bundle container but keeps the loaded assets
						// referenced from loadedPrefabs.
						abc.assetBundle.Unload(false); //keep assets
					}

					abc = null;
				}

				// Filenames are dictionary keys, so at most one entry can match and the search
				// stops.
				break;
			}
		} //foreach end

		bundle_loading = false;
	}

	//unload all bundle files using
	public void UnloadBundleFiles()
	{
		cachedAtlas.Clear();
		StartCoroutine(CoUnloadBundleFiles());
	}

	/// <summary>
	/// Waits for any running load or unload, runs the critical unloader and waits until it ends,
	/// the same handshake as CoLoadBundleFile.
	/// </summary>
	public IEnumerator CoUnloadBundleFiles()
	{		
		while (bundle_loading || bundle_unloading)
		{
			yield return new WaitForEndOfFrame();
		}
		
		StartCoroutine(CoUnloadBundleFilesCritical());
		
		while (bundle_unloading)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Marks old non-permanent bundles as not loaded and removes their entries from loadedPrefabs,
	/// one per frame.
	/// </summary>
	IEnumerator CoUnloadBundleFilesCritical()
	{
		bundle_unloading = true;

		foreach (KeyValuePair<string, BundleFileInfo> p in assetBundles)
		{
			if (p.Value.loaded && p.Value.permanent == false)
			{
				// Keeps stamps above count minus 5; with bundle_use_count 12, stamps 8 to 12 stay
				// and stamp 7 or lower is dropped.
				if (p.Value.recent_use > bundle_use_count-5) //remain recent 5 bundles.
				{
					continue;
				}

				p.Value.loaded = false;
				string bundlename = p.Value.filename.ToLower();
				
				// Matches are collected first because a Dictionary cannot be changed while it is
				// being enumerated.
				List<PrefabInfo> dels = new List<PrefabInfo>();//delete temp list
				foreach (KeyValuePair<string, PrefabInfo> p2 in loadedPrefabs)
				{
					if (p2.Value.bundlename == bundlename)
					{
						dels.Add(p2.Value);
					}
				}
				
				foreach (PrefabInfo info in dels)
				{
					yield return new WaitForEndOfFrame();

					// Entries from Resources have a null bundlename and are never removed here.
					loadedPrefabs.Remove(info.objectname);
				}
			}
		}
		bundle_unloading = false;
	}
	#endregion

	#region Prefab
	/// <summary>
	/// Returns a cached object by lowercase key, else loads it from Resources and caches it;
	/// returns null if neither has it.
	/// </summary>
	public UnityEngine.Object LoadPrefab(string bundlename, string prefabname)
	{
		UnityEngine.Object ret = null;
		string combinedname = string.Empty;

		// A null bundle name means a plain resource path; otherwise the key is "bundle/prefab".
		if(bundlename == null)
		{
			// from resource folder
			combinedname = prefabname.ToLower();
			if (loadedPrefabs.ContainsKey(combinedname) == true)
			{
				ret = loadedPrefabs[combinedname].obj;
			}
		}
		else
		{
			// from bundle folder
			combinedname = (bundlename+"/"+prefabname).ToLower();
			if (loadedPrefabs.ContainsKey(combinedname) == true)
			{
				ret = loadedPrefabs[combinedname].obj;
				// Using a bundle prefab refreshes its bundle's stamp to the current count, which
				// protects it from the next unload.
				if (loadedPrefabs[combinedname].bundleFileInfo != null)
					loadedPrefabs[combinedname].bundleFileInfo.recent_use = bundle_use_count;
			}
		}
		
		if (ret == null)
		{
			if(bundlename == null)
			{
				// from resource folder
				ret = Resources.Load(prefabname);
				// Resources.Load gets the path in its given case while the cache key is
				// lowercased, so later lookups match in any case.
				if (ret != null)
				{
					combinedname = prefabname.ToLower();
					PrefabInfo pi = new PrefabInfo();
					pi.objectname = combinedname;
					pi.obj = ret;
					loadedPrefabs.Add(combinedname, pi);
				}
			}
			else
			{
				// from bundle folder
				ret = Resources.Load(bundlename+"/"+prefabname);
				if (ret != null)
				{
					combinedname = (bundlename + "/" + prefabname).ToLower();
					PrefabInfo pi = new PrefabInfo();
					pi.objectname = combinedname;
					pi.obj = ret;
					loadedPrefabs.Add(combinedname, pi);
				}
			}
		}
		
		return ret;
	}

	#endregion

	/// <summary>
	/// Keeps the caller's list object itself; it is read in the second phase of
	/// CoDownloadBundleFiles.
	/// </summary>
	public void SetPermanentBundles(List<string> _permanent_bundlenames)
	{
		permanent_bundlenames = _permanent_bundlenames;
	}

	#region UI Atlas Sprites

	/// <summary>
	/// Records which bundle holds an atlas; CoSetSpriteAtlas uses it to load that bundle on demand.
	/// </summary>
	public void SetAtlasBundleName(string atlas, string bundlename)
	{
		if (atlasbundles.ContainsKey(atlas) == false)
			atlasbundles.Add(atlas, bundlename.ToLower());
	}

	public string GetAtlasFromBundleName(string atlas)
	{
		if (atlasbundles.ContainsKey(atlas))
			return atlasbundles[atlas];
		return null;
	}

	/// <summary>
	/// Returns the UIAtlas component from the atlas prefab, caching it, and refreshes the owning
	/// bundle's stamp; null when the atlas is unregistered or its bundle is not loaded.
	/// </summary>
	public UIAtlas GetAtlasFromBundle(string atlas)
	{
		//cached atlas
		if (cachedAtlas.ContainsKey(atlas))
		{
			if (atlasbundles.ContainsKey(atlas))
			{
				string combinedname = (atlasbundles[atlas]+"/"+atlas).ToLower();
				if (loadedPrefabs.ContainsKey(combinedname) && loadedPrefabs[combinedname].bundleFileInfo != null)
						loadedPrefabs[combinedname].bundleFileInfo.recent_use = bundle_use_count;
			}

			return cachedAtlas[atlas];
		}

		//cache atlas
		if (atlasbundles.ContainsKey(atlas))
		{
			string combinedname = (atlasbundles[atlas]+"/"+atlas).ToLower();
			if (loadedPrefabs.ContainsKey(combinedname))
			{
				if (loadedPrefabs[combinedname].bundleFileInfo != null)
					loadedPrefabs[combinedname].bundleFileInfo.recent_use = bundle_use_count;

				// The cached object is taken to be a GameObject carrying a UIAtlas component.
				UIAtlas retatlas = ((GameObject)loadedPrefabs[combinedname].obj).GetComponent<UIAtlas>();
				cachedAtlas.Add(atlas, retatlas);
				return retatlas;
			}
		}

		return null;
	}

	//load atlas sprite
	public void SetSpriteAtlas(string atlas, UISprite sprite, bool makePixelPerfect = false, float makePixelPerfectScale = 1)
	{
		// When the atlas is not loaded yet, a coroutine loads its bundle and assigns it later;
		// otherwise the atlas is set now and optionally made pixel-perfect and rescaled.
		if (sprite != null)
		{
			sprite.atlas = ResourceManager.Instance.GetAtlasFromBundle(atlas);
			if (sprite.atlas == null)
			{
				StartCoroutine(CoSetSpriteAtlas(atlas, sprite, makePixelPerfect, new Vector3(makePixelPerfectScale, makePixelPerfectScale, makePixelPerfectScale)));
			}
			else if (makePixelPerfect)
			{
				sprite.MakePixelPerfect();
				sprite.transform.localScale = new Vector3(makePixelPerfectScale, makePixelPerfectScale, makePixelPerfectScale);
			}
		}
	}

	/// <summary>
	/// Loads the atlas's bundle if one is registered, then retries the lookup; sprite.atlas may
	/// still end up null.
	/// </summary>
	public IEnumerator CoSetSpriteAtlas(string atlas, UISprite sprite, bool makePixelPerfect, Vector3 makePixelPerfectScale)
	{
		if (sprite != null)
		{
			string bundlename = ResourceManager.Instance.GetAtlasFromBundleName(atlas);
			if (bundlename != null)
			{
				yield return StartCoroutine(ResourceManager.Instance.CoLoadBundleFile(bundlename));
			}
			sprite.atlas = ResourceManager.Instance.GetAtlasFromBundle(atlas);

			if (makePixelPerfect)
			{
				sprite.MakePixelPerfect();
				sprite.transform.localScale = makePixelPerfectScale;
			}
		}
	}
	#endregion

	/// <summary>
	/// Instantiates the prefab and, when a parent is given, resets the local transform and copies
	/// the parent's layer.
	/// </summary>
	public GameObject InstantiateGameObject(GameObject parent, UnityEngine.Object prefab)
	{
		GameObject retobj = GameObject.Instantiate(prefab) as GameObject;		
		if (retobj != null)
		{
			if(parent!=null)
			{
				Transform retnode = retobj.transform;
				// Parenting first makes the following local values relative to the parent.
				retnode.parent = parent.transform;
				retnode.localPosition = Vector3.zero;
				retnode.localRotation = Quaternion.identity;
				retnode.localScale = Vector3.one;
				retobj.layer = parent.layer;
			}
		}
		
		return retobj;
	}

	#region VertexPool
	/// <summary>
	/// Drops references to all pools and the mesh parent; the mesh GameObjects themselves are left
	/// in place.
	/// </summary>
	public void ClearVertexPools()
	{
		objPoolMeshParent = null;
		vertexPools.Clear();
		vertexPoolMaxs.Clear();
	}

	public void SetVertextPoolMeshParent(GameObject _objPoolMeshParent)
	{
		objPoolMeshParent = _objPoolMeshParent;
	}

	/// <summary>
	/// Returns the existing pool for a material while it holds fewer than 7000 used vertices;
	/// otherwise the full pool is retired to vertexPoolMaxs and a new mesh object and pool are
	/// created. SetVertextPoolMeshParent must have been called first, because the new object takes
	/// its layer and parent from that object.
	/// </summary>
	public VertexPool CreateVertextPool(Material material, int size)
	{
		if (this.vertexPools.ContainsKey(material))
		{
			if (this.vertexPools[material].GetVertexUsed() < 7000) // max나 그 이하 숫자는 다른 프로그램의 버텍스 사이즈와 비교 후 결정한다.
				return this.vertexPools[material];

			vertexPoolMaxs.Add(this.vertexPools[material]);
			this.vertexPools.Remove(material);
		}

		GameObject go = new GameObject("MeshObjectForVertextPool: " + material.name);
		go.layer = objPoolMeshParent.layer;
		go.SetActive(true);
		go.transform.parent = objPoolMeshParent.transform;
		go.transform.localPosition = Vector3.zero;

		Mesh mesh = new Mesh();
		VertexPool result = new VertexPool(go, mesh, material, size);
		
		this.vertexPools.Add(material, result);
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		
		MeshRenderer meshRender = go.AddComponent<MeshRenderer>();
		meshRender.castShadows = false;
		meshRender.receiveShadows = false;
		meshRender.renderer.sharedMaterial = material;
		meshFilter.sharedMesh = result.Mesh;
		
		return result;
	}

	/// <summary>
	/// Drives every pool once per frame, including retired full ones, so their meshes keep being
	/// updated.
	/// </summary>
	void LateUpdate()
	{
		foreach (KeyValuePair<Material, VertexPool> p in this.vertexPools)
		{
			if (null != p.Value)
				p.Value.LateUpdate();
		}

		for (int i = 0, imax = vertexPoolMaxs.Count; i < imax; i++)
		{
			if (null != vertexPoolMaxs[i])
				vertexPoolMaxs[i].LateUpdate();
		}
	}
	#endregion

	#region Check Texture Memory
	/// <summary>
	/// Logs each texture in memory with a running total, e.g. with 3 textures the last array entry
	/// is listed first as "Size#1".
	/// </summary>
	public void PrintAllTextureMemory()
	{
		UnityEngine.Object[] objs = Resources.FindObjectsOfTypeAll(typeof(Texture));
		string text = string.Empty;
		int totalMem = 0;
		// Walks backwards, so the label objs.Length-i counts 1, 2, 3 and the total is shown in
		// whole kilobytes.
		for(int i = objs.Length-1; i >= 0; i--)
		{
			totalMem += Profiler.GetRuntimeMemorySize(objs[i]);
			text += objs[i].GetType().ToString();
			text += " Size#";
			text += (objs.Length-i);
			text += " : ";
			text += objs[i].name;
			text += " / Instance ID : ";
			text += objs[i].GetInstanceID();
			text += " / Mem : ";
			text += Profiler.GetRuntimeMemorySize(objs[i]);
			text += "B / Total : ";
			text += totalMem/1024;
			text += "KB ";
			text += "\n";
		}
		GameManager.Instance.Log("Texture2D Inspect: " + text.ToString());
	}
	#endregion
}
#endregion
