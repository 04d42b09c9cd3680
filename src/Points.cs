using UnityEngine;
using BellesWar;

public class Points : MonoBehaviour {

    
    private AudioManager m_audioManager;
    
	
	private int m_points;
	private UILabel m_uiLabel;

	private AnimObjectCallBack m_animCompleteCallBack;
    #region Animation
    //When the final score is calculated, this will be used to animate therefore they hold the values

    private const float CORRECTED_X_ANGLE = 0f;
    private const float PARTICLES_Z_OFFSET = -100f;	//in the UI layer, particles must have this offset to fly in front of the UI

	private Vector3 m_initialPosition;
	private Vector3 m_finalPosition;	
	private bool m_isAnimating;
    GameResultIndex m_resultIndex = GameResultIndex.MAX;
    float m_enableTimer;
    //Total animation time that easing functions take to reach the end
    public float ANIMATION_TOTAL_TIME;
    //animation delta time, if zero the animationpaused
    private float m_animationTimer;
    private float m_animationStartDelay;
	public float ROTATION_COUNT;
	public float FINAL_SCALE;

    #endregion
    GameObject m_gameObject;
    bool m_uiDisabled;
    PointsManager m_pointsManager;
    GameObject m_pointsParticles;

    float m_objEnableTime;
    GameObject m_childObject;

    public GameResultIndex resultIndex
    {
        set
        {
            m_resultIndex = value;
        }
        get
        {
            return m_resultIndex;
        }
    }

    public int pointsValue
    {
        get
        {
            return m_points;
        }
    }

    public float soundPitch { get; set; }

    public void Init(int points, Vector3 initialPos, PointsManager pointsManager, AnimObjectCallBack animeCompleteCallBack)
    {
        m_points = points;
        m_audioManager = GlobalManager.instance.GetAudioManager();
        m_animCompleteCallBack += animeCompleteCallBack;
        m_uiLabel = gameObject.GetComponentInChildren<UILabel>();
        UpdateLabel();
        m_enableTimer = 0.0f;   //We have this enable time because disablintg this script does not allow me to disable the particle control behaviour that I have attached to last of the particles.;
        m_objEnableTime = 0.0f;

        m_pointsManager = pointsManager;
        //Internally we keep the rotation value of the rotatio at the beginning of this script. Points' x-axis acts as the spinning axis thats why we want always reset the x-axis to 0 also it prevents from getting more rotation
        Vector3 pointsRotation = transform.localRotation.eulerAngles;
        pointsRotation.x = CORRECTED_X_ANGLE;    

        transform.localPosition = initialPos;
        transform.localRotation = Quaternion.Euler(pointsRotation);

        //Initialize particles
        m_pointsParticles = CFX_SpawnSystem.GetNextObject(m_pointsManager.m_pointsParticles, true);
        m_pointsParticles.particleSystem.loop = true;
        m_pointsParticles.particleSystem.Play();
        m_pointsParticles.transform.position = initialPos;
        m_pointsParticles.transform.localScale = Vector3.one;

        DisableUI();
    }

    public void UnSubscribe(AnimObjectCallBack animCompleteCallBack)
    {
        m_animCompleteCallBack -= animCompleteCallBack;
    }

    void UpdateLabel()
    {   
        m_uiLabel.text = m_points.ToString();
    }

    
    void Start()
    {
        m_gameObject = this.gameObject;   
    }

    void Update()
    {
        if (m_uiDisabled && m_enableTimer >= m_objEnableTime)
        {
            EnableUI();

            //play sound
            m_audioManager.Play(BellesWar.AudioClipGroupName.SFX_POINTS, -1.0f, soundPitch);
        }
        else if (m_uiDisabled && m_enableTimer < m_objEnableTime)
        {
            m_enableTimer += Time.deltaTime;
            //Only update timer, dont do anything to save performance.
            return;
        }

        m_animationTimer += Time.deltaTime;
        if (m_isAnimating && m_animationTimer > m_animationStartDelay)
        {
            float t = m_animationTimer - m_animationStartDelay;
            float normalizedTime = t / ANIMATION_TOTAL_TIME;
            Vector3 finalPosInPointsSpace = transform.parent.transform.InverseTransformPoint(m_finalPosition);
            // position
            var finalPosition = Vector3.Lerp(m_initialPosition, finalPosInPointsSpace, normalizedTime);
            // rotation
            var zRotation = Mathf.Lerp(0f, 360f * ROTATION_COUNT, normalizedTime);
            zRotation %= 360;
            Vector3 rot = transform.localRotation.eulerAngles;
            rot.z = zRotation;
            // scale
            var finalScale = Mathf.Lerp(1f, FINAL_SCALE, normalizedTime);
            
            gameObject.transform.localPosition = finalPosition;
            gameObject.transform.localRotation = Quaternion.Euler(rot);
            gameObject.transform.localScale = new Vector3(finalScale, finalScale, finalScale);


            //Particle system position is diferent from points position
            finalPosition.z = PARTICLES_Z_OFFSET;
            m_pointsParticles.transform.position = finalPosition;
            m_pointsParticles.transform.rotation = Quaternion.Euler(rot);
            m_pointsParticles.transform.localScale = new Vector3(finalScale, finalScale, finalScale);



            //Finish the animation when time is up
            if (t > ANIMATION_TOTAL_TIME)
            {
                m_isAnimating = false;

                DisableParticles();

                //Trigger animCompleteCallBack
                if (m_animCompleteCallBack != null)
                {
                    m_animCompleteCallBack(m_gameObject);
                }
                else
                {
                    Debug.LogWarning("No Animation Complete subscribers found at Points. points manager should be subscribed");
                }

                
               
            }
        }
    }

    public void AnimatePoints(Vector3 initialPosition, Vector3 finalPosition, float startDelay)
    {
        m_isAnimating = true;
        m_initialPosition = initialPosition;
        m_finalPosition = finalPosition;
        m_animationTimer = 0.0f;
        m_animationStartDelay = startDelay;
    }

    void DisableUI()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            m_childObject = transform.GetChild(i).gameObject;
            m_childObject.SetActive(false);
        }
        m_pointsParticles.SetActive(false);
        m_uiDisabled = true;
    }

    void EnableUI()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            m_childObject = transform.GetChild(i).gameObject;
            m_childObject.SetActive(true);
        }
        m_pointsParticles.SetActive(true);
        m_uiDisabled = false;
    }

    public void EnableUI(float enableTime)
    {
        m_objEnableTime = enableTime;
    }

    void OnDestroy()
    {
        if (m_animCompleteCallBack != null)
        {
            Debug.LogWarning("Delegate m_animCompleteCallBack is not completely unsubscribed before Destroy Call! ");
            m_animCompleteCallBack = null;
        }
    }

    //particle system should be disabled properly not like from the editor with just clicing the isPlaying checkbox
    //because it will cause to play the particles again
    void DisableParticles()
    {
        m_pointsParticles.transform.position = Vector3.zero;
        m_pointsParticles.transform.rotation = Quaternion.identity;
        m_pointsParticles.transform.localScale = Vector3.zero;
        m_pointsParticles.particleSystem.loop = false;
        m_pointsParticles.particleSystem.Stop();
    }
}
