/*
 * Holds an opponent's display data (name, unique name, avatar id, color) and its play style, plus
 * the AI and Player attached to it. The style decides the isMultiplayer and isAi flags. The color
 * comes from the AI when one is given. The Player is attached afterwards through SetPlayer.
 */
using System;
using UnityEngine;
using Pelsatia;

public class GameOpponent {
	public enum Style { AI, NETWORK, NETWORK_BOT };
	private Style m_style;
	private String m_name;
	private String m_uniqueName;
	private String m_avatarId;
	private Color m_color;
	private AI m_ai;
	private Player m_player;

	public GameOpponent(Style style, String name, String avatarId, AI ai) {
		m_style = style;
		m_name = name;
		m_avatarId = avatarId;
		m_ai = ai;

		// Without an AI, the opponent falls back to a fixed light gray.
		if (m_ai != null) {
			m_color = m_ai.m_opponentColor;
		} else {
			m_color =  new Color(0.75f, 0.75f, 0.75f);
		}
	}

	public String name {
		get {
			return m_name;
		}
	}

	public String uniqueName {
		get {
			return m_uniqueName;
		}
		set {
			m_uniqueName = value;
		}
	}

	public String avatarId {
		get {
			return m_avatarId;
		}
	}

	public Color color {
		get {
			return m_color;
		}
	}

	public bool isMultiplayer {
		get {
			return m_style != Style.AI;
		}
	}

	/// <summary>
	/// NETWORK_BOT is both multiplayer and AI here, so only NETWORK counts as not AI.
	/// </summary>
	public bool isAi
	{
		get 
		{
			return m_style != Style.NETWORK;
		}
	}

	public AI ai {
		get {
			return m_ai;
		}
	}

	public Player player {
		get {
			return m_player;
		}
	}

	public void SetPlayer( Player player ) {
		m_player = player;
	}
}
