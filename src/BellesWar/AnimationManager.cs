/*
 * Weapon animations per deck theme. Initialize loads, for every deck type, the weapon animation
 * prefab and the animator override controller of the gun and the knife; a deck without its own
 * version uses the DEFAULT deck's. GetWeapon answers the prefab (or a copy of it under the
 * CenterAnchor) and BindAnimationOverride the controller that skins the animator for that deck.
 * Resources: Prefabs/WeaponAnimations/<Deck>/<Weapon>Animation and <Weapon>Override, with
 * Prefabs/WeaponAnimations/<Weapon>Animation and <Weapon>Override as the DEFAULT versions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Pelsatia;

namespace BellesWar
{
	public class AnimationManager : AppManagerBase<AnimationManager>
	{
		private const DebugFilter.Level DEBUG_LEVEL = DebugFilter.Level.WARNINGS;
		private const DebugFilter.Detail DEBUG_DETAIL = DebugFilter.Detail.FUNCTION;
		private const DebugFilter.Output DEBUG_OUTPUT = DebugFilter.Output.LOG;

		private const string WEAPON_PATH_ROOT = "Prefabs/WeaponAnimations/";
		private const string ANIMATION_SUFFIX = "Animation";
		private const string OVERRIDE_SUFFIX = "Override";
		private const string PARENT_ANCHOR = "CenterAnchor";

		private Dictionary<string, GameObject> m_weapons = new Dictionary<string, GameObject>();
		private Dictionary<string, AnimatorOverrideController> m_overrides = new Dictionary<string, AnimatorOverrideController>();

		public AnimationManager() : base(DEBUG_LEVEL, DEBUG_DETAIL, DEBUG_OUTPUT)
		{
		}

		#region Initialization
		public void Initialize(CoroutineTracker tracker)
		{
			CoroutineManager.instance.AddCoroutineCallback(tracker, null, 0, new CoroutineManager.Iterator(LoadAnimations));
		}

		private IEnumerator LoadAnimations(CoroutineIterator iterator)
		{
			string[] weapons = new string[] { WeaponName(PrimaryWeapon.GUN.ToString()), WeaponName(SecondaryWeapon.KNIFE.ToString()) };
			foreach (DeckType deck in Enum.GetValues(typeof(DeckType)))
			{
				foreach (string weapon in weapons)
				{
					Load(deck, weapon);
				}
				yield return null;
			}
		}

		// loads and caches the deck's prefab and override, falling back to the DEFAULT deck's
		private void Load(DeckType deck, string weapon)
		{
			string key = Key(deck, weapon);
			if (m_weapons.ContainsKey(key))
			{
				return;
			}

			string folder = (deck == DeckType.DEFAULT) ? WEAPON_PATH_ROOT : WEAPON_PATH_ROOT + deck.ToString() + "/";
			GameObject prefab = Resources.Load(folder + weapon + ANIMATION_SUFFIX) as GameObject;
			// an untyped load answers null when the deck has no file of its own
			AnimatorOverrideController controller = Resources.Load(folder + weapon + OVERRIDE_SUFFIX) as AnimatorOverrideController;

			if (deck != DeckType.DEFAULT)
			{
				Load(DeckType.DEFAULT, weapon);
				string defaultKey = Key(DeckType.DEFAULT, weapon);
				if (prefab == null)
				{
					prefab = m_weapons[defaultKey];
				}
				if (controller == null)
				{
					controller = m_overrides[defaultKey];
				}
			}
			else if (prefab == null)
			{
				m_debug.LogError("Weapon animation missing: " + weapon);
			}

			m_weapons[key] = prefab;
			m_overrides[key] = controller;
		}
		#endregion

		#region Weapons
		public GameObject GetWeapon(DeckType deck, PrimaryWeapon weapon, bool instantiate)
		{
			return GetWeapon(deck, WeaponName(weapon.ToString()), instantiate);
		}

		public GameObject GetWeapon(DeckType deck, SecondaryWeapon weapon, bool instantiate)
		{
			return GetWeapon(deck, WeaponName(weapon.ToString()), instantiate);
		}

		public AnimatorOverrideController BindAnimationOverride(DeckType deck, PrimaryWeapon weapon)
		{
			return GetOverride(deck, WeaponName(weapon.ToString()));
		}

		public AnimatorOverrideController BindAnimationOverride(DeckType deck, SecondaryWeapon weapon)
		{
			return GetOverride(deck, WeaponName(weapon.ToString()));
		}

		private GameObject GetWeapon(DeckType deck, string weapon, bool instantiate)
		{
			Load(deck, weapon);
			GameObject prefab = m_weapons[Key(deck, weapon)];
			if (!instantiate || prefab == null)
			{
				return prefab;
			}

			GameObject parent = GameObject.Find(PARENT_ANCHOR);
			if (parent != null)
			{
				return NGUITools.AddChild(parent, prefab);
			}
			return UnityEngine.Object.Instantiate(prefab) as GameObject;
		}

		private AnimatorOverrideController GetOverride(DeckType deck, string weapon)
		{
			Load(deck, weapon);
			AnimatorOverrideController controller = m_overrides[Key(deck, weapon)];
			if (controller == null)
			{
				m_debug.LogWarning("Animation override missing: " + deck + " " + weapon);
			}
			return controller;
		}
		#endregion

		#region Helpers
		private static string Key(DeckType deck, string weapon)
		{
			return deck.ToString() + "/" + weapon;
		}

		// GUN -> Gun, SMOKE_BOMB -> SmokeBomb
		private static string WeaponName(string enumName)
		{
			StringBuilder name = new StringBuilder();
			foreach (string part in enumName.Split('_'))
			{
				if (part.Length > 0)
				{
					name.Append(part.Substring(0, 1).ToUpperInvariant());
					name.Append(part.Substring(1).ToLowerInvariant());
				}
			}
			return name.ToString();
		}
		#endregion
	}
}
