/*
 * Plays music through one AudioSource and sound effects and voice lines through a pool of channels
 * built from the AudioSources on a container object. Initialize registers five bundle entries
 * (Music Default, Sfx Default and Elvira, Vo Default and Elvira) and queues LoadAudio, which loads
 * each bundle from cache or CDN with a local resource fallback and keeps the AudioInfo found in
 * it. Once the default infos are present, RefreshData merges them into one lookup of clip groups
 * and one time-ordered list of timer sounds, preferring the Elvira variant when the equipped deck
 * uses it, and repeats this whenever a deck is equipped. Play looks a group up in that lookup,
 * picks a clip by weight or at random, and routes it to the music source or to a free or oldest
 * sound channel, returning an id that IsPlaying and StopTimerSound use to find the channel again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Pelsatia;

namespace BellesWar
{    
    // Plays all music and sounds. Functions should be addressed only using AudioClipGroupNames and detected from information compiled at runtime from AudioConfig configs.
    public class AudioManager : AppMonoManagerBase<AudioManager>
    {
        /// <summary>
        /// Becomes true only at the end of LoadAudio, after the first compile and the deck event
        /// hookup; before that the group lookup is empty, so Play logs and returns -1.
        /// </summary>
        public static bool isInitialized { get{ return s_isInitialized; } }
        private static bool s_isInitialized = false;

        /// <summary>
        /// Stored in the player profile; the setter mutes or unmutes every sound channel, sets
        /// NGUI's UI sound volume to the Sfx Default volume or 0, and passes the flag to the
        /// UniSwfManager if InitUniSwfManager has supplied one. Music is not touched here; it has
        /// its own flag in enableMusic.
        /// </summary>
        public bool enableAudio { get{ return ProfileManager.instance.GetBool(ProfileEnum.AUDIO_ON); }
            set { ProfileManager.instance.SetBool(ProfileEnum.AUDIO_ON, value); 
                foreach (SoundChannel channel in m_soundChannels)
                {
                    channel.mute = !value;
                }
                NGUITools.soundVolume = enableAudio ? m_sfxDefaultInfo.m_volume : 0f;
                if (m_uniSwfManager != null)
                {
                    m_uniSwfManager.SetSwfAudioVolume(value);
                }else{
                    Debug.Log("Could not find uniswf manager in audiomanager!");
                }
            }
        }
        /// <summary>
        /// Stored in the profile like enableAudio; the setter only mutes the music source, so a
        /// track keeps playing silently and becomes audible again when re-enabled.
        /// </summary>
        public bool enableMusic { get{ return Convert.ToBoolean(ProfileManager.instance.GetBool(ProfileEnum.MUSIC_ON)); }
            set { ProfileManager.instance.SetBool(ProfileEnum.MUSIC_ON, value);
                m_musicSource.mute = !value;
            }
        }

        /// <summary>
        /// Feature names are joined with a variant and MASTER_FEATURE by GetMetaName to form the
        /// bundle keys and asset names.
        /// </summary>
        public const string MASTER_FEATURE = "Audio";
        public const string MUSIC_FEATURE = "Music";
        public const string SFX_FEATURE = "Sfx";
        public const string VO_FEATURE = "Vo";
        public const string DEFAULT_VARIANT = "Default";
        public const string ELVIRA_VARIANT = "Elvira";

        private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.VERBOSE;
        private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
        private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.UI_LOG;

        private const int  DOWNLOAD_TIMEOUT = 0;

        [SerializeField] private AudioSource      m_musicSource;
        [SerializeField] private GameObject       m_soundSourceContainer;

        /// <summary>
        /// Merged view built by CompileAudioClipGroups; rebuilt from scratch on each successful
        /// RefreshData, and empty until loading has finished.
        /// </summary>
        private Dictionary<AudioClipGroupName, AudioClipGroup> m_audioClipGroups = new Dictionary<AudioClipGroupName, AudioClipGroup>();
        /// <summary>
        /// Keyed by GetMetaName; filled by Initialize, after which each entry collects its config,
        /// bundle and main component during LoadAudio.
        /// </summary>
        private Dictionary<string, AudioManagerBundleMeta> m_bundleMetas = new Dictionary<string, AudioManagerBundleMeta>();
        /// <summary>
        /// Set as a side effect of IsAudioInfoLoaded: Elvira only when the equipped deck is Elvira
        /// and both Elvira infos are loaded, Default otherwise.
        /// </summary>
        private string m_currentVariant = DEFAULT_VARIANT;

        private AudioClip m_currentMusicClip;
        /// <summary>
        /// Both are set by Play for music and cleared by StopMusic; Stop does nothing while either
        /// is null.
        /// </summary>
        private AudioClipGroup m_currentMusicGroup;
        /// <summary>
        /// Kept so PlayMusic can kill a fade-out that is still running, whose completion callback
        /// would otherwise stop the newly started track.
        /// </summary>
        private Tweener m_musicFadeOutTween;
        /// <summary>
        /// Each holds the AudioInfo from one loaded bundle and stays null until LoadAudio finds
        /// that bundle's main component.
        /// </summary>
        private AudioInfo m_musicDefaultInfo;
        private AudioInfo m_sfxDefaultInfo;
        private AudioInfo m_sfxElviraInfo;
        private AudioInfo m_voDefaultInfo;
        private AudioInfo m_voElviraInfo;

        // sound channels
        private ArrayList m_soundChannels;

        // timer
        private List<TimerSound> m_timerSounds = new List<TimerSound>();
        /// <summary>
        /// -1 means no timer sound is tracked; otherwise the id PlaySound returned for the last
        /// timer sound, which is itself -1 when nothing could play.
        /// </summary>
        private long             m_timerCurrSoundId = -1;
        /// <summary>
        /// Pre-incremented in PlaySound, so the first id handed out is 2 and -1 stays free to
        /// signal failure.
        /// </summary>
        private long             m_timerNextSoundId = 1;
        private UniSwfManager m_uniSwfManager;
        /// <summary>
        /// Index into m_timerSounds, which is sorted by descending time; it only moves forward
        /// until InitializeTimerParameters resets it.
        /// </summary>
        private int m_timerCurrIndex;
        /// <summary>
        /// Time left seen on the previous PlayTimerSound call; a sound fires when its mark lies
        /// between this and the current time left.
        /// </summary>
        private float m_timerPrevTimeLeft;

        /// <summary>
        /// Builds the asset descriptor for one feature and variant; its name equals the
        /// m_bundleMetas key, which is how the load delegates find the entry to update.
        /// </summary>
        public static AppAssetInfo BundleInfo(string feature, string variant)
        {
            return new AppAssetInfo(feature, GetMetaName(feature, variant), AppManager.Format.BUNDLE, AppManager.Variant.TARGET_VERSION);
        }

        /// <summary>
        /// Registers the five bundle entries, then queues LoadAudio on the coroutine manager with
        /// callback run when it finishes. Dictionary.Add throws on a duplicate key, so a second
        /// call on the same instance throws before anything is queued.
        /// </summary>
        public void Initialize(CoroutineTracker tracker, object parameter = null, CoroutineManager.Callback callback = null)
        {
            AddBundleMeta(MUSIC_FEATURE, DEFAULT_VARIANT);
            AddBundleMeta(SFX_FEATURE, DEFAULT_VARIANT);
            AddBundleMeta(SFX_FEATURE, ELVIRA_VARIANT);
            AddBundleMeta(VO_FEATURE, DEFAULT_VARIANT);
            AddBundleMeta(VO_FEATURE, ELVIRA_VARIANT);

            CoroutineManager.instance.AddCoroutineCallback(tracker, parameter, 0, LoadAudio, callback);
        }

        /// <summary>
        /// Ignores the deck type and picks from whichever group the merged lookup holds for this
        /// name.
        /// </summary>
        public AudioClip GetClip(AudioClipGroupName groupName)
        {
            AudioClipGroup group = GetGroup(groupName);
            return GetClip(group);
        }


        /// <summary>
        /// Call before a new timer run. With the previous time left at 0, the first PlayTimerSound
        /// call only records the time left and plays nothing unless a mark is at or below 0 and
        /// above that time left.
        /// </summary>
        public void InitializeTimerParameters()
        {
            m_timerCurrIndex = 0;
            m_timerPrevTimeLeft = 0;
        }

        public void InitUniSwfManager(UniSwfManager uniSwfManager)
        {
            m_uniSwfManager = uniSwfManager;
        }

        /// <summary>
        /// Only music can be queried by feature; SFX and VO are tracked per sound id instead.
        /// </summary>
        public bool IsPlaying(AudioFeature feature)
        {
            switch (feature)
            {
            case AudioFeature.MUSIC:
                return m_musicSource.isPlaying;
            default:
                Debug.LogError("Unsupported AudioFeature: " + feature);
                return false;
            }
        }

        /// <summary>
        /// Returns false whenever audio is disabled, even if a muted channel is still playing the
        /// id; a channel only matches the id while it is playing, so a finished sound reports
        /// false.
        /// </summary>
        public bool IsPlaying(long soundId)
        {
            if (!enableAudio)
            {
                return false;
            }
            SoundChannel source = GetClipSoundSource(soundId);
            if (source == null)
            {
                return false;
            }
            return source.IsPlaying();
        }

        /// <summary>
        /// Both this and UnpauseSounds affect only the sound channels; the music source is left as
        /// it is.
        /// </summary>
        public void PauseSounds()
        {
            foreach (SoundChannel channel in m_soundChannels)
            {
                channel.Pause();
            }
        }
        public void UnpauseSounds()
        {
            foreach (SoundChannel channel in m_soundChannels)
            {
                channel.Unpause();
            }
        }

        /// <summary>
        /// Final volume and pitch are products of the feature's info and the group's options, e.g.
        /// music info volume 0.8 with group volume 0.5 plays at 0.4. Music returns -1 because it
        /// has no sound id; SFX and VO return the id from PlaySound or -1.
        /// </summary>
        public long Play(AudioClipGroupName groupName)
        {
            AudioClipGroup group = GetGroup(groupName);
            if (group == null)
            {
                m_debug.LogError("The AudioGroup: " + groupName + " is null!");
                return -1;
            }
            AudioClip clip = GetClip(group);
            switch (group.feature)
            {
            case AudioFeature.MUSIC:
                // Stored before PlayMusic, which reads the clip and the loop option from these
                // fields.
                m_currentMusicGroup = group;
                m_currentMusicClip = clip;
                float volume = m_musicDefaultInfo.m_volume * group.m_options.m_volume;
                float pitch  = m_musicDefaultInfo.m_pitch  * group.m_options.m_pitch;
                PlayMusic(group.m_options.m_fadeInTime, volume, pitch);
                return -1;
            case AudioFeature.SFX:
            case AudioFeature.VO:
                // group.info is the AudioInfo that CompileAudioClipGroups attached, so an Elvira
                // group uses the Elvira info's volume and pitch.
                volume = group.info.m_volume * group.m_options.m_volume;
                pitch  = group.info.m_pitch  * group.m_options.m_pitch;
                return PlaySound(clip, volume, pitch, group.feature == AudioFeature.VO, group.m_options.m_polyphonyType);
            default:
                Debug.LogError("Unsupported AudioFeature: " + group.feature);
                return -1;
            }
        }

        // Use this when the variant of the deck type underlying your request is unknown. This applies to significant animations and similar views and, most generally, whenever the player can only view one deck type at a time.
        public long Play(AudioClipGroupName groupName, DeckType deckType)
        {
            // The group from the merged lookup supplies feature, options and info, while the clip
            // comes from the deck-specific lookup, which hands back a new empty AudioClip rather
            // than null when nothing is found.
            AudioClipGroup group = GetGroup(groupName);
            if (group == null)
            {
                m_debug.LogError("The AudioGroup: " + groupName + " is null!");
                return -1;
            }
            AudioClip clip = GetClip(groupName, deckType);
            switch (group.feature)
            {
            case AudioFeature.MUSIC:
                m_currentMusicGroup = group;
                m_currentMusicClip = clip;
                float volume = m_musicDefaultInfo.m_volume * group.m_options.m_volume;
                float pitch  = m_musicDefaultInfo.m_pitch  * group.m_options.m_pitch;
                PlayMusic(group.m_options.m_fadeInTime, volume, pitch);
                return -1;
            case AudioFeature.SFX:
            case AudioFeature.VO:
                volume = group.info.m_volume * group.m_options.m_volume;
                pitch = group.info.m_pitch * group.m_options.m_pitch;
                return PlaySound(clip, volume, pitch, group.feature == AudioFeature.VO, group.m_options.m_polyphonyType);
            default:
                Debug.LogError("Unsupported AudioFeature: " + group.feature);
                return -1;
            }
        }

        /// <summary>
        /// Same as Play(groupName) except that music fades in over the given time; SFX and VO
        /// ignore the override.
        /// </summary>
        public long Play(AudioClipGroupName groupName, float fadeInTimeOverride)
        {
            AudioClipGroup group = GetGroup(groupName);
            if (group == null)
            {
                m_debug.LogError("The AudioGroup: " + groupName + " is null!");
                return -1;
            }
            AudioClip clip = GetClip(group);
            switch (group.feature)
            {
            case AudioFeature.MUSIC:
                m_currentMusicGroup = group;
                m_currentMusicClip = clip;
                float volume = m_musicDefaultInfo.m_volume * group.m_options.m_volume;
                float pitch  = m_musicDefaultInfo.m_pitch  * group.m_options.m_pitch;
                PlayMusic(fadeInTimeOverride, volume, pitch);
                return -1;
            case AudioFeature.SFX:
            case AudioFeature.VO:
                volume = group.info.m_volume * group.m_options.m_volume;
                pitch  = group.info.m_pitch  * group.m_options.m_pitch;
                return PlaySound(clip, volume, pitch, group.feature == AudioFeature.VO, group.m_options.m_polyphonyType);
            default:
                Debug.LogError("Unsupported AudioFeature: " + group.feature);
                return -1;
            }
        }

        /// <summary>
        /// The overrides replace the group's option volume and pitch rather than multiply them; a
        /// negative volume or a pitch of 0 or less falls back to 1. Example: volumeOverride 0.5 on
        /// an SFX info with volume 0.6 plays at 0.3.
        /// </summary>
        public long Play(AudioClipGroupName groupName, float volumeOverride, float pitchOverride)
        {
            AudioClipGroup group = GetGroup(groupName);
            if (group == null)
            {
                m_debug.LogError("The AudioGroup: " + groupName + " is null!");
                return -1;
            }
            AudioClip clip = GetClip(group);
            volumeOverride = (volumeOverride < 0) ? 1f : volumeOverride;
            pitchOverride = (pitchOverride <= 0) ? 1f : pitchOverride;
            switch (group.feature)
            {
            case AudioFeature.MUSIC:
                m_currentMusicGroup = group;
                m_currentMusicClip = clip;
                volumeOverride *= m_musicDefaultInfo.m_volume;
                pitchOverride *= m_musicDefaultInfo.m_pitch;
                PlayMusic(group.m_options.m_fadeInTime, volumeOverride, pitchOverride);
                return -1;
            case AudioFeature.SFX:
            case AudioFeature.VO:
                volumeOverride *= group.info.m_volume;
                pitchOverride *= group.info.m_pitch;
                return PlaySound(clip, volumeOverride, pitchOverride, group.feature == AudioFeature.VO, group.m_options.m_polyphonyType);
            default:
                Debug.LogError("Unsupported AudioFeature: " + group.feature);
                return -1;
            }
        }

        /// <summary>
        /// Defaults of -1 become full volume and normal pitch through the clamps below. Returns the
        /// new sound id, or -1 when the clip is null or no channel can take it.
        /// </summary>
        public long PlaySound(AudioClip audioClip, float volume = -1f, float pitch = -1f, bool isVO = false, AudioClipPolyphonyType polyphonyType = AudioClipPolyphonyType.DEFAULT)
        {
            if (audioClip != null)
            {
                volume = (volume < 0) ? 1f : volume;
                pitch = (pitch <= 0) ? 1f : pitch;
                // VO pitch is further scaled by the easter egg setting, e.g. pitch 1.2 with
                // voPitch 0.5 plays at 0.6.
                pitch *= isVO ? AppManager.instance.easterEggs.voPitch : 1f;
                // VO is single-voice unless its group chooses another polyphony type, and
                // MONO_OLDEST makes any clip single-voice; GetEmptyChannel refuses a single-voice
                // clip while another single-voice clip is playing.
                bool isMonophonic = (polyphonyType == AudioClipPolyphonyType.MONO_OLDEST || (isVO && polyphonyType == AudioClipPolyphonyType.DEFAULT));
                SoundChannel channel = GetEmptyChannel(isMonophonic);
                if (channel != null)
                {
                    // Muted rather than skipped when audio is off, so the sound still starts and
                    // its id is still issued.
                    channel.mute = !enableAudio;
                    channel.PlayClip(++m_timerNextSoundId, audioClip, volume, pitch, isMonophonic);
                    
                    return m_timerNextSoundId;
                }else{
                    Debug.LogWarning("No empty channel is available.");
                }
            }else{
                Debug.LogWarning("Audio clip is null.");
            }

            return -1;
        }

        /// <summary>
        /// Expected once per frame with the elapsed game time. Time left is m_maxTime minus that
        /// time, and the next mark in descending order plays on the call where time left drops
        /// below it. Example: m_maxTime 60, previous time left 10.02 and current time 50.01 give
        /// 9.99, so a 10-second mark fires. At most one sound fires per call.
        /// </summary>
        public void PlayTimerSound(float currentFrameTime)
        {
            if (m_timerCurrIndex < m_timerSounds.Count)
            {
                GameConfig gameConfig = ConfigManager.instance.gameConfig;
                if (gameConfig == null)
                {
                    Debug.Log("error: game config is null");
                    return;
                }
                
                float soundTime = m_timerSounds[m_timerCurrIndex].m_timeInSecs;
                float frameTimeLeft = gameConfig.m_maxTime - currentFrameTime;
                
                // The mark must lie above the current time left and at or below the previous one,
                // which is the span crossed since the last call.
                if (soundTime <= m_timerPrevTimeLeft && soundTime > frameTimeLeft)
                {
                    // The id is kept so StopTimerSound can cut this sound short.
                    m_timerCurrSoundId = PlaySound(m_timerSounds[m_timerCurrIndex].m_soundToPlay,
                                                   m_timerSounds[m_timerCurrIndex].info.m_volume,
                                                   m_timerSounds[m_timerCurrIndex].info.m_pitch,
                                                   m_timerSounds[m_timerCurrIndex].feature == AudioFeature.VO,
                                                   AudioClipPolyphonyType.DEFAULT);
                    m_timerCurrIndex++;
                }

                m_timerPrevTimeLeft = frameTimeLeft;
            }
        }

        /// <summary>
        /// Only music can be stopped by feature; uses the current group's fade-out time and does
        /// nothing if no group is current or the source is not playing.
        /// </summary>
        public void Stop(AudioFeature feature)
        {
            switch (feature)
            {
            case AudioFeature.MUSIC:
                if (m_currentMusicClip == null || m_currentMusicGroup == null || !m_musicSource.isPlaying)
                {
                    return;
                }else{
                    StopMusic(m_currentMusicGroup.m_options.m_fadeOutTime);
                    break;
                }
            default:
                Debug.LogError("Unsupported AudioFeature: " + feature);
                break;
            }
        }

        /// <summary>
        /// As Stop(feature) but with a caller-chosen fade-out time; 0 or less stops at once.
        /// </summary>
        public void Stop(AudioFeature feature, float fadeOutTimeOverride)
        {
            switch (feature)
            {
            case AudioFeature.MUSIC:
                if (m_currentMusicClip == null || m_currentMusicGroup == null || !m_musicSource.isPlaying)
                {
                    return;
                }else{
                    StopMusic(fadeOutTimeOverride);
                    break;
                }
            default:
                Debug.LogError("Unsupported AudioFeature: " + feature);
                break;
            }
        }

        /// <summary>
        /// Stops only the most recent timer sound and forgets its id, so a second call does
        /// nothing.
        /// </summary>
        public void StopTimerSound()
        {
            if (m_timerCurrSoundId > -1)
            {
                SoundChannel channel = GetClipSoundSource(m_timerCurrSoundId);
                if (channel != null)
                {
                    channel.Stop();
                }
                m_timerCurrSoundId = -1;
            }
        }

        /// <summary>
        /// Unlike Play, this value is not multiplied by the music info's pitch.
        /// </summary>
        public void SetMusicPitch(float pitch)
        {
            m_musicSource.pitch = pitch;
        }

        /// <summary>
        /// Resets pitch to 1, then either starts an endless 15-second yoyo between 1 and 0.4 or
        /// kills the tweens on the music source.
        /// </summary>
        public void ModulateMusicPitch(bool modulate)
        {
            m_musicSource.pitch = 1f;
            if (modulate)
            {
                HOTween.To(m_musicSource, 15f, new TweenParms().Prop("pitch", 0.4f).Loops(-1, LoopType.Yoyo));
            }else{
                HOTween.Kill(m_musicSource);
            }
        }

        /// <summary>
        /// Sets this manager's debug filter to warnings, function detail and UI log output.
        /// </summary>
        protected override void OnConstruct(ref DebugFilter.Level level,
                                            ref DebugFilter.Detail detail,
                                            ref DebugFilter.Output output,
                                            ref string spacer)
        {
            level = DebugFilter.Level.WARNINGS;
            detail = DebugFilter.Detail.FUNCTION;
            output = DebugFilter.Output.UI_LOG;
        }

        /// <summary>
        /// Builds one SoundChannel per AudioSource on the container, so the number of sounds that
        /// can play at once equals that component count.
        /// </summary>
        protected override void OnAwake()
        {
            AudioSource[] components = m_soundSourceContainer.GetComponents<AudioSource>();
            m_soundChannels = new ArrayList(components.Length);
            foreach (AudioSource source in components)
            {
                SoundChannel channel = new SoundChannel(source);
                m_soundChannels.Add(channel);
            }
        }

        protected override void OnStart()
        {
        }

        /// <summary>
        /// Example: feature "Sfx" with variant "Elvira" gives "SfxElviraAudio".
        /// </summary>
        private static string GetMetaName(string feature, string variant)
        {
            return feature + variant + MASTER_FEATURE;
        }

        /// <summary>
        /// Dictionary.Add throws if the same feature and variant are registered twice.
        /// </summary>
        private void AddBundleMeta(string feature, string variant)
        {
            AudioManagerBundleMeta bundleMeta = new AudioManagerBundleMeta();
            bundleMeta.m_feature = feature;
            bundleMeta.m_variant = variant;
            m_bundleMetas.Add(GetMetaName(feature, variant), bundleMeta);
        }

        /// <summary>
        /// Handles each registered bundle in turn, yielding while a load runs. The cache-or-CDN
        /// load goes first; CdnLoadDelegate stores whatever it got, even null, so a null bundle
        /// afterwards triggers the local resource load. A bundle whose main component is found
        /// fills the matching AudioInfo field; one that fails leaves that field null for
        /// IsAudioInfoLoaded to report.
        /// </summary>
        private IEnumerator LoadAudio(CoroutineIterator iterator)
        {
            foreach (KeyValuePair<string, AudioManagerBundleMeta> kvp in m_bundleMetas)
            {
                AudioManagerBundleMeta bundleMeta = kvp.Value;

                // The config lists the bundles available per app state; GetBundle then picks the
                // one for the current state.
                bundleMeta.m_config = ConfigManager.instance.GetConfig<AudioConfig>(AudioConfig.AssetInfo(bundleMeta.m_feature, bundleMeta.m_variant));

                CoroutineTracker childTracker = iterator.childOrNewTracker;

                AppManager.State currentState = AppManager.instance.currentState;
                AppBundleInfo targetBundle = AppBundleInfo.GetBundle(bundleMeta.m_config.m_bundles, currentState);

                if (targetBundle != null)
                {
                    // Try to load the target version first.

                    CoroutineInterface cdnRoutine;
                    cdnRoutine = AppManager.instance.LoadBundleCacheOrCdn(childTracker,
                                                                          NewLoadParameters(bundleMeta.m_feature, bundleMeta.m_variant, targetBundle),
                                                                          0,
                                                                          CdnLoadDelegate);
                    yield return cdnRoutine.coroutine;

                    if (bundleMeta.m_bundle == null)
                    {
                        CoroutineInterface resRoutine;
                        resRoutine = AppManager.instance.LoadBundleResource(childTracker,
                                                                            NewLoadParameters(bundleMeta.m_feature, bundleMeta.m_variant, targetBundle),
                                                                            0,
                                                                            ResourceLoadDelegate);
                        yield return resRoutine.coroutine;
                    }

                    if (bundleMeta.m_bundle != null)
                    {
                        bundleMeta.m_main = AppManager.instance.GetBundleMainComponent<AudioBundleMain>(bundleMeta.m_bundle);
                    }

                }else{
                    m_debug.LogError("No audio bundle " + currentState.ToString());
                }
                
                if (bundleMeta.m_main != null)
                {
                    // The key decides which field receives the info; an unexpected key is logged
                    // and its info dropped.
                    if (kvp.Key == GetMetaName(MUSIC_FEATURE, DEFAULT_VARIANT))
                    {
                        m_musicDefaultInfo = bundleMeta.m_main.m_info;
                    }else if (kvp.Key == GetMetaName(SFX_FEATURE, DEFAULT_VARIANT))
                    {
                        m_sfxDefaultInfo = bundleMeta.m_main.m_info;
                    }else if (kvp.Key == GetMetaName(SFX_FEATURE, ELVIRA_VARIANT))
                    {
                        m_sfxElviraInfo = bundleMeta.m_main.m_info;
                    }else if (kvp.Key == GetMetaName(VO_FEATURE, DEFAULT_VARIANT))
                    {
                        m_voDefaultInfo = bundleMeta.m_main.m_info;
                    }else if (kvp.Key == GetMetaName(VO_FEATURE, ELVIRA_VARIANT))
                    {
                        m_voElviraInfo = bundleMeta.m_main.m_info;
                    }else{
                        Debug.LogError("Unsupported bundle key: " + kvp.Key);
                    }
                }
            }
            
            // The deck manager uses the audio manager to play sounds, so the deck manager can't be initialized first, which is how we want it anyway; so instead, we assume the default deck is currently equipped.
            RefreshData(DeckManager.instance.currentDeck.deckType);
            // Subscribed after the first compile so later deck changes recompile groups and timer
            // sounds for that deck's variant.
            DeckManager.instance.DeckEquipped += RefreshData;
            // Set even when the default infos failed to load, in which case the group lookup stays
            // empty and Play returns -1.
            s_isInitialized = true;
        }

        private AppManager.LoadBundleParameters NewLoadParameters(string feature, string variant, AppBundleInfo bundle)
        {
            return new AppManager.LoadBundleParameters(BundleInfo(feature, variant), bundle, null);
        }

        /// <summary>
        /// Runs when the cache-or-CDN load ends; a failure is only a warning because LoadAudio
        /// tries the local resource next.
        /// </summary>
        private void CdnLoadDelegate(CoroutineInterface routine)
        {
            AppManager.LoadBundleParameters param = routine.parameter as AppManager.LoadBundleParameters;
            AssetBundle bundle = param.bundle;
            if (bundle != null)
            {
                m_debug.Log("Audio download succeeded");
            }else{
                m_debug.LogWarning("Audio download failed");
            }
            m_bundleMetas [param.assetInfo.name].m_bundle = bundle;
        }

        /// <summary>
        /// Runs after the resource fallback; a failure here is an error because no further source
        /// is tried.
        /// </summary>
        private void ResourceLoadDelegate(CoroutineInterface routine)
        {
            AppManager.LoadBundleParameters param = routine.parameter as AppManager.LoadBundleParameters;
            AssetBundle bundle = param.bundle;
            if (bundle != null)
            {
                m_debug.Log("Audio resource succeeded");
            }else{
                m_debug.LogError("Audio resource failed");
            }
            m_bundleMetas [param.assetInfo.name].m_bundle = bundle;
        }

        /// <summary>
        /// Handler for DeckManager.DeckEquipped; forwards the deck's type.
        /// </summary>
        private void RefreshData(DeckManager.Deck deck)
        {
            RefreshData(deck.deckType);
        }

        /// <summary>
        /// Recompiles only when all default infos exist; otherwise the previous lookup and timer
        /// list stay as they were.
        /// </summary>
        private void RefreshData(DeckType deckType)
        {
            if (!IsAudioInfoLoaded(deckType))
            {
                return;
            }
            
            CompileAudioClipGroups();
            CompileTimerSounds();
        }

        /// <summary>
        /// Logs each missing info and returns whether the three default infos exist; missing Elvira
        /// infos only force the Default variant. It also sets m_currentVariant, so it must run
        /// before the compile methods.
        /// </summary>
        private bool IsAudioInfoLoaded(DeckType deckType)
        {
            bool defaultAudioReady = true;
            bool elviraAudioReady = true;

            // Make sure we got all the configs we need.
            if (m_musicDefaultInfo == null) { m_debug.LogError("m_musicDefaultInfo is null."); defaultAudioReady = false; }
            if (m_sfxDefaultInfo == null) { m_debug.LogError("m_sfxDefaultInfo is null."); defaultAudioReady = false; }
            if (m_sfxElviraInfo == null) { m_debug.LogError("m_sfxElviraInfo is null."); elviraAudioReady = false; }
            if (m_voDefaultInfo == null) { m_debug.LogError("m_voDefaultInfo is null."); defaultAudioReady = false; }
            if (m_voElviraInfo == null) { m_debug.LogError("m_voElviraInfo is null."); elviraAudioReady = false; }

            if (deckType == DeckType.ELVIRA && elviraAudioReady)
            {
                m_currentVariant = ELVIRA_VARIANT;
            }else{
                m_currentVariant = DEFAULT_VARIANT;
            }

            return defaultAudioReady;
        }

        /// <summary>
        /// Groups are added in priority order and the first one with a given name wins: Elvira SFX,
        /// Elvira VO, then Default music, SFX and VO. So under the Elvira variant a name defined in
        /// both Elvira SFX and Default SFX resolves to the Elvira group. Duplicates are warned
        /// about only within the Elvira lists.
        /// </summary>
        private void CompileAudioClipGroups()
        {
            m_audioClipGroups.Clear();

            // Take stuff from Elvira first, since it doesn't have music and it overrides the other variants anyway.
            if (m_currentVariant == ELVIRA_VARIANT)
            {
                foreach (AudioClipGroup group in m_sfxElviraInfo.m_audioClipGroups)
                {
                    if (!m_audioClipGroups.ContainsKey(group.m_groupName))
                    {
                        m_audioClipGroups.Add(group.m_groupName, group);
                    }else{
                        Debug.LogWarning(String.Format("The AudioClipGroupName \"{0}\" was defined multiple times across the same variant.", group.m_groupName.ToString()));
                    }
                    // Feature and info are written onto the group object itself, including groups
                    // not added because the name was taken, so every group keeps the info it came
                    // from.
                    group.feature = AudioFeature.SFX;
                    group.info = m_sfxElviraInfo;
                }
                foreach (AudioClipGroup group in m_voElviraInfo.m_audioClipGroups)
                {
                    if (!m_audioClipGroups.ContainsKey(group.m_groupName))
                    {
                        m_audioClipGroups.Add(group.m_groupName, group);
                    }else{
                        Debug.LogWarning(String.Format("The AudioClipGroupName \"{0}\" was defined multiple times across the same variant.", group.m_groupName.ToString()));
                    }
                    group.feature = AudioFeature.VO;
                    group.info = m_voElviraInfo;
                }
            }

            // Default lists fill whatever names Elvira did not supply; music always comes from
            // Default.
            foreach (AudioClipGroup group in m_musicDefaultInfo.m_audioClipGroups)
            {
                if (!m_audioClipGroups.ContainsKey(group.m_groupName))
                {
                    m_audioClipGroups.Add(group.m_groupName, group);
                }
                group.feature = AudioFeature.MUSIC;
                group.info = m_musicDefaultInfo;
            }
            foreach (AudioClipGroup group in m_sfxDefaultInfo.m_audioClipGroups)
            {
                if (!m_audioClipGroups.ContainsKey(group.m_groupName))
                {
                    m_audioClipGroups.Add(group.m_groupName, group);
                }
                group.feature = AudioFeature.SFX;
                group.info = m_sfxDefaultInfo;
            }
            foreach (AudioClipGroup group in m_voDefaultInfo.m_audioClipGroups)
            {
                if (!m_audioClipGroups.ContainsKey(group.m_groupName))
                {
                    m_audioClipGroups.Add(group.m_groupName, group);
                }
                group.feature = AudioFeature.VO;
                group.info = m_voDefaultInfo;
            }
        }

        /// <summary>
        /// Merges timer sounds with the same first-name-wins order as the clip groups, then stores
        /// them sorted by descending time so PlayTimerSound meets them in the order they occur as
        /// time runs out. Example: marks at 5, 30 and 10 seconds are stored as 30, 10, 5.
        /// </summary>
        private void CompileTimerSounds()
        {
            Dictionary<TimerSoundName, TimerSound> tempDict = new Dictionary<TimerSoundName, TimerSound>();

            // Take stuff from Elvira first, since it doesn't have music and it overrides the other variants anyway.
            if (m_currentVariant == ELVIRA_VARIANT)
            {
                foreach (TimerSound sound in m_sfxElviraInfo.m_timerSounds)
                {
                    if (!tempDict.ContainsKey(sound.m_name))
                    {
                        tempDict.Add(sound.m_name, sound);
                    }else{
                        Debug.LogWarning(String.Format("The TimerSoundName \"{0}\" was defined multiple times across the same variant.", sound.m_name.ToString()));
                    }
                    sound.feature = AudioFeature.SFX;
                    sound.info = m_sfxElviraInfo;
                }
                foreach (TimerSound sound in m_voElviraInfo.m_timerSounds)
                {
                    if (!tempDict.ContainsKey(sound.m_name))
                    {
                        tempDict.Add(sound.m_name, sound);
                    }else{
                        Debug.LogWarning(String.Format("The TimerSoundName \"{0}\" was defined multiple times across the same variant.", sound.m_name.ToString()));
                    }
                    sound.feature = AudioFeature.VO;
                    sound.info = m_voElviraInfo;
                }
            }

            foreach (TimerSound sound in m_musicDefaultInfo.m_timerSounds)
            {
                if (!tempDict.ContainsKey(sound.m_name))
                {
                    tempDict.Add(sound.m_name, sound);
                }
                sound.feature = AudioFeature.MUSIC;
                sound.info = m_musicDefaultInfo;
            }
            foreach (TimerSound sound in m_sfxDefaultInfo.m_timerSounds)
            {
                if (!tempDict.ContainsKey(sound.m_name))
                {
                    tempDict.Add(sound.m_name, sound);
                }
                sound.feature = AudioFeature.SFX;
                sound.info = m_sfxDefaultInfo;
            }
            foreach (TimerSound sound in m_voDefaultInfo.m_timerSounds)
            {
                if (!tempDict.ContainsKey(sound.m_name))
                {
                    tempDict.Add(sound.m_name, sound);
                }
                sound.feature = AudioFeature.VO;
                sound.info = m_voDefaultInfo;
            }

            m_timerSounds.Clear();
            m_timerSounds = KGFUtility.ToDynList(tempDict.Values);
            // Comparing y to x gives the descending order.
            m_timerSounds.Sort((TimerSound x, TimerSound y) => { return y.m_timeInSecs.CompareTo(x.m_timeInSecs); });
        }

        // Use this when the variant of the deck type underlying your request is unknown. This applies to significant animations and similar views and, most generally, whenever the player can only view one deck type at a time.
        private AudioClip GetClip(AudioClipGroupName groupName, DeckType deckType)
        {
            // For an Elvira deck, SFX and VO look in the Elvira info first and fall back to
            // Default; other decks look only in Default. Every error path returns a new empty
            // AudioClip rather than null.
            AudioInfo mainInfo, fallbackInfo;
            AudioClipGroup group = GetGroup(groupName);
            if (group == null)
            {
                m_debug.LogError(String.Format("AudioClipGroup \"{0}\" is null.", groupName.ToString()));
                return new AudioClip();
            }
            switch (group.feature)
            {
            case AudioFeature.MUSIC:
                fallbackInfo = m_musicDefaultInfo;
                switch (deckType)
                {
                // Music has no Elvira variant, so an Elvira deck gets an error and an empty clip.
                case DeckType.ELVIRA:
                    Debug.LogError("Music is not supported for the Elvira variant.");
                    return new AudioClip();
                default:
                    mainInfo = m_musicDefaultInfo;
                    fallbackInfo = null;
                    break;
                }
                break;
            case AudioFeature.SFX:
                fallbackInfo = m_sfxDefaultInfo;
                switch (deckType)
                {
                case DeckType.ELVIRA:
                    mainInfo = m_sfxElviraInfo;
                    break;
                default:
                    mainInfo = m_sfxDefaultInfo;
                    fallbackInfo = null;
                    break;
                }
                break;
            case AudioFeature.VO:
                fallbackInfo = m_voDefaultInfo;
                switch (deckType)
                {
                case DeckType.ELVIRA:
                    mainInfo = m_voElviraInfo;
                    break;
                default:
                    mainInfo = m_voDefaultInfo;
                    fallbackInfo = null;
                    break;
                }
                break;
            default:
                Debug.LogError(String.Format("Unknown feature for clip group \"{0}\".", groupName.ToString()));
                return new AudioClip();
            }

            // Example: an Elvira deck asking for a VO group present only in Default finds nothing
            // in m_voElviraInfo, then finds it in m_voDefaultInfo.
            AudioClip clip = GetClip(groupName, mainInfo);
            if (clip == null)
            {
                if (fallbackInfo != null)
                {
                    clip = GetClip(groupName, fallbackInfo);
                }
                if (clip == null)
                {
                    Debug.LogError(String.Format("The \"{0}\" clip group cannot be found for the specified deck type (or a fallback variant).", groupName.ToString()));
                    return new AudioClip();
                }
            }

            return clip;
        }

        /// <summary>
        /// Scans the info's own list rather than the merged lookup and returns null when the name
        /// is absent, so the caller can try a fallback info; NONE never matches.
        /// </summary>
        private AudioClip GetClip(AudioClipGroupName groupName, AudioInfo audioInfo)
        {
            if (audioInfo == null || audioInfo.m_audioClipGroups == null || audioInfo.m_audioClipGroups.Count < 1)
            {
                return null;
            }
            foreach (AudioClipGroup group in audioInfo.m_audioClipGroups)
            {
                if (group.m_groupName == groupName && groupName != AudioClipGroupName.NONE)
                {
                    return GetClip(group);
                }
            }
            return null;
        }

        /// <summary>
        /// One clip gives index 0; several clips with exactly one weight each give a weighted pick;
        /// otherwise the pick is uniform, since the integer Random.Range excludes its upper bound.
        /// </summary>
        private AudioClip GetClip(AudioClipGroup group)
        {
            if (group == null)
            {
                m_debug.LogError("The AudioClipGroup is null.");
                return new AudioClip();
            }
            // Returns a new empty AudioClip instead of null, so callers get a clip object even on
            // error.
            if (group.m_audioClips == null || group.m_audioClips.Count < 1)
            {
                m_debug.LogError(String.Format("AudioClipGroup \"{0}\" has no audio clips.", group.m_groupName.ToString()));
                return new AudioClip();
            }

            int index = 0;
            if (group.m_audioClips.Count > 1)
            {
                if (group.m_weights.Count == group.m_audioClips.Count)
                {
                    index = GetWeightedIndex(group.m_weights);
                }else{
                    index = UnityEngine.Random.Range(0, group.m_audioClips.Count);
                }
            }

            return group.m_audioClips[index];
        }

        /// <summary>
        /// Scans all channels and returns the last one that is playing this id, or null; a channel
        /// that has finished no longer matches.
        /// </summary>
        private SoundChannel GetClipSoundSource(long clipId)
        {
            SoundChannel channel = null;
            foreach (SoundChannel thisChannel in m_soundChannels)
            {
                if (thisChannel.GetNowPlayingClipId() == clipId && thisChannel.IsPlaying())
                {
                    channel = thisChannel;
                }
            }
            return channel;
        }

        /// <summary>
        /// Returns the last idle channel found. With none idle, returns the playing channel with
        /// the earliest start time, whose sound the caller then replaces. A single-voice request
        /// returns null as soon as it meets a playing single-voice channel.
        /// </summary>
        private SoundChannel GetEmptyChannel(bool newClipIsMonophonic)
        {
            SoundChannel channel = null;
            SoundChannel stompedSoundSource = null;
            // long.MaxValue so the first playing channel always becomes the candidate.
            long stompedSoundStartTime = long.MaxValue;
            
            foreach (SoundChannel thisChannel in m_soundChannels)
            {
                if (thisChannel.IsPlaying())
                {
                    if (newClipIsMonophonic && thisChannel.isMonophonic)
                    {
                        Debug.LogWarning("Can't play two monophonic clips simultaneously!");
                        return null;
                    }
                    
                    if (thisChannel.startTime < stompedSoundStartTime)
                    {
                        stompedSoundStartTime = thisChannel.startTime;
                        stompedSoundSource = thisChannel;
                    }
                }else{
                    channel = thisChannel;
                }
            }
            
            if (channel != null)
            {
                return channel;
            }
            
            Debug.LogWarning("SoundChannel stomped: " + m_soundChannels.Count);
            return stompedSoundSource;
        }
        
        /// <summary>
        /// Logs and returns null for NONE, an empty lookup or an unknown name; callers treat null
        /// as nothing to play.
        /// </summary>
        private AudioClipGroup GetGroup(AudioClipGroupName groupName)
        {
            if (groupName == AudioClipGroupName.NONE)
            {
                m_debug.LogError("The audio clip group name is NONE.");
                return null;
            }
            if (m_audioClipGroups == null || m_audioClipGroups.Count < 1)
            {
                m_debug.LogError("The audio clip groups are empty.");
                return null;
            }
            if (!m_audioClipGroups.ContainsKey(groupName))
            {
                m_debug.LogError(String.Format("The \"{0}\" clip group cannot be found.", groupName.ToString()));
                return null;
            }
            return m_audioClipGroups[groupName];
        }

        /// <summary>
        /// Picks an index with probability proportional to its weight. Example: weights 1, 0, 3
        /// total 4; a roll of 2.5 passes index 0 (bucket 1), skips the zero weight and lands in
        /// index 2 (bucket 4).
        /// </summary>
        private int GetWeightedIndex(List<float> weights)
        {
            float totalWeight = 0f;
            foreach (float weight in weights)
            {
                totalWeight += weight;
            }
            float randomNumber = 0f;
            // The float Random.Range can return its maximum, and a roll equal to the total would
            // fall past the last bucket, so it is re-rolled. With a total of 0 the loop exits at
            // once, no bucket matches, and the method logs and returns 0.
            do
            {
                randomNumber = UnityEngine.Random.Range(0f, totalWeight);
            } while (randomNumber == totalWeight && totalWeight > 0f);
            
            float bucket = 0f;
            for (int arrayIndex = 0; arrayIndex < weights.Count; ++arrayIndex)
            {
                float thisWeight = weights[arrayIndex];
                if (thisWeight == 0f)
                {
                    continue;
                }
                bucket += thisWeight;
                if (randomNumber < bucket)
                {
                    return arrayIndex;
                }
            }
            
            m_debug.LogError("Error in GetWeightedIndex.");
            return 0;
        }

        /// <summary>
        /// Reads m_currentMusicClip and m_currentMusicGroup, so callers set them first. A pending
        /// fade-out is killed so its completion does not stop this track.
        /// </summary>
        private void PlayMusic(float fadeInTime, float volume, float pitch)
        {
            if (m_musicFadeOutTween != null)
            {
                m_musicFadeOutTween.Kill();
                m_musicFadeOutTween = null;
            }
            m_musicSource.clip = m_currentMusicClip;
            // Any loop type other than NO_LOOP loops the whole clip.
            m_musicSource.loop = (m_currentMusicGroup.m_options.m_loopType != AudioClipLoopType.NO_LOOP);
            m_musicSource.mute = !enableMusic;
            m_musicSource.pitch = pitch;
            // With a fade, volume starts at 0 and tweens to the target; otherwise it is set at
            // once.
            if (fadeInTime > 0f)
            {
                m_musicSource.volume = 0f;
                TweenParms parms = new TweenParms();
                parms.Prop("volume", volume);
                HOTween.To(m_musicSource, fadeInTime, parms);
            }else{
                m_musicSource.volume = volume;
            }
            m_musicSource.Play();
        }

        /// <summary>
        /// The current clip and group are cleared at once, even during a fade, so a second Stop
        /// during the fade returns early.
        /// </summary>
        private void StopMusic(float fadeOutTime)
        {
            if (fadeOutTime > 0f)
            {
                TweenParms parms = new TweenParms();
                parms.Prop("volume", 0f);
                // Stop runs when the fade completes, leaving the volume at 0 until the next
                // PlayMusic sets it.
                parms.OnComplete(()=> { m_musicSource.Stop(); });
                m_musicFadeOutTween = HOTween.To(m_musicSource, fadeOutTime, parms);
            }else{
                m_musicSource.Stop();
            }
            m_currentMusicClip = null;
            m_currentMusicGroup = null;
        }
    }
}
