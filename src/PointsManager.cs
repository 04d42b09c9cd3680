using UnityEngine;
using System.Collections.Generic;

public class PointsManager
{
	//Some values are applied to the Y-axis to ofset the initial point positions. The reason of this manupulation is because, we want to show the points to swirl a bit and animate towards the final positions
	public const float PLAYER_CARD_OFFSET = -50;
	public const float OPPONENT_CARD_OFFSET = 50;
	
    GameObject m_pointsPanel;
    GameObject m_pointsPrefab;

	public GameObject m_pointsParticles;

    GameObject m_pointsObject;

	Dictionary<GameObject, AnimCompleteCallBack> m_nowPlayingAnims;

    public PointsManager(GameSceneController sceneController)
    {
        m_pointsPanel = NGUITools.AddChild(sceneController.m_centerAnchor, (GameObject)Resources.Load("Prefabs/UIPanels/BellsWarScene/PointsPanel"));
        m_pointsPrefab = Resources.Load("Prefabs/Points") as GameObject;
		m_pointsParticles = Resources.Load("Prefabs/PointsParticle") as GameObject;

		m_nowPlayingAnims = new Dictionary<GameObject, AnimCompleteCallBack>();
    }

	public Vector3 warBonusPos
	{
		get { return new Vector3(0.0f, 0.0f, 0.0f);}
	}

	public bool isPlaying
	{
		get
		{
			if (m_nowPlayingAnims.Count > 0)
			{
				return true;
			}
			return false;
		}
	}

    public  GameObject pointsPanel
    {
        get
        {
            return m_pointsPanel;
        }
    }

    public GameObject pointsPrefab
    {
        get
        {
            return m_pointsPrefab;
        }
    }


	public GameObject CreatePoints(int points, Vector3 initialPos, AnimCompleteCallBack indiAnimCompleteCallBack, GameResultIndex resultIndex)
	{
        //if deadman ability used, show a different message
        if (resultIndex == GameResultIndex.PRIMARY_USED && BellesWar.DeadManController.instance.deadManStatus == BellesWar.DeadManStatus.IN_PROGRESS)
        {
            resultIndex = GameResultIndex.DEAD_MANS_HAND;
        }
		m_pointsObject = NGUITools.AddChild(pointsPanel, pointsPrefab);

		//Points component

		Points pt = m_pointsObject.GetComponent<Points>();
		pt.Init(points, initialPos, this, new AnimObjectCallBack(AnimCompleteCallBack));

        //enum result type
        pt.resultIndex = resultIndex;

        m_nowPlayingAnims.Add(m_pointsObject, indiAnimCompleteCallBack);

		return m_pointsObject;
	}

    
	private void AnimCompleteCallBack(GameObject animObject)
	{
		Points pt = animObject.GetComponent<Points>();
		//unsubscribe
		pt.UnSubscribe(new AnimObjectCallBack(AnimCompleteCallBack));

		//Fire callback to notify any counter (result controller) waiting for this point value to swirl towards the total count
		int animPoints = pt.pointsValue;
		AnimCompleteCallBack callback = this.m_nowPlayingAnims[animObject];

		if (callback != null)
		{
            callback(animPoints, pt.resultIndex);
		}

        //Remove nowPlaying
        this.m_nowPlayingAnims.Remove(animObject);

		Object.Destroy(animObject);
	}


	//since I apply rotations to points in the y axis for animating warrior card ups, I should also convert all points positions since I want to keep up to date with rotated warrior cards position
	public Vector3 ConvertToPointsSpace(Vector3 position)
	{
		return m_pointsPanel.transform.InverseTransformPoint(position);
	}

	public Vector3 TransforWorldToPointsSpace(Vector3 position)
	{
		return m_pointsPanel.transform.TransformPoint(position);
	}

    public int GetEventPoints(GameResultIndex pointsType)
    {
        int points = 0;
        var gameConfig = Pelsatia.AppManagerBase<Pelsatia.ConfigManager>.instance.gameConfig;
        if (gameConfig == null)
        {
            Debug.LogError("Cannot find GameConfig");
            return points;
        }

        switch (pointsType)
        {
            case GameResultIndex.SECONDARY_USED:
            case GameResultIndex.PRIMARY_USED:
                break;
            case GameResultIndex.SECONDARY_BEAT_PRIMARY:
            case GameResultIndex.PRIMARY_BEAT_PRIMARY:
            case GameResultIndex.SECONDARY_BEAT_SECONDARY:
            case GameResultIndex.PRIMARY_BEAT_SECONDARY:
                break;
            case GameResultIndex.SINGLE_WAR_WINS:
                points = gameConfig.m_warWonBonus;
                break;
            case GameResultIndex.DOUBLE_WAR_WINS:
                //double war is 2x single war
                points = gameConfig.m_warWonBonus * 2;
                break;
            case GameResultIndex.TRIPLE_WAR_WINS:
                points = gameConfig.m_warWonBonus * 3;
                break;
            default:
                Debug.LogWarning("Calculate Points - Unhandled case!");
                break;
        }

        return points;
    }
}
