/*
 * Shows a full-screen overlay while the player is dying or respawning. At Start, CameraVeil
 * creates a child object with a CameraVeilAggregate and passes it the dying and respawn curves and
 * the dying texture. Each frame it turns that child on only in the Dying or Respawning gamestate,
 * so the child's OnGUI draws only then. The aggregate turns the gamestate's progress into overlay
 * opacity through the curve for the current state.
 */
using UnityEngine;

public class CameraVeil : MonoBehaviour
{
    [SerializeField]
    Texture m_titleBackgroundTexture = null;

    [SerializeField]
    Texture m_titleTexture = null;

    [SerializeField]
    AnimationCurve m_titleFadeinCurve = null;

    [SerializeField]
    AnimationCurve m_titleFadeoutCurve = null;

    [SerializeField]
    Texture m_fadeInTexture = null;

    [SerializeField]
    AnimationCurve m_fadeInCurve = null;

    [SerializeField]
    Texture m_fadeOutTexture = null;

    [SerializeField]
    AnimationCurve m_fadeOutCurve = null;

    [SerializeField]
    Texture m_endingBackgroundTexture = null;

    [SerializeField]
    Texture m_endingTexture = null;

    [SerializeField]
    float m_endingTextureScale = 0.9f;

    [SerializeField]
    AnimationCurve m_dyingCurve = null;

    [SerializeField]
    AnimationCurve m_respawnCurve = null;

    [SerializeField]
    Texture m_dyingTexture = null;

    [SerializeField]
    Texture m_connectingTexture = null;

    [SerializeField]
    Texture m_altConnectingTexture = null;

    [SerializeField]
    AnimationCurve m_frostDyingCurve = null;

    
    [SerializeField]
    AnimationCurve m_frostRespawnCurve = null;


    CameraVeilAggregate m_aggregate;

    void Start()
    {
        //Set up the Veil aggregates
        GameObject dyingAggregate = new GameObject("CameraVeilAggregate");
        dyingAggregate.transform.parent = transform;
        m_aggregate = dyingAggregate.AddComponent<CameraVeilAggregate>();
        // Only the dying and respawn curves and the dying texture reach the overlay.
        m_aggregate.Setup(m_dyingCurve, m_respawnCurve, m_dyingTexture);
    }

    void OnDestroy()
    {
        // The child is created at runtime, so it is destroyed along with this component.
        if(m_aggregate != null)
        {
            Destroy(m_aggregate.gameObject);
            m_aggregate = null;
        }
    }

    void Update()
    {
        switch (GameObjectSingleton<GamestateManager>.Instance.GetGamestate())
        {

            case GamestateManager.Gamestate.Dying:
            case GamestateManager.Gamestate.Respawning:
                // The activeSelf checks mean SetActive is called only when the state actually
                // changes.
                if (!m_aggregate.gameObject.activeSelf)
                    m_aggregate.gameObject.SetActive(true);
                break;
            default:
                if (m_aggregate.gameObject.activeSelf)
                    m_aggregate.gameObject.SetActive(false);
                break;
        }
    }
}

public class CameraVeilAggregate : MonoBehaviour
{
    AnimationCurve m_dyingCurve, m_respawnCurve;
    Texture m_dyingTexture;

    public void Setup(AnimationCurve dCurve, AnimationCurve rCurve, Texture tex)
    {
        m_dyingCurve = dCurve;
        m_respawnCurve = rCurve;
        m_dyingTexture = tex;
    }
    
    void OnGUI()
    {
        switch (GameObjectSingleton<GamestateManager>.Instance.GetGamestate())
        {
            case GamestateManager.Gamestate.Dying:
                if (m_dyingTexture != null)
                {
                    float e = m_dyingCurve.Evaluate(GameObjectSingleton<GamestateManager>.Instance.GamestateProgress);
                    // Scaling by 1.2 reaches full opacity early: a curve value of 0.5 gives alpha
                    // 0.6, and any value from about 0.83 up is fully opaque.
                    e = e * 1.2f;
                    
                    Color col = GUI.color;
                    col.a = Mathf.Clamp(e, 0, 1);
                    // GUI.color's alpha tints the texture drawn next, which is what makes the
                    // overlay fade.
                    GUI.color = col;
                    
                    Rect rect = new Rect(0, 0, Screen.width, Screen.height);
                    GUI.DrawTexture(rect, m_dyingTexture);
                }

                break;

            case GamestateManager.Gamestate.Respawning:
                if (m_dyingTexture != null)
                {
                    float e = m_respawnCurve.Evaluate(GameObjectSingleton<GamestateManager>.Instance.GamestateProgress);
                    // Shifting and scaling means curve values of 0.1 or less are fully
                    // transparent, 0.5 gives alpha 0.48, and full opacity starts at about 0.93.
                    e = ((e - 0.1f) * 1.2f);
                    
                    Color col = GUI.color;
                    col.a = Mathf.Clamp(e, 0, 1);
                    GUI.color = col;
                    
                    Rect rect = new Rect(0, 0, Screen.width, Screen.height);
                    GUI.DrawTexture(rect, m_dyingTexture);
                }

                break;
        }
    }
}
