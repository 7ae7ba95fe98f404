/*
 * Runs a flight session. Awake enables the mini-game that matches GameOptions and subscribes to
 * the Aircraft's take-off, crash and landing events. Start puts the aircraft at a start point.
 * Each frame, Update points this object at the aircraft and narrows Camera.main's field of view as
 * the aircraft flies away; during flight, a two-finger pinch in the middle band of the screen sets
 * the base field of view. State changes go out through OnGameStateChanged. In Landings mode,
 * touching down near a TriggerCast collider completes the mission and refreshes the code.
 */
using UnityEngine;
using System;


[AddComponentMenu("WelviTro/Components/Gameplay Manager")]
public class GameplayManager : MonoBehaviour
{
    private const string k_menuScene = "Menu";
    private const string k_planeLayer = "Plane";
    private const string k_triggerCastLayer = "TriggerCast";

    private Aircraft m_aircraft;
    private HUDManager m_hudManager;
    private CodeManager m_codeManager;
    private GameState m_currentGameState;
    private bool m_pinchToZoomUsed;

    private int m_planeLayer;
    private int m_triggerCastLayer;

    /// <summary>
    /// Starts at -1 so the NextCameraPosition call in Start advances it to index 0.
    /// </summary>
    private int m_currentPosition = -1;
    /// <summary>
    /// Finger spacing from the last pinch frame; null while no pinch is under way, so a new pinch
    /// begins with zero change.
    /// </summary>
    private float? m_previousDistance;


    /// <summary>
    /// Horizontal pixel bounds, set in Start. With a 1000-pixel-wide screen and the defaults 0.2
    /// and 0.8, both touches must lie between x = 200 and x = 800.
    /// </summary>
    private float m_minPinchArea;
    private float m_maxPinchArea;

    private float m_originalMinFieldOfView;
    private float m_originalMaxFieldOfView;

    /// <summary>
    /// Time of the last take-off; null before any take-off and after a crash or landing has been
    /// logged.
    /// </summary>
    private float? m_takeOffTime;
    /// <summary>
    /// Counts attempts in this session, starting at one; each ResetPlay adds one.
    /// </summary>
    private int m_flights = 1;

    public GameObject HoopsMiniGame;
    public GameObject LandingsMiniGame;
    public StartPoint[] StartPoints;

    public float ZoomDistance = 70f;
    public float MaxZoomDistance = 120f;
    public float ZoomSpeed = 1f;
    public float MinFieldOfView = 20f;
    public float MaxFieldOfView = 60f;
    public float PinchRatio = 2f;
    public float MinPinchPercentage = 0.2f;
    public float MaxPinchPercentage = 0.8f;

    public float SetFieldOfView = 60.0f;

    public float LandingTestRadius = 8;

    public static Action<GameState> OnGameStateChanged;

    public GameState CurrentGameState
    {
        get { return m_currentGameState; }
    }

    public bool LandingMissionComplete
    {
        get;protected set;
    }

    private void Awake()
    {
        LandingMissionComplete = false;
        m_planeLayer = LayerMask.NameToLayer(k_planeLayer);
        m_triggerCastLayer = LayerMask.NameToLayer(k_triggerCastLayer);
        // These are static events, so OnDestroy removes the handlers; otherwise the events would
        // still call into a destroyed manager.
        Aircraft.OnTakeOff += TakeOffEvent;
        Aircraft.OnCrash += CrashEvent;
        Aircraft.OnLanded += LandedEvent;

        // Both mini-games start disabled, and only the one for the chosen mode is turned on;
        // OpenFlight leaves both off.
        HoopsMiniGame.SetActive(false);
        LandingsMiniGame.SetActive(false);

        switch(GameOptions.TypeOfGameplay)
        {
        case GameplayType.Hoops:
            HoopsMiniGame.SetActive(true);
            break;
        case GameplayType.Landings:
            LandingsMiniGame.SetActive(true);
            break;
        case GameplayType.OpenFlight:
            break;
        }
        m_codeManager = FindObjectOfType<CodeManager>();
    }

    // Use this for initialization
    private void Start()
    {
        m_hudManager = FindObjectOfType<HUDManager>();
        m_aircraft = FindObjectOfType<Aircraft>();
        StartPoints = FindObjectsOfType<StartPoint>();

        if (StartPoints == null || StartPoints.Length == 0)
        {
            Debug.LogError("No start points added to scene");
        }
        m_minPinchArea = Screen.width * MinPinchPercentage;
        m_maxPinchArea = Screen.width * MaxPinchPercentage;

        ChangeState(GameState.Start);
        // Must follow the StartPoints lookup above, because it indexes that array to place the
        // aircraft.
        NextCameraPosition();

        // Base field of view that the distance zoom works down from; it starts at the maximum.
        SetFieldOfView = MaxFieldOfView;

        m_originalMinFieldOfView = MinFieldOfView;
        m_originalMaxFieldOfView = MaxFieldOfView;

        Analytics.LogScreen(GameOptions.TypeOfGameplay.ToString());
    }

    private void OnDestroy()
    {
        Aircraft.OnTakeOff -= TakeOffEvent;
        Aircraft.OnCrash -= CrashEvent;
        Aircraft.OnLanded -= LandedEvent;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            Exit();

        if (Input.GetKey(KeyCode.UpArrow) && m_currentGameState == GameState.Start)
            Play();

        // Touches outside the band skip the zoom but keep the stored spacing; the spacing is
        // cleared only when fewer than two touches exist or the state is not Flight.
        if (m_currentGameState == GameState.Flight && Input.touchCount >= 2)
        {
            Vector2 t1 = Input.GetTouch(0).position;
            Vector2 t2 = Input.GetTouch(1).position;

            if (t1.x > m_minPinchArea && t1.x < m_maxPinchArea &&
               t2.x > m_minPinchArea && t2.x < m_maxPinchArea)
            {

                float distance = Vector2.Distance(t1, t2);

                if (!m_previousDistance.HasValue)
                {
                    m_previousDistance = distance;
                }
                // Spreading the fingers lowers the field of view: spacing growing from 100 to 110
                // with PinchRatio 2 gives diff = -20.
                float diff = -(distance - m_previousDistance.Value) * PinchRatio;
                // Keeps the goal just inside (1, MaxFieldOfView); at a field of view of 55, a diff
                // of +10 becomes 4.99.
                if (Camera.main.fieldOfView + diff >= MaxFieldOfView)
                {
                    diff = MaxFieldOfView - Camera.main.fieldOfView - 0.01f;
                }
                if (Camera.main.fieldOfView + diff <= 1f)
                {
                    diff = 1f - Camera.main.fieldOfView + 0.01f;
                }

                // Only a ZoomSpeed * deltaTime share of diff is applied per frame, and the result
                // becomes the new base.
                Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, Camera.main.fieldOfView + diff, Time.deltaTime * ZoomSpeed);
                SetFieldOfView = Camera.main.fieldOfView;

                MinFieldOfView = Mathf.Clamp(m_originalMinFieldOfView * (m_originalMaxFieldOfView / SetFieldOfView), 1.0f, m_originalMinFieldOfView);

                m_previousDistance = distance;

                m_pinchToZoomUsed = true;
            }
        }
        else
            m_previousDistance = null;

        if (m_aircraft)
        {
            float distance = Vector3.Distance(transform.position, m_aircraft.transform.position);

            if (distance > ZoomDistance)
            {
                float diff = distance - ZoomDistance;

                // Maps the distance beyond ZoomDistance onto 0..1. With the defaults 70 and 120,
                // an aircraft 95 units away gives 0.5; with base 60 and floor 20, that makes the
                // goal field of view 40.
                float value = Mathf.Clamp01(diff / (MaxZoomDistance - ZoomDistance));
                float newFov = SetFieldOfView - ((value) * (SetFieldOfView - MinFieldOfView));
                Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, newFov, Time.deltaTime * ZoomSpeed);
            }
            else
                Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, SetFieldOfView, Time.deltaTime * ZoomSpeed);

            transform.LookAt(m_aircraft.transform.position);
        }
    }

    private void ChangeState(GameState newState)
    {
        if (m_currentGameState != newState)
        {
            m_currentGameState = newState;
            if (OnGameStateChanged != null)
            {
                OnGameStateChanged(m_currentGameState);
            }
        }
    }

    /// <summary>
    /// Counts another flight, clears the take-off time and returns to Start. It then resets the
    /// HUD, the aircraft and the active mini-game, and puts the aircraft back at the current start
    /// point.
    /// </summary>
    public void ResetPlay()
    {
        m_takeOffTime = null;
        m_flights++;
        ChangeState(GameState.Start);
        m_hudManager.Restart();

        if (m_aircraft)
        {
            m_aircraft.Restart();
        }

        PlaceAircraft();
        m_pinchToZoomUsed = false;

        switch (GameOptions.TypeOfGameplay)
        {
        case GameplayType.Hoops:
            HoopsMiniGame.GetComponent<MiniGame>().Restart();
            break;
        case GameplayType.Landings:
            LandingsMiniGame.GetComponent<MiniGame>().Restart();
            break;
        case GameplayType.OpenFlight:
            break;
        }
    }

    public void Play()
    {
        ChangeState(GameState.Flight);
    }

    public void NextCameraPosition()
    {
        // Landings mode always uses the first start point; the other modes cycle through all of
        // them, wrapping back to 0.
        if (GameOptions.TypeOfGameplay == GameplayType.Landings)
        {
            m_currentPosition = 0;
        }
        else
        {
            m_currentPosition++;
            if (m_currentPosition >= StartPoints.Length)
            {
                m_currentPosition = 0;
            }
        }
        PlaceAircraft();
    }

    public void RepositionAircraft()
    {
        PlaceAircraft();
    }

    /// <summary>
    /// m_currentPosition must be a valid index into StartPoints; the viewer moves to the start
    /// point's ViewerPoint even when no aircraft exists.
    /// </summary>
    private void PlaceAircraft()
    {
        StartPoint start = StartPoints[m_currentPosition];
        if (m_aircraft)
        {
            m_aircraft.transform.position = start.transform.position;
            m_aircraft.transform.rotation = start.transform.rotation;
        }

        transform.position = start.ViewerPoint;
    }

    #region Game Play Analytics
    private void TakeOffEvent()
    {
        m_takeOffTime = Time.time;
    }

    private void CrashEvent()
    {
        if (m_takeOffTime.HasValue)
        {
            // Truncated to whole seconds, so only flights of two seconds or more are logged; a 1.9
            // s flight gives 1, is skipped and leaves the take-off time set.
            int seconds = (int)(Time.time - m_takeOffTime.Value);

            if (seconds > 1)
            {
                Analytics.LogTiming(GameOptions.TypeOfGameplay.ToString(), seconds, "Crash", "Flight Time");
                m_takeOffTime = null;
            }
        }

        ChangeState(GameState.Crashed);
    }

    private void LandedEvent()
    {
        if (m_takeOffTime.HasValue)
        {
            int seconds = (int)(Time.time - m_takeOffTime.Value);

            if (seconds > 1)
            {
                Analytics.LogTiming(GameOptions.TypeOfGameplay.ToString(), seconds, "Landed", "Flight Time");

                m_takeOffTime = null;
            }
        }

        LandedEvent(m_aircraft.transform.position);
    }

    #endregion

    private void LandedEvent(Vector3 position)
    {
        if (GameOptions.TypeOfGameplay != GameplayType.Landings)
            return;

        // The mask has only the TriggerCast layer's bit set (layer 9 gives 512), and any such
        // collider within LandingTestRadius counts as landing on target.
        Collider[] col = Physics.OverlapSphere(position, LandingTestRadius, 1 << m_triggerCastLayer);

        if (col != null && col.Length > 0)
        {
            LandingMissionComplete = true;

            LandingsMiniGame.GetComponent<MiniGame>().Collected();

            // Switches CodeManager to the second URL and fetches a fresh code.
            m_codeManager.RefreshCode(true);
            Analytics.LogEvent(GameOptions.TypeOfGameplay.ToString(), "Completed", "Landed On Runway", 1);
        }
    }

    /// <summary>
    /// The session's flight count is logged on pause, on quit and on Exit alike.
    /// </summary>
    private void OnApplicationPause()
    {
        Analytics.LogEvent(GameOptions.TypeOfGameplay.ToString(), "Flights", "Flights in session", m_flights);
    }

    private void OnApplicationQuit()
    {
        Analytics.LogEvent(GameOptions.TypeOfGameplay.ToString(), "Flights", "Flights in session", m_flights);
    }

    public void Exit()
    {
        Analytics.LogEvent(GameOptions.TypeOfGameplay.ToString(), "Flights", "Flights in session", m_flights);
        Application.LoadLevel(k_menuScene);
    }
}
