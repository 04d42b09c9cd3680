/*
 * Holds a list of encoded tokens and a key in m_uuid, loaded as the Posse prefab asset, and hands
 * out one token picked at random after decoding it with Decrypt.
 */
using System;
using System.Text;
using Pelsatia;
using UnityEngine;

namespace BellesWar
	{
		public class PosseConfig : MonoBehaviour
		{
			public const string NAME = "PosseConfig";
			public const AppManager.Format FORMAT = AppManager.Format.PREFAB;

			public string m_uuid;
			public string[] m_tokens;

            public static AppAssetInfo AssetInfo() {
                return new AppAssetInfo("Posse", PosseConfig.NAME, AppManager.Format.PREFAB, AppManager.Variant.NONE);
            }

			public string GetRandomToken()
			{
				// Random.Range with int arguments excludes the upper bound, so any index from 0 to
				// Length-1 can be picked.
				return PosseConfig.Decrypt(this.m_tokens[UnityEngine.Random.Range(0, this.m_tokens.Length)], this.m_uuid);
			}

			/// <summary>
			/// Strips hyphens from both strings, then adds each base-36 digit of message (0-9 then
			/// A-Z) to the digit at the same position in code, modulo 36. For example, Z (35) plus
			/// 2 gives 37, which wraps to 1 and is written 1. code must be at least as long as
			/// message after stripping.
			/// </summary>
			private static string Decrypt(string message, string code)
			{
				string text = message.Replace("-", string.Empty);
				string text2 = code.Replace("-", string.Empty);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < text.Length; i++)
				{
					char c = text[i];
					char c2 = text2[i];
					int num = (c < 'A') ? (c - '0') : (c - 'A' + 10);
					int num2 = (c2 < 'A') ? (c2 - '0') : (c2 - 'A' + 10);
					int num3 = num + num2;
					if (num3 > 35)
					{
						num3 -= 36;
					}
					char value = (char)((num3 < 10) ? (num3 + 48) : (num3 - 10 + 65));
					stringBuilder.Append(value);
				}
				return stringBuilder.ToString();
			}
		}
	}
