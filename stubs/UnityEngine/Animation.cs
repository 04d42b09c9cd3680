// Stand-in for the Unity engine's Animator, Animation, AudioSource and ParticleSystem: states and times that run with the loop.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	// A state of an animator controller asset: its full name ("Base Layer.Idle"), clip length, tag, the
	// trigger or bool parameter that enters it, and the state it moves on to when its clip ends (exit time).
	[Serializable]
	public class AnimatorControllerState
	{
		public string name = "";
		public float length = 1f;
		public string tag = "";
		public string enter = "";
		public string next = "";
	}

	public class RuntimeAnimatorController : Object
	{
		[SerializeField] internal AnimatorControllerState[] m_States = new AnimatorControllerState[0];
		[SerializeField] internal string m_DefaultState = "";

		internal virtual AnimatorControllerState[] states { get { return m_States; } }
		internal virtual string defaultState { get { return m_DefaultState; } }
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		[SerializeField] internal RuntimeAnimatorController m_Controller;

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		/// <summary>
		/// Only the wrapped controller's states are used and clip overrides are not modelled, so
		/// state lengths stay those of the wrapped controller; in Unity an overriding clip sets the
		/// state's length.
		/// </summary>
		internal override AnimatorControllerState[] states { get { return m_Controller != null ? m_Controller.states : m_States; } }
		internal override string defaultState { get { return m_Controller != null ? m_Controller.defaultState : m_DefaultState; } }
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public int tagHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
	}

	public class Animator : Behaviour
	{
		[SerializeField] internal RuntimeAnimatorController m_Controller;
		int m_stateHash;
		int m_tagHash;
		float m_length = 1f;
		float m_startTime;
		float m_extraTime;
		bool m_stateSet;
		string m_next;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; m_stateSet = false; }
		}

		// Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		void EnsureState()
		{
			if (m_stateSet) return;
			string first = m_Controller != null ? m_Controller.defaultState : "";
			AnimatorControllerState[] states = m_Controller != null ? m_Controller.states : null;
			if (string.IsNullOrEmpty(first) && states != null && states.Length > 0) first = states[0].name;
			Enter(StringToHash(first ?? ""), 0f);
		}

		// A state whose clip has ended moves on to its next state, keeping the time past the end.
		void Advance()
		{
			for (int i = 0; i < 8 && !string.IsNullOrEmpty(m_next); i++)
			{
				float over = Time.time - m_startTime + m_extraTime - m_length;
				if (over < 0f) return;
				Enter(StringToHash(m_next), 0f);
				m_extraTime = over;
			}
		}

		void Enter(int hash, float normalizedTime)
		{
			m_stateSet = true;
			m_stateHash = hash;
			m_tagHash = 0;
			m_length = 1f;
			m_next = null;
			AnimatorControllerState[] states = m_Controller != null ? m_Controller.states : null;
			if (states != null)
				foreach (AnimatorControllerState s in states)
					if (StringToHash(s.name) == hash)
					{
						m_tagHash = StringToHash(s.tag ?? "");
						if (s.length > 0f) m_length = s.length;
						m_next = s.next;
					}
			m_startTime = Time.time;
			m_extraTime = normalizedTime * m_length;
		}

		// The state a parameter enters: the controller's state for it, else the state named like the parameter.
		int StateFor(int parameterHash)
		{
			AnimatorControllerState[] states = m_Controller != null ? m_Controller.states : null;
			if (states != null)
				foreach (AnimatorControllerState s in states)
					if (!string.IsNullOrEmpty(s.enter) && StringToHash(s.enter) == parameterHash) return StringToHash(s.name);
			return parameterHash;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureState();
			Advance();
			float elapsed = Time.time - m_startTime + m_extraTime;
			return new AnimatorStateInfo { nameHash = m_stateHash, tagHash = m_tagHash, length = m_length, normalizedTime = elapsed / m_length };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		/// <summary>
		/// Always false here, because states switch at once with no blend; Unity reports true while
		/// a transition runs.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash, normalizedTime); }

		/// <summary>
		/// Enters the state at once; in Unity a trigger only sets a parameter for transitions to
		/// consume.
		/// </summary>
		public void SetTrigger(int id) { Enter(StateFor(id), 0f); }

		public void SetBool(string name, bool value)
		{
			// False is ignored and no value is stored, while in Unity a bool set to false can
			// drive transitions out.
			if (value) Enter(StateFor(StringToHash(name)), 0f);
		}

		// Moves the current state's time on by deltaTime seconds.
		public void Update(float deltaTime)
		{
			EnsureState();
			m_extraTime += deltaTime;
		}
	}

	public class Animation : Behaviour
	{
		[SerializeField] internal AnimationClip m_Clip;
		[SerializeField] internal AnimationClip[] m_Animations = new AnimationClip[0];
		float m_startTime;
		float m_length;
		bool m_playing;

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		/// <summary>
		/// Ends after one clip length even for a looping clip, since wrap modes aren't modelled;
		/// Unity keeps a looping animation playing.
		/// </summary>
		public bool isPlaying { get { return m_playing && Time.time - m_startTime < m_length; } }

		public bool Play() { return Play(m_Clip != null ? m_Clip.name : null); }

		public bool Play(string animation)
		{
			AnimationClip found = m_Clip != null && (animation == null || m_Clip.name == animation) ? m_Clip : null;
			foreach (AnimationClip c in m_Animations)
				if (found == null && c != null && c.name == animation) found = c;
			m_length = found != null ? found.length : 1f;
			m_startTime = Time.time;
			m_playing = true;
			// Always true, and a name that matches no clip plays for one second; Unity returns
			// false when it can't play the clip.
			return true;
		}

		public void Stop() { m_playing = false; }

		public void Rewind() { m_startTime = Time.time; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] internal AudioClip m_Clip;
		[SerializeField] internal float m_Volume = 1f;
		[SerializeField] internal float m_Pitch = 1f;
		[SerializeField] internal bool m_Loop;
		[SerializeField] internal bool m_Mute;
		[SerializeField] internal bool m_PlayOnAwake = true;
		float m_startTime;
		float m_pausedAt = -1f;
		bool m_playing;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool mute { get { return m_Mute; } set { m_Mute = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

		// Playing until the clip has run out (at the pitch's speed), or for ever when looping.
		public bool isPlaying
		{
			get
			{
				if (!m_playing || m_Clip == null || m_pausedAt >= 0f) return false;
				return m_Loop || (Time.time - m_startTime) * Math.Abs(m_Pitch) < m_Clip.length;
			}
		}

		public float time
		{
			get
			{
				if (!m_playing || m_Clip == null) return 0f;
				float t = ((m_pausedAt >= 0f ? m_pausedAt : Time.time) - m_startTime) * Math.Abs(m_Pitch);
				return m_Loop ? Mathf.Repeat(t, m_Clip.length) : Mathf.Min(t, m_Clip.length);
			}
		}

		internal override void OnEngineActivated()
		{
			if (m_PlayOnAwake && m_Enabled && m_Clip != null) Play();
		}

		internal override void OnEngineDeactivated() { Stop(); }

		public void Play()
		{
			if (m_pausedAt >= 0f && m_playing) m_startTime += Time.time - m_pausedAt;
			else m_startTime = Time.time;
			m_pausedAt = -1f;
			m_playing = true;
		}

		public void Pause()
		{
			if (m_playing && m_pausedAt < 0f) m_pausedAt = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
			m_pausedAt = -1f;
		}

		/// <summary>
		/// Plays nothing and leaves isPlaying and time unchanged; Unity plays the clip over what
		/// the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }

		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[SerializeField] internal float m_Duration = 5f;
		[SerializeField] internal bool m_Loop = true;
		[SerializeField] internal bool m_PlayOnAwake = true;
		[SerializeField] internal float m_EmissionRate = 10f;
		[SerializeField] internal bool m_EnableEmission = true;
		[SerializeField] internal int m_MaxParticles = 1000;
		[SerializeField] internal float m_StartLifetime = 5f;
		[SerializeField] internal float m_StartSize = 1f;
		[SerializeField] internal float m_PlaybackSpeed = 1f;
		bool m_playing;
		bool m_started;
		float m_startTime;
		float m_stopTime;
		readonly List<KeyValuePair<float, int>> m_bursts = new List<KeyValuePair<float, int>>();

		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
		public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
		public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
		public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
		public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }

		float Now { get { return Time.time * m_PlaybackSpeed; } }

		float EmissionEnd
		{
			get
			{
				float end = m_playing ? Now : m_stopTime;
				return m_Loop ? end : Math.Min(end, m_startTime + m_Duration);
			}
		}

		public bool isPlaying { get { return m_playing && (m_Loop || Now - m_startTime < m_Duration); } }

		// Particles emitted (continuously and by Emit) that are still within their lifetime.
		public int particleCount
		{
			get
			{
				// No particles are simulated: the count is the emission rate times the emitting
				// time inside the last lifetime, plus recent Emit bursts, capped at maxParticles;
				// with rate 10 and lifetime 5 it is 20 at 2 s after Play and 50 from 5 s on.
				float now = Now;
				float count = 0f;
				if (m_started && m_EnableEmission)
				{
					float from = Math.Max(m_startTime, now - m_StartLifetime);
					float to = EmissionEnd;
					if (to > from) count += (to - from) * m_EmissionRate;
				}
				foreach (KeyValuePair<float, int> b in m_bursts)
					if (now - b.Key < m_StartLifetime) count += b.Value;
				return Math.Min(m_MaxParticles, (int)count);
			}
		}

		internal override void OnEngineActivated()
		{
			if (m_PlayOnAwake) Play();
		}

		public void Play()
		{
			m_startTime = Now;
			m_playing = true;
			m_started = true;
		}

		public void Stop()
		{
			if (m_playing) m_stopTime = Now;
			m_playing = false;
		}

		public void Emit(int count) { m_bursts.Add(new KeyValuePair<float, int>(Now, count)); }
	}
}
