/*
 * Debug cheat panel drawn with Unity's immediate-mode GUI. Start builds one
 * CheaterPanelAchievement for each achievement the Hydra client reports, pairing its slug with the
 * game achievement looked up by that slug. OnGUI then shows either a small corner button or a
 * full-screen scrolling list of those entries. Clicking an entry writes its profileEnum and
 * cheatValue into the profile interface, saves, and collapses the panel. Two static lookups
 * convert between achievement slugs and the ProfileEnum counter each slug tracks.
 */
using UnityEngine;
using System.Collections.Generic;
using BellesWar;
using Pelsatia;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;

public class AchievementHelper : MonoBehaviour 
{
	/// <summary>
	/// Filled once in Start and read on every GUI pass, so achievements the client learns about
	/// after Start never appear.
	/// </summary>
	private List<CheaterPanelAchievement> achievements;
	public ProfileInterface profileInterface;
	
	/// <summary>
	/// True shows only the corner button and false shows the full panel; it starts true.
	/// </summary>
	private bool minimizeWindow;
	
	private Rect screenBoxRect;
	private Rect minimizeWindowRect;
	private Vector2 scrollWindowPosition = new Vector2( 0, 0 );
	
	void Start () 
	{
		minimizeWindow = true;
		
		// A 100x100 square in the top-right corner, sized from the screen width at Start, so a
		// later resolution change does not move it.
		minimizeWindowRect = new Rect(Screen.width - 100 , 0, 100, 100 );
		
		screenBoxRect = new Rect( 0, 0, Screen.width, Screen.height );
		
		achievements = new List<CheaterPanelAchievement>();
		if( profileInterface == null ) profileInterface = ProfileManager.instance;	// an interface field: no scene can set it
		
		// Each value becomes one button, in the dictionary's enumeration order.
		Dictionary<string, AgoraGames.Hydra.Models.Achievement> allAchievements = AgoraGames.Hydra.Client.Instance.AllAchievements;
	
		foreach( AgoraGames.Hydra.Models.Achievement it in allAchievements.Values )
		{
			achievements.Add( new CheaterPanelAchievement(it.Slug, Pelsatia.AppManagerBase<BellesWar.AchievementManager>.instance.GetAchievementByID( it.Slug ) ) );
		}
	}
	
	void Update() 
	{
		
	}
	
	void OnGUI()
	{
		// OnGUI can run several times per frame, and each pass must match every Begin call below
		// with its End, as Unity's layout system requires.
		if( !minimizeWindow )
		{
			GUI.Box(screenBoxRect, string.Empty);
			GUILayout.BeginArea(screenBoxRect);	
			GUILayout.BeginVertical(new GUILayoutOption[0]);
			
			if( GUILayout.Button("CLOSE", new GUILayoutOption[1] {GUILayout.Height(75) }) )
			{
				minimizeWindow = true;
			}
			
			GUILayout.Space(10);
			
			scrollWindowPosition = GUILayout.BeginScrollView (scrollWindowPosition,new GUILayoutOption[0]);
			
			foreach( CheaterPanelAchievement it in achievements )
			{
				if(GUILayout.Button( it.buttonLabelString, new GUILayoutOption[1] {GUILayout.Height(75) }) )
				{
					// Save follows each SetInt so the cheated value is stored straight away; the
					// panel then closes.
					profileInterface.SetInt(it.profileEnum, it.cheatValue);
					profileInterface.Save();
					
					minimizeWindow = true;
				}
			}
			
			GUILayout.EndScrollView();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
		else
		{
			if( GUI.Button( minimizeWindowRect, "Cheater Panel" ))
			{
				minimizeWindow = false;
			}
		}
	}
	
	/// <summary>
	/// Despite its name, this maps an achievement slug to the ProfileEnum counter it tracks.
	/// Several tiers share one counter; for example, all three "-war" slugs return WAR_WINS. An
	/// unknown slug falls back to WINS.
	/// </summary>
	public static ProfileEnum GetAchievementIDByEnum( string id )
	{
		switch( id )
		{
		case "private-war": return ProfileEnum.WAR_WINS;
		case "captain-war": return ProfileEnum.WAR_WINS;
		case "first-lieutenant-war": return ProfileEnum.WAR_WINS;
			
		case "novice-strategist": return ProfileEnum.WINS;
		case "advanced-strategist": return ProfileEnum.WINS;
		case "brilliant-strategist": return ProfileEnum.WINS;
			
		case "dedicated-flipper": return ProfileEnum.HANDS_PLAYED;
		case "run-the-gamut": return ProfileEnum.BEAT_CHARACTERS;
		case "been-busy": return ProfileEnum.HOURLY_WINS;
			
		case "target-practice": return ProfileEnum.USED_GUN;
		case "veteran-shooter": return ProfileEnum.USED_GUN;
		case "trigger-happy": return ProfileEnum.USED_GUN;
		
		case "knife-thrower": return ProfileEnum.USED_KNIFE;
		case "knife-supreme": return ProfileEnum.USED_KNIFE;
		case "knife-virtuoso": return ProfileEnum.USED_KNIFE;
		
		case "well-played": return ProfileEnum.ACES_SHOT;
			
		case "good-start": return ProfileEnum.ONLINE_WINS;
		case "dedicated-performer": return ProfileEnum.ONLINE_WINS;
		case "war-performer": return ProfileEnum.ONLINE_WINS;
			
		case "knife-defense": return ProfileEnum.BEAT_GUN;
		case "perfect-timing": return ProfileEnum.BEAT_GUN;
		case "dead-eye": return ProfileEnum.BEAT_GUN;
			
		case "good-offense": return ProfileEnum.BEAT_KNIFE;
		case "spot-on": return ProfileEnum.BEAT_KNIFE;
		case "clairvoyance": return ProfileEnum.BEAT_KNIFE;
			
		case "are-you-kidding": return ProfileEnum.TIES;
		case "peace-to-all": return ProfileEnum.NO_WAR;
		case "get-stabby": return ProfileEnum.MATCH_KNIVES;
			
		case "make-you-look": return ProfileEnum.WEBSITE_VISITS;
			
		default: return ProfileEnum.WINS;
		}
	}
	
	/// <summary>
	/// Shared buffer returned by the ProfileEnum overload below.
	/// </summary>
	static List<string> slugs;
	
	/// <summary>
	/// Inverse of the overload above: returns every slug the given counter tracks, in tier order.
	/// The same static list is cleared and refilled on each call, so a list kept from an earlier
	/// call changes. An enum value with no case returns an empty list.
	/// </summary>
	public static List<string> GetAchievementIDByEnum( ProfileEnum achievementEnum )
	{
		if( slugs == null )
			slugs = new List<string>();
		
		slugs.RemoveRange(0, slugs.Count);
		
		switch( achievementEnum)
		{
		case ProfileEnum.WAR_WINS:
			slugs.Add( "private-war" );
			slugs.Add( "captain-war" );
			slugs.Add( "first-lieutenant-war" );
			break;
		case ProfileEnum.WINS:
			slugs.Add( "novice-strategist" );
			slugs.Add( "advanced-strategist" );
			slugs.Add( "brilliant-strategist" );
			break;
						
		case ProfileEnum.HANDS_PLAYED:
			slugs.Add( "dedicated-flipper" );
			break;
		case ProfileEnum.BEAT_CHARACTERS:
			slugs.Add( "run-the-gamut" );
			break;
		case ProfileEnum.HOURLY_WINS:
			slugs.Add( "been-busy" );
			break;
						
		case ProfileEnum.USED_GUN:			
			slugs.Add( "target-practice" );			
			slugs.Add( "veteran-shooter" );			
			slugs.Add( "trigger-happy" );
			break;
		case ProfileEnum.USED_KNIFE:
			slugs.Add( "knife-thrower" );
			slugs.Add( "knife-supreme" );
			slugs.Add( "knife-virtuoso" );
			break;
						
		case ProfileEnum.ACES_SHOT:
			slugs.Add( "well-played" );
			break;
						
		case ProfileEnum.ONLINE_WINS:
			slugs.Add( "good-start" );
			slugs.Add( "dedicated-performer" );
			slugs.Add( "war-performer" );
			break;
						
		case ProfileEnum.BEAT_GUN:
			slugs.Add( "knife-defense" );
			slugs.Add( "perfect-timing" );
			slugs.Add( "dead-eye" );
			break;
		case ProfileEnum.BEAT_KNIFE:
			slugs.Add( "good-offense" );
			slugs.Add( "spot-on" );
			slugs.Add( "clairvoyance" );
			break;
						
		case ProfileEnum.TIES:
			slugs.Add( "are-you-kidding" );
			break;
		case ProfileEnum.NO_WAR:
			slugs.Add( "peace-to-all" );
			break;
		case ProfileEnum.MATCH_KNIVES:
			slugs.Add( "get-stabby" );
			break;
						
		case ProfileEnum.WEBSITE_VISITS:
			slugs.Add( "make-you-look" );
			break;
		}
		
		return slugs;
	}
}
