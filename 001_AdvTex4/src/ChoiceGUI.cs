/*
 * Draws the demo's start menu on every GUI pass, in edit mode as well: a bold title, three buttons
 * that each load a named scene, and two help windows at fixed positions. Everything is laid out in
 * 640x480 units and stretched to the real screen by the GUI matrix.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ChoiceGUI : MonoBehaviour {
    public GUISkin m_skin;
    
	void OnGUI() {
		// The skin is set before any control is drawn, so every control below except the title
		// uses it.
		GUI.skin = m_skin;

		// Ensure the GUI elements scale correctly at different resolutions (based on designs at 640x480 resolution)
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 640.0f, Screen.height / 480.0f, 1));

		// Title label
		GUIStyle gs = new GUIStyle();
		// The title uses its own GUIStyle created on each pass, so it ignores the skin's label
		// style.
		gs.fontSize = 24;
		gs.fontStyle = FontStyle.Bold;
		gs.normal.textColor = new Color(1.0f, 1.0f, 1.0f);
		GUILayout.Label("Advanced Texturing Demo", gs);
		
		// Main area
		GUILayout.BeginArea(new Rect(15, 20, 375, 275));
		// Leaves a gap of 15 layout units below the top of the area before the first button.
		GUILayout.Space(15);
		
		if (GUILayout.Button("Run Converted Unity Terrain Demo")) {
			// Application.LoadLevel loads by scene name, so each name must match a scene included
			// in the build.
			Application.LoadLevel("SimpleTerrain");
		}
		
		if (GUILayout.Button("Run Externally Generated Terrain Demo")) {
			Application.LoadLevel("ExternallyGeneratedTerrain");
		}
		if (GUILayout.Button("Run Terrain Seam Demo")) {
			Application.LoadLevel("TiledTerrain");
		}

		// Closes the area opened above; Unity's layout needs every BeginArea to be paired with an
		// EndArea.
		GUILayout.EndArea();
		
		// Two windows with extended help
		GUILayout.Window(0, new Rect(20, 150, 320, 280), HowToWindow, "How to use");
		// The window IDs 0 and 1 must differ, and because the returned Rect is thrown away, each
		// window is redrawn at its fixed position on every pass.
		GUILayout.Window(1, new Rect(400, 150, 220, 280), AboutWindow, "About this demo");
	}
	
	// Two window functions give more details about the demo
	void HowToWindow(int id) {
		// Window contents are plain labels; the id parameter is not used.
		GUILayout.Label("To move around the object, use the normal movement keys(WASD). Use the mouse to look around.");
        GUILayout.Label("To change any of the displacement options, first press 'f' until you can no longer look around with the mouse.");
        GUILayout.Label("You can choose between two types of displacement mapping, 'Parallax Mapping' and 'Relief Mapping'.");
        GUILayout.Label("The level of displacement is controlled by a slider. A lower level of displacement is required by the Relief mapping than the Parallax for a similar amount of visual displacement. The shader itself allows you to to set a different displacement for each texture, but it is simplified for this demo.");
        GUILayout.Label("To return to the interactive mode, press 'f' again until the mouse allows you to look around.");
	}
    /// <summary>
    /// Each label wraps within the 220-unit-wide window that this function fills.
    /// </summary>
    void AboutWindow(int id) {
        GUILayout.Label("This demo showcases two different methods of creating a terrain for this shader and an example to show that more than one model can be used without obvious seams.");
        GUILayout.Label("The first demo shows a model which has been converted from a Unity built-in terrain using editor scripts that come with the shader.");
        GUILayout.Label("The second demo shows a model created in an external program (in this case, L3DT Pro) and set up using the built-in workflow.");
        GUILayout.Label("The third demo shows two models abutting one another to show the lack of obvious seams.");
    }
}
