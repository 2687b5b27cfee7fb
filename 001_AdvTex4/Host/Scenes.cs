/*
 * Registers the demo's scenes with the engine in build order: the menu first, then three terrain
 * scenes. The terrain scenes share one builder and differ only in tile count and in whether the
 * Quality object gets a DemoPopup or a QualityDemo. Each build makes the tiles with
 * TextureBlending and GrowMoss, a player with a child camera, and a QualityManager fed from the
 * QualitySettings resource. It also adds a LightFlicker over two torches and a GUIText whose
 * TextMonitor watches the first tile.
 */
using UnityEngine;
using AdvTex4;

namespace AdvTex4.Host
{
    // The demo's build list, as the editor's scenes hold it: the menu, then the three terrain demos
    // that the menu loads by name, each with the terrain, its quality manager, mouse looks,
    // flickering lights and the benchmark text.
    public static class Scenes
    {
        public static void Register()
        {
            Engine.AddScene("ChoiceGUI", () => new GameObject("Menu").AddComponent<ChoiceGUI>());
            Engine.AddScene("SimpleTerrain", () => Terrain(1, true));
            Engine.AddScene("ExternallyGeneratedTerrain", () => Terrain(1, false));
            Engine.AddScene("TiledTerrain", () => Terrain(2, true));
        }

        static void Terrain(int tiles, bool popup)
        {
            TextureBlending first = null;
            for (int i = 0; i < tiles; ++i)
            {
                GameObject tile = new GameObject("Terrain" + i);
                // Tiles stand 512 units apart along x, so with two tiles the second starts at x =
                // 512.
                tile.transform.position = new Vector3(i * 512f, 0f, 0f);
                tile.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("AdvancedTexturing/TextureBlending"));
                TextureBlending blending = tile.AddComponent<TextureBlending>();
                // Only the first tile's TextureBlending is kept; it is the one the TextMonitor
                // gets at the end.
                first = first ?? blending;
                GrowMoss moss = tile.AddComponent<GrowMoss>();
                // Each tile gets its own prototype and splat texture, both 32 pixels square.
                moss.m_splatTexturePrototype = MossPrototype(32);
                moss.m_splatTexture = new Texture2D(32, 32);
            }

            GameObject player = new GameObject("Player");
            MouseLook lookX = player.AddComponent<MouseLook>();
            lookX.axes = MouseLook.RotationAxes.MouseX;
            GameObject eye = new GameObject("Main Camera");
            eye.tag = "MainCamera";
            // With worldPositionStays false the camera keeps a zero local offset, so it sits at
            // the player's origin.
            eye.transform.SetParent(player.transform, false);
            eye.AddComponent<Camera>();
            MouseLook lookY = eye.AddComponent<MouseLook>();
            lookY.axes = MouseLook.RotationAxes.MouseY;

            GameObject quality = new GameObject("Quality");
            quality.AddComponent<QualityManager>().m_qualitySettingsXML = Resources.Load<TextAsset>("QualitySettings");
            // Only ExternallyGeneratedTerrain passes false; the popup variant needs both looks,
            // set below.
            if (popup)
            {
                DemoPopup p = quality.AddComponent<DemoPopup>();
                p.m_mouseLookX = lookX;
                p.m_mouseLookY = lookY;
            }
            else
                quality.AddComponent<QualityDemo>();

            GameObject torches = new GameObject("Torches");
            LightFlicker flicker = torches.AddComponent<LightFlicker>();
            // The two torch lights go under the Torches object, each at intensity 1.
            flicker.m_lights = new[] { Torch(torches, 0), Torch(torches, 1) };
            flicker.m_darkColour = new Color(0.5f, 0.2f, 0f);
            flicker.m_brightColour = new Color(1f, 0.7f, 0.3f);

            GameObject text = new GameObject("Benchmark");
            GUIText guiText = text.AddComponent<GUIText>();
            guiText.fontSize = 16;
            text.AddComponent<TextMonitor>().m_terrain = first;
        }

        static Light Torch(GameObject parent, int i)
        {
            GameObject go = new GameObject("Torch" + i);
            go.transform.SetParent(parent.transform, false);
            Light light = go.AddComponent<Light>();
            light.intensity = 1f;
            return light;
        }

        // Bare ground (red) with a strip of full moss (green) along the bottom row.
        public static Texture2D MossPrototype(int size)
        {
            Texture2D tex = new Texture2D(size, size);
            Color[] pixels = new Color[size * size];
            // For size 32 there are 1024 pixels: indices 0 to 31 are green, the other 992 red.
            for (int i = 0; i < pixels.Length; ++i)
                pixels[i] = i < size ? new Color(0f, 1f, 0f) : new Color(1f, 0f, 0f);
            tex.SetPixels(pixels);
            return tex;
        }
    }
}
