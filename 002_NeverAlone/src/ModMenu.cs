using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using UnityEngine;

public class RemoteConsoleComponent : MonoBehaviour
{
    /// <summary>
    /// Created in Start, so Update must not run before Start; until then it is null, and any queued
    /// BRW, LST or SHD reply would fail on Send.
    /// </summary>
    NetworkService m_service = null;
    /// <summary>
    /// Port handed to the network service in Start. Changing it later has no effect because
    /// Initialize is called only once.
    /// </summary>
    public int m_port = 36000;

    /// <summary>
    /// Queue of received requests, filled by OnReceiveData and emptied by Update. Every access goes
    /// through the lock on _object, so an addition never interleaves with the loop that reads and
    /// clears the list.
    /// </summary>
    List<Message> m_messages = new List<Message>();

    /// <summary>
    /// A static lock object, so it is shared by every instance of this component, not just this
    /// one.
    /// </summary>
    static readonly object _object = new object();

    /// <summary>
    /// Stores the request as printed JSON text together with its sender, so Update can parse it
    /// again and reply to the same endpoint.
    /// </summary>
    void OnReceiveData(ref JSONObject jsonObject, IPEndPoint endPoint)
    {
        lock (_object)
        {
            m_messages.Add(new Message(endPoint, jsonObject.Print()));
        }
    }

	void Start()
    {
        // Registers OnReceiveData as the callback for data arriving on m_port; replies later go
        // out through the same service.
        m_service = new NetworkService();
        m_service.Initialize(m_port, OnReceiveData);
    }

    /// <summary>
    /// Pairs a request's JSON text with the endpoint it came from.
    /// </summary>
    struct Message
    {
        public IPEndPoint m_endPoint;
        public string m_message;

        public Message(IPEndPoint _endPoint, string _message)
        {
            m_endPoint = _endPoint;
            m_message = _message;
        }
    };

    void Update()
    {
        lock (_object)
        {
            // The count is read once inside the lock, and the list is cleared after the loop, so
            // each queued request is handled exactly once per Update.
            int count = m_messages.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    JSONObject jsonObject = new JSONObject(m_messages[i].m_message);
                    // A request without a Command field gets the empty string and is ignored. The
                    // command checks below are separate ifs, but their codes differ, so at most
                    // one branch runs per request.
                    string command = JSONUtil.GetString(jsonObject, "Command", string.Empty);
                    if (command != string.Empty)
                    {
                        // Device info command
                        if (command.CompareTo("BRW") == 0)
                        {
                            JSONObject infoObject = new JSONObject();
                            // The reply's "Result" code is INF, not the request code BRW; the
                            // client matches replies on this field.
                            infoObject.AddField("Result", "INF");

                            infoObject.AddField("Content", SystemInfo.deviceModel.ToString());

                            infoObject.AddField("version", 2);

                            m_service.Send(infoObject.Print(), m_messages[i].m_endPoint);
                        }
     
                        // Console command
                        if (command.CompareTo("MSG") == 0)
                        {
                            DebugConsole debugConsole = Game.Acquire<DebugConsole>();

                            if(debugConsole != null)
                            {
                                string msg = JSONUtil.GetString(jsonObject, "Content", string.Empty);

                                debugConsole.QueueCommand(msg);
                            }
                        }

                        // Time scale command
                        if (command.CompareTo("TSC") == 0)
                        {
                            // For example, Content "0.5" sets Time.timeScale to 0.5. Text that
                            // does not parse leaves the time scale as it was.
                            string timeScale = JSONUtil.GetString(jsonObject, "Content", string.Empty);

                            float fTimeScale = 1.0f;
                            if(float.TryParse(timeScale, out fTimeScale))
                            {
                                Time.timeScale = fTimeScale;
                            }
                        }

                        // List game objects command
                        if (command.CompareTo("LST") == 0)
                        {
                            string args = JSONUtil.GetString(jsonObject, "Content", string.Empty);

                            // Content must split into exactly three parts: frustum cull flag,
                            // layer cull flag and layer number. For example, "true;false;0" gives
                            // three parts. "true;;0" gives only two, because empty entries are
                            // removed, so that request is skipped by the continue.
                            string[] parameters = args.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                            if(parameters.Length != 3)
                            {
                                continue;
                            }

                            string sDoFrustCull = parameters[0];
                            string sDoLayerCull = parameters[1];
                            string sLayerVal = parameters[2];

                            // Values that fail to parse stay false or 0, so a bad flag simply
                            // turns that filter off.
                            bool doFrustCull = false;
                            bool.TryParse(sDoFrustCull, out doFrustCull);

                            bool doLayerCull = false;
                            bool.TryParse(sDoLayerCull, out doLayerCull);

                            int layerVal = 0;
                            int.TryParse(sLayerVal, out layerVal);

                            GameObject[] gameObjects = FindObjectsOfType<GameObject>();

                            JSONObject objectsPayload = new JSONObject();
                            objectsPayload.AddField("Result", "LST");

                            // Count is the total number of GameObjects found before any filtering.
                            // It can therefore be larger than the number of entries in Objects.
                            objectsPayload.AddField("Count", gameObjects.Length.ToString());

                            JSONObject objects = new JSONObject();
                            for (int g = 0; g < gameObjects.Length; ++g)
                            {
                                // Objects without a Renderer are always left out, because the
                                // culling and the Render field both need one.
                                Renderer renderObject = gameObjects[g].GetComponent<Renderer>();
                                if (renderObject == null)
                                {
                                    continue;
                                }

                                // Frustum cull
                                if (doFrustCull)
                                {
                                    // Tests the renderer's world bounds against the six planes of
                                    // Camera.main's view frustum. Objects wholly outside the view
                                    // are dropped.
                                    Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                                    if (GeometryUtility.TestPlanesAABB(planes, renderObject.bounds) == false)
                                    {
                                        continue;
                                    }
                                }

                                // Layer cull
                                if (doLayerCull && gameObjects[g].layer != layerVal)
                                {
                                    continue;
                                }

                                JSONObject element = new JSONObject();

                                element.AddField("Name", gameObjects[g].name);

                                // The instance ID is sent as a string. UPO and UPS send it back to
                                // pick the object.
                                element.AddField("UID", gameObjects[g].GetInstanceID().ToString());

                                element.AddField("Layer", gameObjects[g].layer.ToString());

                                element.AddField("Render", renderObject.enabled);

                                objects.Add(element);
                            }
                            objectsPayload.AddField("Objects", objects);
                            objectsPayload.AddField("version", 2);

                            m_service.Send(objectsPayload.Print(), m_messages[i].m_endPoint);
                        }

                        // Update Game Object command
                        if (command.CompareTo("UPO") == 0)
                        {
                            GameObject[] gameObjects = FindObjectsOfType<GameObject>();

                            // UID comes back as the string produced by LST. A value that fails to
                            // parse stays 0, which disables the update entirely.
                            string uidstr = JSONUtil.GetString(jsonObject, "UID", string.Empty);

                            int uid = 0;
                            int.TryParse(uidstr, out uid);

                            string sLayer = JSONUtil.GetString(jsonObject, "Layer", string.Empty);

                            // A missing Render field defaults to false, so an update without it
                            // disables the matched object's renderer.
                            bool renderStatus = JSONUtil.GetBool(jsonObject, "Render", false);

                            if (uid != 0)
                            {
                                for (int g = 0; g < gameObjects.Length; ++g)
                                {
                                    if (gameObjects[g].GetInstanceID() == uid)
                                    {
                                        int layer;
                                        // The layer changes only when the Layer text parses as an
                                        // integer. Otherwise the renderer state is still applied.
                                        if (int.TryParse(sLayer, out layer))
                                        {
                                            gameObjects[g].layer = layer;
                                        }

                                        Renderer r = gameObjects[g].GetComponent<Renderer>();
                                        if (r != null)
                                        {
                                            r.enabled = renderStatus;
                                        }
                                    }
                                }
                            }
                        }

                        // List Shader Game Objects command
                        if (command.CompareTo("SHD") == 0)
                        {
                            // Collects one element per material that has a _Multiplier property,
                            // on renderers that are inside the main camera's view.
                            JSONObject shaderObjects = new JSONObject();
                            
                            // Parse all renderers
                            Renderer[] renderers = FindObjectsOfType<Renderer>();
                            for (int r = 0; r < renderers.Length; ++r)
                            {
                                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                                if (GeometryUtility.TestPlanesAABB(planes, renderers[r].bounds) == false)
                                {
                                    continue;
                                }

                                Material[] sceneMaterials = renderers[r].materials;
                                for (int m = 0; m < sceneMaterials.Length; ++m)
                                {
                                    if (sceneMaterials[m].HasProperty("_Multiplier"))
                                    {
                                        JSONObject element = new JSONObject();
                                        element.AddField("Name", renderers[r].name);
                                        element.AddField("UID", renderers[r].gameObject.GetInstanceID().ToString());

                                        element.AddField("MaterialName", sceneMaterials[m].name);
                                        if(sceneMaterials[m].shader != null)
                                        {
                                            element.AddField("ShaderName", sceneMaterials[m].shader.name);
                                        }

                                        // RendererIndex is the position in this call's
                                        // FindObjectsOfType array, and MaterialIndex the position
                                        // in that renderer's materials. UPS resolves them against
                                        // a fresh array, so they name the same material only while
                                        // that array keeps its order.
                                        element.AddField("RendererIndex", r);
                                        element.AddField("MaterialIndex", m);

                                        // Reported as a float; UPS writes the new value to the
                                        // same property name.
                                        float val = sceneMaterials[m].GetFloat("_Multiplier");
                                        element.AddField("Value", val);

                                        shaderObjects.Add(element);
                                    }            
                                }
                            }

                            JSONObject objectsPayload = new JSONObject();
                            objectsPayload.AddField("Result", "SHD");
                            objectsPayload.AddField("Objects", shaderObjects);
                            objectsPayload.AddField("version", 2);
                            m_service.Send(objectsPayload.Print(), m_messages[i].m_endPoint);
                        }

                        // Update Shader Game Object command
                        if (command.CompareTo("UPS") == 0)
                        {
                            // uid
                            string uidstr = JSONUtil.GetString(jsonObject, "UID", string.Empty);
                            // The UID is parsed but not used to find the target. The renderer is
                            // chosen by RendererIndex alone.
                            int uid = 0;
                            int.TryParse(uidstr, out uid);

                            // material
                            string iRendererIndex = JSONUtil.GetString(jsonObject, "RendererIndex", string.Empty);
                            int rendererIndex = 0;
                            // A missing or non-numeric index logs an error and skips the update
                            // without sending a reply.
                            if (!int.TryParse(iRendererIndex, out rendererIndex))
                            {
                                Debug.LogError("UPS command failed on renderer index...");
                            }
                            else
                            {
                                string iMaterialIndex = JSONUtil.GetString(jsonObject, "MaterialIndex", string.Empty);
                                int materialIndex = 0;
                                if (!int.TryParse(iMaterialIndex, out materialIndex))
                                {
                                    Debug.LogError("UPS command failed on material index...");
                                }
                                else
                                {
                                    // value
                                    float value = JSONUtil.GetFloat(jsonObject, "Value", 0);

                                    Renderer[] renderers = FindObjectsOfType<Renderer>();

                                    // An index outside either array is ignored silently, with no
                                    // log.
                                    if (rendererIndex >= 0 && rendererIndex < renderers.Length)
                                    {
                                        Material[] sceneMaterials = renderers[rendererIndex].materials;

                                        if (materialIndex >= 0 && materialIndex < sceneMaterials.Length)
                                        {
                                            sceneMaterials[materialIndex].SetFloat("_Multiplier", value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                m_messages.Clear();
            }
        }
	}
}



// ===================================
// Shader Correction
// ===================================
public class ShaderToolsColorCorrectionCamera : MonoBehaviour
{
    /// <summary>
    /// Created in Start at the screen's size at that moment, with a 24-bit depth buffer.
    /// </summary>
    RenderTexture m_renderTarget;
    /// <summary>
    /// Must be assigned before Start runs, since Start passes it the render texture.
    /// </summary>
    public ShaderToolsColorCorrectionFinalCamera m_finalCamera;

    void Start()
    {
        // The camera on this GameObject draws into the texture instead of the screen, and the
        // final camera presents it.
        m_renderTarget = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.Default);

        Camera camera = gameObject.GetComponent<Camera>();
        camera.targetTexture = m_renderTarget;

        m_finalCamera.SetRenderTexture(m_renderTarget);
    }
}

public class ShaderToolsColorCorrectionFinalCamera : MonoBehaviour
{
    /// <summary>
    /// Stays null until the other camera's Start calls SetRenderTexture, and OnPreRender does
    /// nothing until then.
    /// </summary>
    RenderTexture m_renderTarget;
    public Material m_postProcess;
    bool m_usePostProcess = true;

    public void SetRenderTexture(RenderTexture renderTexture)
    {
        m_renderTarget = renderTexture;
    }

    /// <summary>
    /// Runs before this camera renders. It copies the offscreen image to the screen (a null Blit
    /// target), passing it through m_postProcess when a material is set and the toggle is on.
    /// </summary>
    void OnPreRender()
    {
        if(m_renderTarget == null)
        {
            return;
        }

        if(m_postProcess != null)
        {
            if(m_usePostProcess)
            {
                Graphics.Blit(m_renderTarget, m_postProcess);
            }
            else
            {
                Graphics.Blit(m_renderTarget, (RenderTexture)null);
            }
        }
        else
        {
            Graphics.Blit(m_renderTarget, (RenderTexture)null);
        }

        // Marks the offscreen texture's contents as no longer needed once they have been copied,
        // before the next frame renders into it again.
        m_renderTarget.DiscardContents();
    }

    /// <summary>
    /// The button is 128 by 64 pixels in the top-left corner. Each click flips between the
    /// post-processed and the plain copy. It has no visible effect when m_postProcess is null.
    /// </summary>
    void OnGUI()
    {
        // render button
        if(GUI.Button(new Rect(5, 5, 128, 64), "Toggle"))
        {
            m_usePostProcess = !m_usePostProcess;
        }

    }
}

/// <summary>
/// A compile-time constant, so its value is copied into any code that refers to it.
/// </summary>
public class AMMSettings
{
    public const string VERSION_NUMBER = "1.7";
}
