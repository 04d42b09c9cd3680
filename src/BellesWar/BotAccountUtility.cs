using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pelsatia;

using HydraRequestHandler = AgoraGames.Hydra.Client.HydraRequestHandler;
using Hydra = AgoraGames.Hydra;

namespace BellesWar
{
	public class BotAccountUtility : MonoBehaviour
	{
		bool m_processingNewAccount = false;
		string m_username = string.Empty;
		private const string NAME_TAKEN_MESSAGE = "The username is already taken";
		private const string AVATAR_DEVICE_PREFIX = "http://devnam.pelsatia.example/";
		private const string AVATAR_DATA_SPLIT = "/";

		void OnGUI()
		{
			if(Debug.isDebugBuild)
			{
				if(GUILayout.Button("Create Bot Hydra Accounts"))
				{ //creates a hydra account with all the names in the Bot Replacements Config
					StartCoroutine(ProcessNewAccounts());
				}

				GUILayout.BeginHorizontal();

				GUILayout.Label("Username");
				m_username = GUILayout.TextArea(m_username, GUILayout.Width(200));
				if(GUILayout.Button("Update Identity"))
				{ //Usage: enter the username in the field, then click update, it will create/update identity of that username (bot names must be inside bot config)
					BotConfig botConfig = AppManagerBase<ConfigManager>.instance.GetConfig<BotConfig>(BotConfig.AssetInfo());
					BotConfig.Bot bot = botConfig.GetByUniqueName(m_username);
					var auth = new Hydra.HydraAuth(m_username, "P4ssw0rd!");
					Hydra.Client.Instance.Startup(auth, (Hydra.Client.StartupData)(-1), (Hydra.Request req) => 
					{
						if(req.HasError())
						{
							Debug.LogError("Startup error: " + req.ErrorMessage);
						} else
						{
							Debug.Log("Start up worked! Setting identity info for " + bot.m_shortName);
							var accountResult = Hydra.Client.Instance.MyAccount;
							SetIdentity(ref accountResult, bot.m_shortName, bot.m_avatarId);
						}
					});
				}

				GUILayout.EndHorizontal();

				GUILayout.Label("");
				GUILayout.Label("");

				if(GUILayout.Button("Cancel"))
				{
					pendingCancel = true;
				}
			}
		}

		bool pendingCancel = false;

		IEnumerator ProcessNewAccounts()
		{
			BotConfig botConfig = AppManagerBase<ConfigManager>.instance.GetConfig<BotConfig>(BotConfig.AssetInfo());
			List<BotConfig.Bot> bots = botConfig.m_bots;
			int index = 0;
			foreach(BotConfig.Bot bot in bots)
			{
				if(pendingCancel)
				{ //if user cancels
					pendingCancel = false;
					break;
				}
				if(AccountManager.instance.CheckIfHydraLoggedIn())
				{
					m_processingNewAccount = true;
					Hydra.Client.Instance.Account.CreateAccount(bot.m_uniqueName, "P4ssw0rd!", AccountCreateComplete);
				}
				while(m_processingNewAccount)
				{
					yield return null;
				}

				Debug.Log(index);
			}

			Debug.LogWarning("Account creation complete");
		}

		private void AccountCreateComplete(Hydra.Models.Account account, Hydra.Request request)
		{ //success/fail for creating an account
			string name = string.Empty;
			if(request.HasError())
			{ //if an error happens
				Debug.LogWarning(request.ErrorMessage);
				m_processingNewAccount = false;
				if(request.ErrorMessage.Contains(NAME_TAKEN_MESSAGE))
				{ //if name is taken, try next name
					Dictionary<string, string> dict = request.Param as Dictionary<string, string>;
					name = dict["username"];
					Debug.Log("Account name " + name + " already exists, make sure it's a bot, if not, modify this bot name to create an account for it");
					m_processingNewAccount = false;
				}
			} else
			{ //otherwise creation success, login to that account
				Debug.LogWarning("CREATED " + account.Identity.UserName);
				BotConfig botConfig = AppManagerBase<ConfigManager>.instance.GetConfig<BotConfig>(BotConfig.AssetInfo());
				BotConfig.Bot bot = botConfig.GetByUniqueName(account.Identity.UserName);
				var auth = new Hydra.HydraAuth(account.Identity.UserName, "P4ssw0rd!");
				Hydra.Client.Instance.Startup(auth, (Hydra.Client.StartupData)(-1), (Hydra.Request req) => 
				{
					if(req.HasError())
					{
						Debug.LogError("Startup error: " + req.ErrorMessage);
						m_processingNewAccount = false;
					} else
					{
						SetIdentity(ref account, bot.m_shortName, bot.m_avatarId);
					}
				});
			}
		}

		private void SetIdentity(ref Hydra.Models.Account account, string shortName, string avatarId)
		{
			if(String.IsNullOrEmpty(avatarId))
			{ //if the bot config don't have an avatarId, give a random avatar id
				avatarId = AvatarManager.instance.GetRandomAvatarId();
			}

			string botAvatar = WWW.EscapeURL(shortName + AVATAR_DATA_SPLIT + avatarId); //bot's user name plus "/" plus the avatar id, must use it for avatar to work
			account.Identity.Avatar = AVATAR_DEVICE_PREFIX + botAvatar;

			Hydra.Models.Account tempAccount = account;
			Hydra.Models.Identity tempIdentity = tempAccount.Identity;
			tempAccount.UpdateIdentity(tempIdentity, (Hydra.Request request) => 
			{
				if(!request.HasError())
				{
					Debug.Log("Successfully updated identity");
				} else
				{
					Debug.LogError("Error: " + request.Status + " " + request.ErrorMessage);
				}

				m_processingNewAccount = false;

				//test to see avatar for the new account
				Debug.Log("New avatar: " + tempAccount.Identity.Avatar);
			});

			account = tempAccount; //return the account
		}
	}
}
