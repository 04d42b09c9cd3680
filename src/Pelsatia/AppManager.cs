namespace Pelsatia {
using UnityEngine;

using System;
using System.Collections;

public class AppManager : AppManagerBase< AppManager >
{
    //###############################
    // ### ENUMS / STRUCTS / CLASSES ###
    //###############################
    public enum Platform {
        NONE,
        WINDOWS,
        OSX,
        LINUX,
        IOS,
        GOOGLE,
        AMAZON,
        FIRE_TV,
        XBOX,
        PS3,
        WII,
        WEB,
        OUYA,
        GAMESTICK,
        SHIELD,
        CHINA_360,
        CHINA_UNIONPAY,
    } 
    
    public enum Target {
        NONE,
        WINDOWS,    
        OSX,
        LINUX,
        IOS,    
        ANDROID,    
        XBOX,
        PS3,
        WII,
        WEB,
    }
    
    public enum Pitch {
        NONE,
        SD,
        HD,
    }
    
    public enum Runtime {
        NONE,
        DEVELOPMENT,
        PRODUCTION,
    }
    
    public enum Versioning {
        UNKNOWN,
        OFFLINE,
        MISMATCH,
        MATCH,
    }
    
    public enum Storage {
        RESOURCE,
        PERSISTENT,
        CDN,
    }
    
    public enum Variant {
        NONE,           // single file
        RUNTIME,
        PLATFORM,
        TARGET,         // per platform target
        TARGET_VERSION,
        TARGET_PITCH,
        TARGET_PITCH_VERSION,
    }
    
    public enum Format {
        TEXT,
        XML,
        SCRIPTABLE,
        PREFAB,
        BUNDLE,
    }
    
    public enum LoadResult {
        LOADED,
        NO_NETWORK,
        TIMEOUT,
        CANCELLED,
        FILE_MISSING,
        HTTP_ERROR,
    }
    
    public class State {
        public State(Platform platform, Target target, Pitch pitch, Runtime runtime) {
            this.platform = platform;
            this.target = target;
            this.pitch = pitch;
            this.runtime = runtime;
        }
        
        public Platform platform { get; private set; }
        public Target target { get; private set; }
        public Pitch pitch { get; private set; }
        public Runtime runtime { get; private set; }
        
        public override string ToString() {
            return platform + ":" + target + ":" + pitch + ":" + runtime;
        }
    }
    
    public class LoadBaseParameters {
        public LoadBaseParameters(AppAssetInfo asset, object loadData) {
            assetInfo = asset;
            data = loadData;
            result = LoadResult.FILE_MISSING;
        }
        
        public AppAssetInfo assetInfo { get; private set; }
        public object data { get; private set; }
        public LoadResult result { get; protected set; }
        
        // http://forum.unity3d.com/threads/what-are-error-codes.7521/
        protected void ParseHttpError(string error) {
            if(error != null) {
                string lowerError = error.ToLower();
                if(lowerError.Contains("404") && lowerError.Contains("not found")) {
                    result = LoadResult.FILE_MISSING;
                } else if(lowerError.Contains("java.io") && lowerError.Contains("filenotfound")) {
                    result = LoadResult.FILE_MISSING;
                } else {
                    result = LoadResult.HTTP_ERROR;
                }
            } else {
                result = LoadResult.HTTP_ERROR;
            }
        }
    }
    
    public class LoadTextParameters : LoadBaseParameters
    {
        public LoadTextParameters(AppAssetInfo asset, object loadData) : base(asset, loadData) 
        {
            text = null;
        }
        
        public string text { get; private set; }
        
        public void SetText(string loadText) {
            text = string.IsNullOrEmpty(loadText) ? null : string.Copy(loadText);
            result = (text != null) ? LoadResult.LOADED : LoadResult.FILE_MISSING;
        }
        
        public void SetHttpError(string error) {
            text = null;
            ParseHttpError(error);
        }
        
        public void SetError(LoadResult loadResult) {
            text = null;
            result = loadResult;
        }
    }
    
    public class LoadBundleParameters : LoadBaseParameters
    {
        public LoadBundleParameters(AppAssetInfo asset, AppBundleInfo bundle, object loadData) : base(asset, loadData)
        {
            bundleInfo = bundle;
            bundle = null;
        }
        
        public AppBundleInfo bundleInfo { get; private set; }
        public AssetBundle bundle { get; private set; }
        
        public void SetBundle(AssetBundle loadBundle) {
            bundle = loadBundle;
            result = (bundle != null) ? LoadResult.LOADED : LoadResult.FILE_MISSING;
        }
        
        public void SetHttpError(string error) {
            bundle = null;
            ParseHttpError(error);
        }
        
        public void SetError(LoadResult loadResult) {
            bundle = null;
            result = loadResult;
        }
    }
    
    public delegate void VersionCallback(Versioning versioning);
    
    //###############################
    // ### CONSTANTS ###
    //###############################
    public const string PROJECT_NAME = "BellesWar";
    private const string PROJECT_VERSION = "3.0";
        
    // Debugging override
    private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
    private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
    private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;    
    
    private const string UPDATE_URL_FALLBACK = "http://www.gamestudio.example/portfolios/belles-war/";
    public const string FEATURE = "App";
    
    public const string TEXT_EXT = ".txt";
    public const string XML_EXT = ".xml";
    public const string SCRIPTABLE_EXT = ".asset";
    public const string PREFAB_EXT = ".prefab";
    public const string BUNDLE_EXT = ".unity3d";
    
    const string SUFFIX_DEV = "Dev";
    const string SUFFIX_PROD = "Prod";
    const string SUFFIX_HD = "Hd";
    const string SUFFIX_SD = "Sd";

    const int VERSION_TIMEOUT = 4000;

    //###############################
    // ### PUBLIC INSTANCE VARIABLES ###
    //###############################
    
    private AppInfo m_info = null;
    private AppLocalInfo m_localInfo = null;
    private AppBuild m_build = null;
    
    private BellesWar.Cheats m_cheats = new BellesWar.Cheats();
    private BellesWar.EasterEggs m_easterEggs = new BellesWar.EasterEggs();

    public BellesWar.Cheats cheats { get { return m_cheats; } }
    public BellesWar.EasterEggs easterEggs { get { return m_easterEggs; } }

    public string baseUrl
    {
        get { return (m_info != null) ? m_info.m_baseUrl : string.Empty; }
    }

    static bool s_forceOffline = false;

    public static bool isOnlineAvailable
    {
        get { return !s_forceOffline && isNetworkReachable && ((versioning == Versioning.MATCH) || (versioning == Versioning.UNKNOWN)); }
    }

    public static void SetForceOffline()
    {
        Debug.LogError("OFFLINE");
        s_forceOffline = true;
    }

    public static Runtime currentRuntime
    {
        get { return Debug.isDebugBuild ? Runtime.DEVELOPMENT : Runtime.PRODUCTION; }
    }
    
    public static Platform currentPlatform
    {
#if UNITY_IOS
        get { return Platform.IOS; }
#elif AMAZON
        get { return Platform.AMAZON; }
#elif OUYA
        get { return Platform.OUYA; }
#elif GAMESTICK
        get { return Platform.GAMESTICK; }
#elif SHIELD
        get { return Platform.SHIELD; }
#else
        get { return Platform.GOOGLE; }
#endif
    }

    public static Target currentTarget
    {
        get { return TargetFromPlatform(currentPlatform); }
    }
    
    public static string version
    {
        get { return PROJECT_VERSION; }
    }

    public static Versioning versioning { get; private set; }

    public int revision
    {
        get { return (m_info != null) ? m_info.m_revision : -1; }
    }
    
    string m_buildDeviceName = "UNKNOWN";
    public string buildDeviceName
    {
        get { return m_buildDeviceName; }
    }
    
    // Pretty string of the revision, with local build if it's 0
    // If there is a missing app info resource or invalid negative revision an error is logged
    public string formattedRevision
    {
        get {
            int rev = revision;
            
            if(rev > 0) {
                return string.Format("v{0}.{1}", version, rev);
            } else if(rev == 0) {
                return buildDeviceName + " local build";
            } else if(rev == -1) {
                m_debug.LogError("Missing app info", DebugFilter.FILE_INFO);
                return "ERROR/UNINITIALIZED";
            } else {
                m_debug.LogError("App info revision number is some weird negative number", DebugFilter.FILE_INFO);
                return "ERROR";
            }
        }
    }

    public string updateUrl
    {
        get
        {
            if(m_info != null) {
                foreach(AppInfo.PlatformInfo info in m_info.m_platform) {
                    if(info.m_platform == currentPlatform) {
                        return info.m_updateUrl;
                    }
                }
            }
            
            return UPDATE_URL_FALLBACK;
        }
    }
    
    public string cdnRoot
    {
        get { return (m_build != null) ? m_build.m_cdnRoot : string.Empty; }
    }
    
    public Pitch currentPitch
    {
        get { return Pitch.SD; }
    }
    
    public State currentState
    {
        get { return new State(currentPlatform, currentTarget, currentPitch, currentRuntime); }
    }

    //###############################
    // ### PRIVATE INSTANCE VARIABLES ###
    //###############################
    
    private int m_versionMajor;
    private int m_versionMinor;


    static bool isNetworkReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    //###############################
    // ### CONSTRUCTOR ###
    //###############################
    
    public AppManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT, "|") {
    }
    
    //###############################
    // ### PUBLIC METHODS ###
    //###############################
    
    public void Initialize() {
        // Validate version
        if(!ParseVersion(PROJECT_VERSION, out m_versionMajor, out m_versionMinor)) {
            throw new Exception("AppManager version format is invalid");
        }

        // Expect appinfo to be overriden during first connect
        versioning = Versioning.UNKNOWN;
        
        // Load resources
        m_info = LoadScriptableResource<AppInfo>(AppInfo.AssetInfo());
        if(m_info == null) {
            throw new Exception("AppManager info load failed");
        }
        
        m_build = LoadScriptableResource<AppBuild>(AppBuild.AssetInfo());
        if(m_build == null) {
            throw new Exception("AppManager build load failed");
        }
        
        m_debug.LogVerbose("CDN: "+m_build.m_cdnRoot, DebugFilter.FILE_INFO);
        
        // Optionally load local info
        if(m_info.m_revision == 0) {
            m_localInfo = LoadPrefabResource<AppLocalInfo>(AppLocalInfo.AssetInfo());
            if(m_localInfo == null) {
                Debug.LogError("AppManager local info load failed");
            } else {
                m_buildDeviceName = m_localInfo.m_buildDeviceName;
            }
        }
    }
    
    public static Target TargetFromPlatform(Platform platform) {
        switch(platform) {
            case Platform.WINDOWS: return Target.WINDOWS;
            case Platform.OSX: return Target.OSX;
            case Platform.LINUX: return Target.LINUX;
            case Platform.IOS: return Target.IOS;
            case Platform.GOOGLE:
            case Platform.AMAZON:
            case Platform.FIRE_TV:
            case Platform.OUYA:
            case Platform.GAMESTICK:
            case Platform.SHIELD:
            case Platform.CHINA_360:
            case Platform.CHINA_UNIONPAY: return Target.ANDROID;
            case Platform.XBOX: return Target.XBOX;
            case Platform.PS3: return Target.PS3;
            case Platform.WII: return Target.WII;
            case Platform.WEB: return Target.WEB;
        }
        
        Debug.LogError("Unsupported Platform: " + platform);
        return Target.NONE;
    }
    
    public static Target TargetFromRuntime(RuntimePlatform runtime) {
        switch(runtime) {
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.MetroPlayerX64:
            case RuntimePlatform.MetroPlayerX86:
            case RuntimePlatform.MetroPlayerARM: return Target.WINDOWS;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXDashboardPlayer: return Target.OSX;
			case RuntimePlatform.LinuxPlayer: return Target.LINUX;
            case RuntimePlatform.IPhonePlayer: return Target.IOS;
            case RuntimePlatform.Android: return Target.ANDROID;
            case RuntimePlatform.XBOX360: return Target.XBOX;
            case RuntimePlatform.PS3: return Target.PS3;
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                return Target.WEB;
        }
        
        Debug.LogError("Unsupported RuntimePlatform: " + runtime);
        return Target.NONE;
    }
    
    public static bool IsPitchVariant(Variant variant) {
        switch(variant) {
            case Variant.TARGET_PITCH:
            case Variant.TARGET_PITCH_VERSION:
                return true;
        }
        
        return false;
    }
    
    public static bool IsVersionVariant(Variant variant) {
        switch(variant) {
            case Variant.TARGET_VERSION:
            case Variant.TARGET_PITCH_VERSION:
                return true;
        }
        
        return false;
    }
    
    public static string GetExtension(Format format) {
        switch(format) {
            case Format.TEXT: return TEXT_EXT;
            case Format.XML: return XML_EXT;
            case Format.SCRIPTABLE: return SCRIPTABLE_EXT;
            case Format.PREFAB: return PREFAB_EXT;
            case Format.BUNDLE: return BUNDLE_EXT;
        }
        
        Debug.LogError("Invalid format: " + format);
        return string.Empty;
    }
    
    public string GetAssetPath(AppAssetInfo info, Storage storage) {
        return GetAssetPath(info, currentState, storage);
    }
    
    public string GetAssetPath(AppAssetInfo info, State state, Storage storage) {
        string name = GetAssetName(info, state, storage);
        string root = GetAssetRoot(info, storage);
        
        return root + name;
    }
    
    public string GetAssetName(AppAssetInfo info, State state, Storage storage) {
        string error;
        if(!AppAssetInfo.Validate(info, out error))
        {
            m_debug.LogError(error, DebugFilter.FILE_INFO);
            return string.Empty;
        }

        string variantName;
        switch(info.variant) {
            case Variant.NONE: variantName = info.name; break;
            case Variant.RUNTIME: variantName = info.name + RuntimeSuffix(state.runtime); break;
            case Variant.PLATFORM: variantName = info.name + "_" + PlatformSuffix(state.platform); break;
            case Variant.TARGET:
            case Variant.TARGET_VERSION: variantName = info.name + "_" + TargetSuffix(state.target); break;
            case Variant.TARGET_PITCH:
            case Variant.TARGET_PITCH_VERSION: variantName = info.name + "_" + TargetSuffix(state.target) + PitchSuffix(state.pitch); break;
            default:
                m_debug.LogError("Invalid variant: " + info.variant, DebugFilter.FILE_INFO);
                return string.Empty;
        }
        
        if((storage != Storage.RESOURCE) && IsVersionVariant(info.variant)) {
            variantName += "_" + VersionSuffix();
        }
        
        string formatName = (info.format == Format.BUNDLE) || (storage != Storage.RESOURCE) ?
        GetExtension(info.format) : string.Empty;
        
        return variantName + formatName;
    }
    
    public string GetAssetRoot(AppAssetInfo info, Storage storage) {
        switch(storage) {
            case Storage.RESOURCE: return string.Format("{0}/", info.feature);
            case Storage.PERSISTENT: return string.Format("file://{0}/{1}/", Application.persistentDataPath, info.feature);
            case Storage.CDN:
                if(m_build != null) {
                    return m_build.m_cdnRoot;
                } else {
                    m_debug.LogError("CDN access with m_data = null", DebugFilter.FILE_INFO);
                    return string.Empty;
                }  
        }
        
        m_debug.LogError("Invalid storage: " + storage, DebugFilter.FILE_INFO);
        return string.Empty;
    }
    
    public T LoadScriptableResource<T>(AppAssetInfo info) where T : ScriptableObject {
        string resource = GetAssetPath(info, Storage.RESOURCE);
        if(info.format != Format.SCRIPTABLE) {
            m_debug.LogError("Scriptable resource " + typeof(T).ToString() + " " + resource + " invalid format " + info.format, DebugFilter.FILE_INFO);
        }

        T data = Resources.Load<T>(resource);
        
        if(data == null) {
            m_debug.LogError("Scriptable resource " + typeof(T).ToString() + " " + resource + " missing", DebugFilter.FILE_INFO);
        } else {
            m_debug.Log("Scriptable resource loaded: " + resource, DebugFilter.FILE_INFO);
        }
        
        return data;
    }
    
    public T LoadPrefabResource<T>(AppAssetInfo info) where T : Component {
        string resource = GetAssetPath(info, Storage.RESOURCE);
        if(info.format != Format.PREFAB) {
            m_debug.LogError("Prefab resource " + typeof(T).ToString() + " " + resource + " invalid format " + info.format, DebugFilter.FILE_INFO);
        }
        
        GameObject prefabObject = Resources.Load<GameObject>(resource);
        T component = null;
        
        if(prefabObject != null) {
            GameObject instanceObject = Instantiate(prefabObject) as GameObject;
            
            if(instanceObject != null) {
                component = instanceObject.GetComponent<T>();
                if(component == null) {
                    m_debug.LogError("Prefab resource " + typeof(T).ToString() + " " + resource + " component missing", DebugFilter.FILE_INFO);
                } else {
                    m_debug.Log("Prefab resource " + typeof(T).ToString() + " " + resource + " component missing", DebugFilter.FILE_INFO);
                }
            } else {
                m_debug.LogError("Prefab resource " + typeof(T).ToString() + " " + resource + " instance failed", DebugFilter.FILE_INFO);
            }
        } else {
            m_debug.LogError("Prefab resource loaded: " + resource, DebugFilter.FILE_INFO);
        }
        
        return component;
    }

    public void VersionVerification(CoroutineTracker tracker, VersionCallback callback)
    {
        LoadTextParameters versionParams = new LoadTextParameters(AppVersion.AssetInfo(), null);

        // Note this intentionally bypasses the host to ensure all versions match / are downloaded
        AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, versionParams, VERSION_TIMEOUT,
            new CoroutineManager.Iterator(LoadTextCdnOnlyRoutine),
            routine => {
                LoadTextParameters parameters = routine.parameter as LoadTextParameters;

                if (!routine.failed)
                {
                    switch (parameters.result)
                    {
                        case LoadResult.LOADED:
                            int cdnMajor, cdnMinor;
                            if (!ParseVersion(parameters.text, out cdnMajor, out cdnMinor))
                            {
                                Debug.LogError("CDN version invalid: " + parameters.text);
                                versioning = Versioning.MATCH;
                                break;
                            }

                            if (m_versionMajor > cdnMajor)
                            {
                                versioning = Versioning.MATCH;
                                break;
                            }

                            if (m_versionMajor < cdnMajor)
                            {
                                Debug.LogError("Version app major is older: " + parameters.text);
                                versioning = Versioning.MISMATCH;
                                break;
                            }

                            if (m_versionMinor < cdnMinor)
                            {
                                Debug.LogError("Version app minor is older: " + parameters.text);
                                versioning = Versioning.MISMATCH;
                                break;
                            }

                            versioning = Versioning.MATCH;
                            break;

                        case LoadResult.FILE_MISSING:
                            Debug.LogWarning("Versioning is disabled");
                            versioning = Versioning.MATCH;
                            break;

                        default:
                            Debug.LogError("Version download failed: " + parameters.result);
                            versioning = Versioning.OFFLINE;
                            break;
                    }
                }
                else
                {
                    Debug.LogWarning("Version coroutine failed: " + routine.state);
                    versioning = Versioning.OFFLINE;
                }

                if (callback != null)
                {
                    callback(versioning);
                }
            });
    }

    public CoroutineInterface LoadTextCdnOnly(CoroutineTracker tracker, LoadTextParameters parameters, int timeout, CoroutineManager.Callback callback)
    {
        return AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, parameters, timeout, LoadTextCdnOnlyRoutine, callback);
    }

    public CoroutineInterface LoadBundleResource(CoroutineTracker tracker, LoadBundleParameters parameters, int timeout, CoroutineManager.Callback callback)
    {
        return AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, parameters, timeout, LoadBundleResourceRoutine, callback);
    }

    public CoroutineInterface LoadBundleCdnOnly(CoroutineTracker tracker, LoadBundleParameters parameters, int timeout, CoroutineManager.Callback callback)
    {
        return AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, parameters, timeout, LoadBundleCdnOnlyRoutine, callback);
    }

    public CoroutineInterface LoadBundleCacheOrCdn(CoroutineTracker tracker, LoadBundleParameters parameters, int timeout, CoroutineManager.Callback callback)
    {
        return AppMonoManagerBase<CoroutineManager>.instance.AddCoroutineCallback(tracker, parameters, timeout, LoadBundleCacheOrCdnRoutine, callback);
    }

    public T GetBundleMainComponent<T>(AssetBundle bundle) where T : Component {
        if(bundle != null) {
            GameObject gameObject = bundle.mainAsset as GameObject;
            
            if(gameObject != null) {
                return gameObject.GetComponent<T>();
            } else {
                m_debug.LogError(bundle.name + " main object missing for component " + typeof(T).ToString(), DebugFilter.FILE_INFO);
            }
        } else {
            m_debug.LogError("No bundle to extract component " + typeof(T).ToString(), DebugFilter.FILE_INFO);
        }

        return null;
    }
    
    public void LogAppInfo() {
        string[] info = {
            "==================================================",
            string.Format("*** CURRENT PLATFORM = {0} ***", currentPlatform),
            string.Format("*** APP VERSION = {0} ***", version),
            string.Format("*** APP REVISION = {0} ***", formattedRevision),
            "==================================================",
        };
		
        foreach(string message in info) {
            m_debug.Log(message, DebugFilter.FILE_INFO);
        }
    }
    
    //###############################
    // ### PRIVATE METHODS ###
    //###############################

    private static bool ParseVersion(string version, out int major, out int minor) {
        major = minor = 0;

        if(string.IsNullOrEmpty(version)) {
            Debug.LogError("Version string empty");
            return false;
        }
        
        string[] versionParts = version.Split('.');
        if(versionParts.Length != 2) {
            Debug.Log("Version must have major/minor: " + version);
            return false;
        }
        
        for(int i = 0 ; i < versionParts.Length ; ++i)
        {
            if(string.IsNullOrEmpty(versionParts[i])) {
                Debug.Log("Version part is empty: " + version);
                return false;
            }
            
            int versionValue;
            if(!int.TryParse(versionParts[i], out versionValue)) {
                Debug.Log("Version part is not numeric: " + version);
                return false;
            }
            
            if(versionValue < 0 || versionValue > 99) {
                Debug.Log("Version part must be 0-99: " + version);
                return false;
            }

            if(i == 0) {
                major = versionValue;
            } else {
                minor = versionValue;
            }
        }

        return true;
    }

    private static string VersionSuffix() {
        return PROJECT_VERSION.Replace('.', '_');
    }

    private static string RuntimeSuffix(Runtime runtime) {
        switch(runtime) {
            case Runtime.PRODUCTION: return SUFFIX_PROD;
            case Runtime.DEVELOPMENT: return SUFFIX_DEV;
        }
        
        Debug.LogError("Unsupported runtime: " + runtime);
        return "None";
    }

    private static string PlatformSuffix(Platform platform) {
        switch(platform) {
            case Platform.WINDOWS: return "Windows";
            case Platform.OSX: return "Osx";
            case Platform.LINUX: return "Linux";
            case Platform.IOS: return "Ios";
            case Platform.GOOGLE: return "Google";
            case Platform.AMAZON: return "Amazon";
            case Platform.FIRE_TV: return "FireTv";
            case Platform.XBOX: return "Xbox";
            case Platform.PS3: return "Ps3";
            case Platform.WII: return "Wii";
            case Platform.WEB: return "Web";
            case Platform.OUYA: return "Ouya";
            case Platform.GAMESTICK: return "GameStick";
            case Platform.SHIELD: return "Shield";
            case Platform.CHINA_360: return "China360";
            case Platform.CHINA_UNIONPAY: return "ChinaUnionPay";
        }
        
        Debug.LogError("Unsupported platform: " + platform);
        return "None";
    }
    
    private static string TargetSuffix(Target target) {
        switch(target) {
            case Target.WINDOWS: return PlatformSuffix(Platform.WINDOWS);
            case Target.OSX: return PlatformSuffix(Platform.OSX);
            case Target.LINUX: return PlatformSuffix(Platform.LINUX);
            case Target.IOS: return PlatformSuffix(Platform.IOS);
            case Target.ANDROID: return "Android";
            case Target.XBOX: return PlatformSuffix(Platform.XBOX);
            case Target.PS3: return PlatformSuffix(Platform.PS3);
            case Target.WII: return PlatformSuffix(Platform.WII);
            case Target.WEB: return PlatformSuffix(Platform.WEB);
        }
        
        Debug.LogError("Unsupported target: " + target);
        return "None";
    }
    
    private static string PitchSuffix(Pitch pitch) {
        switch(pitch) {
            case Pitch.HD: return SUFFIX_HD;
            case Pitch.SD: return SUFFIX_SD;
        }
        
        Debug.LogError("Unsupported pitch: " + pitch);
        return "None";
    }

    // Non-public IEnumerators
    IEnumerator LoadBundleResourceRoutine(CoroutineIterator iterator) {
        LoadBundleParameters parameters = iterator.parameter as LoadBundleParameters;
        if(parameters != null) {
            // Load
            string bundlePath = GetAssetPath(parameters.assetInfo, Storage.RESOURCE);
            TextAsset bundleText = Resources.Load<TextAsset>(bundlePath);
            
            if(bundleText != null) {
                byte[] bundleBytes = bundleText.bytes.Clone() as byte[];
                AssetBundleCreateRequest bundleRequest = AssetBundle.CreateFromMemory(bundleBytes);
                
                yield return bundleRequest;

                if(bundleRequest.assetBundle != null) {
                    parameters.SetBundle(bundleRequest.assetBundle);
                    m_debug.Log("LoadBundleResource bundle " + bundlePath + " load succeeded", DebugFilter.FILE_INFO);
                } else {
                    parameters.SetBundle(null);
                    m_debug.LogError("LoadBundleResource bundle " + bundlePath + " create failed: " + bundleRequest, DebugFilter.FILE_INFO);
                }
            } else {
                parameters.SetBundle(null);
                m_debug.LogError("LoadBundleResource resource " + bundlePath + " is missing", DebugFilter.FILE_INFO);
            }
        } else {
            m_debug.LogError("LoadBundleResource parameters missing", DebugFilter.FILE_INFO);
        }
    }

    IEnumerator LoadTextCdnOnlyRoutine(CoroutineIterator iterator) {
        LoadTextParameters parameters = iterator.parameter as LoadTextParameters;
        if(parameters != null) {
            string textPath = GetAssetPath(parameters.assetInfo, Storage.CDN);
            
            // If networking is active, download the file
            if(isOnlineAvailable) {
                // Setup and load
                WWW www = new WWW(textPath);

                // Wait until www is complete and check for timeout to retry/failure
                while(!www.isDone) {
                    if(iterator.CheckCancel() || iterator.CheckTimeout()) {
						m_debug.LogError("LoadTextCdn " + textPath + " load stopped: " + iterator.state, DebugFilter.FILE_INFO);
                        parameters.SetError(iterator.CheckCancel() ? LoadResult.CANCELLED : LoadResult.TIMEOUT);
                        SetForceOffline();
                        www.Dispose();
                        yield break;
                    }
                    
                    yield return new WaitForSeconds(0.1f);
                }
                
 				if(!string.IsNullOrEmpty(www.error)) {
					Debug.LogWarning("LoadTextCdn " + textPath + " download error: " + www.error);
					parameters.SetHttpError(www.error);
				} else {
					m_debug.Log("LoadTextCdn " + textPath + " load succeeded", DebugFilter.FILE_INFO);
					parameters.SetText(www.text);
				}
                www.Dispose();
            } else {
                m_debug.Log("LoadTextCdn " + textPath + " skipped for no Internet", DebugFilter.FILE_INFO);
                parameters.SetError(LoadResult.NO_NETWORK);
                SetForceOffline();
            }
        } else {
            m_debug.LogError("LoadTextCdn parameters missing", DebugFilter.FILE_INFO);
        }
    }

    IEnumerator LoadBundleCdnOnlyRoutine(CoroutineIterator iterator) {
        LoadBundleParameters parameters = iterator.parameter as LoadBundleParameters;
        if(parameters != null) {
            string bundlePath = GetAssetPath(parameters.assetInfo, Storage.CDN);
            
            // If networking is active, download the file
            if(isOnlineAvailable) {
                // Setup and load
                WWW www = new WWW(bundlePath);

                // Wait until www is complete and check for timeout to retry/failure
                while(!www.isDone) {
                    if(iterator.CheckCancel() || iterator.CheckTimeout()) {
                        m_debug.LogError("LoadBundleCdn bundle " + bundlePath + " load stopped: " + iterator.state, DebugFilter.FILE_INFO);
                        SetForceOffline();
                        parameters.SetError(iterator.CheckCancel() ? LoadResult.CANCELLED : LoadResult.TIMEOUT);
                        www.Dispose();
                        yield break;
                    }
                    
                    yield return new WaitForSeconds(0.1f);
                }
                
                // Extract the bundle
				if(!string.IsNullOrEmpty(www.error)) {
					m_debug.LogWarning("LoadBundleCdn " + bundlePath + " download error: " + www.error, DebugFilter.FILE_INFO);
					parameters.SetHttpError(www.error);
				} else {
					m_debug.Log("LoadBundleCdn bundle " + bundlePath + " load succeeded", DebugFilter.FILE_INFO);
					parameters.SetBundle(www.assetBundle);
				}
                www.Dispose();
            } else {
                m_debug.Log("LoadBundleCdn " + bundlePath + " skipped for no Internet", DebugFilter.FILE_INFO);
                parameters.SetError(LoadResult.NO_NETWORK);
                SetForceOffline();
            }
        } else {
            m_debug.LogError("LoadBundleCdn parameters missing", DebugFilter.FILE_INFO);
        }
    }
    
    IEnumerator LoadBundleCacheOrCdnRoutine(CoroutineIterator iterator) {
        LoadBundleParameters parameters = iterator.parameter as LoadBundleParameters;
        if(parameters != null) {
            string bundlePath = GetAssetPath(parameters.assetInfo, Storage.CDN);
            
            // If networking is active, download the file
            if(isOnlineAvailable) {
                // Setup and load
                WWW www = WWW.LoadFromCacheOrDownload(bundlePath, 0, (uint)parameters.bundleInfo.m_crc);

                // Wait until www is complete and check for timeout to retry/failure
                while(!www.isDone) {
                    if(iterator.CheckCancel() || iterator.CheckTimeout()) {
                        m_debug.LogError("LoadBundleCacheCdn bundle " + bundlePath + " load stopped: " + iterator.state, DebugFilter.FILE_INFO);
                        SetForceOffline();
                        parameters.SetError(iterator.CheckCancel() ? LoadResult.CANCELLED : LoadResult.TIMEOUT);
                        www.Dispose();
                        yield break;
                    }
                    
                    yield return new WaitForSeconds(0.1f);
                }
                
                // Extract the bundle
				if(!string.IsNullOrEmpty(www.error)) {
					m_debug.LogWarning("LoadBundleCacheCdn " + bundlePath + " download error: " + www.error, DebugFilter.FILE_INFO);
					parameters.SetHttpError(www.error);
				} else {
					m_debug.Log("LoadBundleCacheCdn bundle " + bundlePath + " load succeeded", DebugFilter.FILE_INFO);
					parameters.SetBundle(www.assetBundle);
				}
                www.Dispose();
            } else {
                m_debug.Log("LoadBundleCacheCdn " + bundlePath + " skipped for no Internet", DebugFilter.FILE_INFO);
                parameters.SetError(LoadResult.NO_NETWORK);
                SetForceOffline();
            }
        } else {
            m_debug.LogError("LoadBundleCacheCdn parameters missing", DebugFilter.FILE_INFO);
        }
    }
}

}
