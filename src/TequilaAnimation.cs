/*
 * Plays the tequila bottle-pass animator and, on success, a "drunk" blur on the peer's played
 * card. The PASS stage waits for the animator to finish. SetDrunkState then marks the peer card
 * for reuse and builds a 2×4 grid of face planes. Column 0 of both rows is the original face
 * plane, and each column shares one new material. UpdateDrunk fades the copies in over 0.25 s,
 * holds them, fades them out from 1.0 s, swirls the rows in opposite directions, and finishes at
 * 1.25 s. If the drunk stage was reached, Cleanup restores the original material and destroys the
 * copies and the materials.
 */
using System;
using UnityEngine;

public class TequilaAnimation : WeaponAnimation {

	private static string _prefabPath = "Prefabs/WeaponAnimations/TequilaAnimation";

	private const int m_drunkCardCount = 4;
	private const int m_drunkDimensionCount = 2;
	private const float m_drunkDisplaceSpeed = 4.0f;
	private const float m_drunkEndTime = 1.25f;

	/// <summary>
	/// Scaled by the face plane's local x scale to give the swirl radius. Its sign sets the
	/// direction of the offsets.
	/// </summary>
	private float m_drunkDisplaceFactor = -0.838f;

	private Material[] m_drunkCardMaterials;
	/// <summary>
	/// Indexed [row, column]. Both rows hold the same original face plane in column 0.
	/// </summary>
	private GameObject[ , ] m_drunkCards;
	private float m_drunkElapsedTime;
	private Material m_drunkOriginalMaterial;
	private TequilaAnimationState m_state;

	public float drunkDisplaceFactor {
		get { return m_drunkDisplaceFactor; }
		set { m_drunkDisplaceFactor = value; }
	}

	public static void Play(GameObject parent, Player owner, Player peer, WeaponActionLogic actionLogic,
	                        EventHandler animStartCallback, EventHandler animDoneCallback) {

		TequilaAnimation tequilaAnimation = NGUITools.AddChild(
			parent, (GameObject)Resources.Load(_prefabPath)).GetComponent<TequilaAnimation>();

		tequilaAnimation.Initialize(owner, peer, actionLogic, animStartCallback, animDoneCallback);
		tequilaAnimation.StartAnimation();
	}

	private void StartAnimation() {
		Transform anim = GetAnimation();
		m_animator = anim.GetComponent<Animator>();

		m_drunkCardMaterials = new Material[m_drunkCardCount];
		m_drunkCards = new GameObject[m_drunkDimensionCount, m_drunkCardCount];
		// Shifts local z by -500, and for an opponent owner turns the effect 180 degrees about z.
		transform.localPosition += new Vector3(0,0,-500);
		if (ownerPlayer.whoAmI == Player.Who.OPPONENT) {
			transform.eulerAngles += new Vector3(0, 0, 180);
		}

		Card playedCard = ownerPlayer.GetPlayCard();
		Card.CardType cardType = playedCard.cardType;
		int cardValue = playedCard.cardValue;
		ownerPlayer.AddPrimaryActionCard(cardType, cardValue);

		anim.parent.gameObject.SetActive(true);
	}

	private Transform GetAnimation() {
		switch(weaponLogic.actionResult) {
		case WeaponResult.SUCCESS:
			return transform.Find("TequilaSuccess").Find("BW_BottlePass_FX");
		case WeaponResult.FAILURE:
			return transform.Find("TequilaFailure").Find("BW_BottlePass_Fail_FX");
		default:
			Debug.LogError("Unsupported weapon result: " + weaponLogic.actionResult.ToString());
			return null;
		}
	}

	/// <summary>
	/// Alpha cap per column. The original fades down to 1 - 0.5 = 0.5, and the copies rise to 0.25,
	/// 0.15 and 0.1.
	/// </summary>
	private float GetDrunkAlphaMax(int arrayIndex) {
		switch(arrayIndex) {
		case 0:
			return 0.5f;
		case 1:
			return 0.25f;
		case 2:
			return 0.15f;
		case 3:
			return 0.1f;
		default:
			return 0.05f;
		}
	}

	private void SetDrunkState() {
		Card peerPlayCard = peerPlayer.GetPlayCard();
		if(peerPlayCard == null) {
			OnWeaponAnimDone();
			return;
		}

		peerPlayer.SetCardReuse();
		m_state = TequilaAnimationState.DRUNK;

		GameObject facePlane = peerPlayCard.cardUI.transform.Find("FacePlane").gameObject;
		// Kept so Cleanup can put the card's own material back.
		m_drunkOriginalMaterial = facePlane.renderer.material;
		for(int i = 0; i < m_drunkDimensionCount; i++) {
			for(int j = 0; j < m_drunkCardCount; j++) {
				if(j == 0) {
					m_drunkCards[i, j] = facePlane;
				} else {
					// Each copy takes the face plane's parent, local rotation, scale and layer.
					// Its position is set every frame in UpdateDrunkDisplace.
					m_drunkCards[i, j] = (GameObject)GameObject.Instantiate(facePlane);
					Transform tf = m_drunkCards[i, j].transform;
					Transform facePlaneTF = facePlane.transform;
					tf.parent = facePlaneTF.parent;
					tf.localRotation = facePlaneTF.localRotation;
					tf.localScale = facePlaneTF.localScale;
					m_drunkCards[i, j].layer = facePlane.layer;
				}

				if(i == 0) {
					// Materials are created only in row 0, so both rows share each column's
					// material and fade together.
					m_drunkCardMaterials[j] = new Material(m_drunkOriginalMaterial);
				}

				m_drunkCards[i, j].renderer.material = m_drunkCardMaterials[j];
			}
		}
	}

	protected override void RunUpdate() {
		m_timeElapsed += Time.deltaTime;
		PlayTimerSoundRandom();
		
		switch(m_state) {
		case TequilaAnimationState.PASS:
			UpdatePass();
			break;
		case TequilaAnimationState.DRUNK:
			UpdateDrunk();
			break;
		default:
			Debug.Log("Unsupported tequila animation state in Update().");
			break;
		}
	}

	private void UpdateDrunk() {
		m_drunkElapsedTime += Time.deltaTime;
		if(m_drunkElapsedTime >= m_drunkEndTime) {
			OnWeaponAnimDone();
		} else {
			// Example: at 0.125 s the amount is 0.5. From 0.25 s to 1.0 s it is 1. At 1.125 s it
			// is back to 0.5.
			if(m_drunkElapsedTime < 0.25f) {
				UpdateDrunkAmount(Mathf.InverseLerp(0, 0.25f, m_drunkElapsedTime));
			} else if(m_drunkElapsedTime > 1.0f) {
				UpdateDrunkAmount(1.0f - Mathf.InverseLerp(1.0f, m_drunkEndTime, m_drunkElapsedTime));
			} else {
				UpdateDrunkAmount(1.0f);
			}

			// The envelope sin(π·t/1.25) rises from 0 to 1 at 0.625 s and returns to 0 at the end.
			// The sin/cos pair turns at 4 rad/s, tracing a circle of radius |displaceMag|.
			float displaceMag = m_drunkDisplaceFactor * m_drunkCards[0 , 0].transform.localScale.x *
				Mathf.Sin(Mathf.InverseLerp(0, m_drunkEndTime, m_drunkElapsedTime) * Mathf.PI);
			float x = displaceMag * Mathf.Sin(m_drunkDisplaceSpeed * m_drunkElapsedTime);
			float y = displaceMag * Mathf.Cos(m_drunkDisplaceSpeed * m_drunkElapsedTime);
			UpdateDrunkDisplace(x, y);
		}
	}

	private void UpdateDrunkAmount(float amount) {
		for(int i = 0; i < m_drunkCardCount; i++) {
			Color col = m_drunkCardMaterials[i].color;
			if(i == 0) {
				col.a = 1.0f - amount * GetDrunkAlphaMax(i);
			} else {
				col.a = amount * GetDrunkAlphaMax(i);
			}
			m_drunkCardMaterials[i].color = col;
		}
	}

	private void UpdateDrunkDisplace(float x, float y) {
		for(int i = 0; i < m_drunkDimensionCount; i++) {
			for(int j = 1; j < m_drunkCardCount; j++) {
				// Each copy is first reset to its row's column-0 position, then offset by j·(x,
				// y), so higher columns sit farther out. Odd rows subtract the offset, mirroring
				// it, and that includes the z layering.
				m_drunkCards[i, j].transform.position = m_drunkCards[i, 0].transform.position;
				float z = -0.1f * i - 0.01f * j;
				if(i % 2 == 0) {
					m_drunkCards[i, j].transform.localPosition += new Vector3(x * j, y * j, z); 
				} else {
					m_drunkCards[i, j].transform.localPosition -= new Vector3(x * j, y * j, z); 
				}
			}
		}
	}

	private void UpdatePass() {
		if(m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
			if(weaponLogic.actionResult == WeaponResult.SUCCESS) {
				SetDrunkState();
			} else {
				OnWeaponAnimDone();
			}
		}
	}

	protected override void Cleanup() {
		base.Cleanup();
		// This depends on the enum order. m_state reaches DRUNK only after SetDrunkState has
		// filled the arrays.
		if(m_state >= TequilaAnimationState.DRUNK) {
			for(int i = 0; i < m_drunkDimensionCount; i++) {
				for(int j = 0; j < m_drunkCardCount; j++) {
					// Column 0 is shared by both rows, so it is restored only once and never
					// destroyed. Materials are destroyed during the row-0 pass.
					if(j == 0 && i == 0) {
						m_drunkCards[i, j].renderer.material = m_drunkOriginalMaterial;
					} else if(j > 0) {
						GameObject.Destroy(m_drunkCards[i, j]);
					}
					if(i == 0) {
						GameObject.Destroy(m_drunkCardMaterials[j]);
					}
				}
			}
		}
	}
}
