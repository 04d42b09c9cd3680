using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Pelsatia;
using UnityEngine;

namespace BellesWar
{
	/*
	=============================================
		WarAnimationPanelLogic
	--------------------------------------------
		Handles gun firing animation for winners and losers of each round.
	=============================================
	*/
	public class WarAnimationPanelLogic : PanelLogicBase
	{
		#region Delegates and Events
		
		public delegate void WarPanelEndHandler();

		#endregion Delegates and Events
		#region Member Fields
		
		private GameSceneController m_sceneController = null;
		
		[SerializeField]
		private ConfettiGun m_leftGun = null;
		
		[SerializeField]
		private ConfettiGun m_rightGun = null;
		
		[SerializeField]
		private MeshRenderer m_dimmer = null;
		
		private Material m_dimmerMaterial;
		
		private CoroutineTracker m_routines;
		
		private CardDeck.Result m_winner;
		
		#endregion Member Fields
		#region Panel Logic -> Initialize / Activate / Layout
		
		public override void Initialize()
		{
			// Load textures
			LoadAssetBundleTextures();
			
			// Setup coroutine tracker
			m_routines = CoroutineManager.instance.CreateTracker();
			
			// Cache scene controller
			m_sceneController = GameObject.Find("SceneController").GetComponent<GameSceneController>();
			
			// Get the cards from the scene controller
			int leftPoints = m_sceneController.localCard.GetPoints();
			int rightPoints = m_sceneController.remoteCard.GetPoints();
			
			// Determine who won the round based on those two cards
			m_winner = CardDeck.GetDrawResult(leftPoints, rightPoints);
			
			// Prepare guns to be fired
			m_leftGun.Initialize(m_winner, OnFinishFiringGuns);
			m_rightGun.Initialize(m_winner, OnFinishFiringGuns);

			if (m_winner == CardDeck.Result.PLAYER) {
				AudioManager.instance.Play(AudioClipGroupName.VO_GUN_SUCCESS);
			} else {
				AudioManager.instance.Play(AudioClipGroupName.VO_WEAPON_FAIL);
			}
			
			// Dim everything to black for the guns
			if (m_dimmerMaterial == null) {
				m_dimmerMaterial = m_dimmer.material;
			}
		
			HOTween.From(m_dimmerMaterial, 0.5f, "color", new Color(0, 0, 0, 0));
		}
		
		// Start gun animation by sliding left and right guns in
		public override void Activate(PanelActivation reason)
		{
			if( reason == PanelActivation.FORWARD ) {
				if( m_leftGun != null ) {
					m_leftGun.SlideGun(ConfettiGun.SlideDirection.IN);
				}
				if( m_rightGun != null ) {
					m_rightGun.SlideGun(ConfettiGun.SlideDirection.IN, OnFinishGunSlide);
				}
				audioManager.Play(AudioClipGroupName.SFX_GUN_TAP);
			}
		}
		
		private IEnumerator DelayedOpponentFireGun(CoroutineIterator itr)
		{
			yield return new WaitForSeconds(0.25f);
			m_rightGun.FireGun();
		}
		
		// Left gun always fire first. If player lost, the right gun fires after a delay, otherwise it just fires
		private void OnFinishGunSlide()
		{
			m_leftGun.FireGun();
			if( m_winner == CardDeck.Result.PLAYER ) {
				CoroutineManager.instance.AddCoroutineCallback(m_routines, null, 0, DelayedOpponentFireGun, null);
			} else {
				m_rightGun.FireGun();
			}
		}
		
		// Begin triggering state to move onto the next phase
		private void OnFinishFiringGuns()
		{
			if( m_leftGun.isFinished && m_rightGun.isFinished ) {
				CoroutineManager.instance.AddCoroutineCallback(m_routines, null, 0, SlideGunsOut, null);
			}
		}
		
		// Before ending gun fire panel state, tell the game state that we're done with the war anim.
		private void OnFinishWarAnimation()
		{
			if( coreInterface.opponent.isAi == true ) {
				m_sceneController.handWaitState.SetAi();
			}
			m_sceneController.handWaitState.SetState();
			
			// Fade out the dimmer and then end the panel
			var parms = new TweenParms();
			parms.Prop("color", new Color(0, 0, 0, 0));
			parms.OnComplete( () => {
				// We no longer use the end panel handler trigger.
				PanelManager.instance.Back();
			});
			
			HOTween.To(m_dimmerMaterial, 0.5f, parms);
		}
		
		private IEnumerator SlideGunsOut(CoroutineIterator itr)
		{
			yield return new WaitForSeconds(1.0f);
			m_leftGun.SlideGun(ConfettiGun.SlideDirection.OUT);
			m_rightGun.SlideGun(ConfettiGun.SlideDirection.OUT, OnFinishWarAnimation);
		}
		
		public override void SetLayout( AspectRatio aspect )
		{
			m_leftGun.SetAspectRatio( aspect );
			m_rightGun.SetAspectRatio( aspect );

		}
		#endregion Panel Logic -> Initialize / Activate / Layout
		#region Cleanup
		
		private void OnDestroy()
		{
			// Must destroy runtime materials!!!
			if( m_dimmerMaterial != null ) {
				DestroyImmediate( m_dimmerMaterial );
			}
		}
		#endregion Cleanup
	}
}
