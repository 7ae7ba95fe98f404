/*
 * Reports both trigger and physical contacts on this collider to the scene's Aircraft. Each
 * contact counts as a crash or a plain collision, as CausesCrashState selects. Objects on the
 * TriggerItem layer are ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[AddComponentMenu("WelviTro/Components/Crash Tester")]
public class CrashTester : MonoBehaviour
{
    private const string k_triggerItemLayer = "TriggerItem";

    private Aircraft m_aircraft;
    private int m_triggerItemLayer;

    public bool CausesCrashState = true;

    private void Start()
    {
        // Looked up once at Start; both handlers call it without a null check.
        m_aircraft = FindObjectOfType<Aircraft>();
        m_triggerItemLayer = LayerMask.NameToLayer(k_triggerItemLayer);

    }

    private void Update()
    {
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == m_triggerItemLayer)
            return;

        if (CausesCrashState)
            m_aircraft.Crash();
        else
            m_aircraft.Collision();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if( collision.gameObject.layer == m_triggerItemLayer)
            return;
        
        
        if (CausesCrashState)
            m_aircraft.Crash();
        else
            m_aircraft.Collision();
    }


}
