using System.Globalization;
using UnityEngine;

/// <summary>
/// Development aids: asserts that log, a break that pauses the editor, scene-view shapes drawn
/// with debug lines, and a small on-screen graph of a value over frames.
/// </summary>
public static class DebugTools
{
	/// <summary>
	/// Logs the message as an error when the condition is false; play goes on.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assert failed: " + message);
		}
	}

	public static void Break(string message)
	{
		Debug.LogWarning("Break:" + message);
		Debug.Break();
	}

	/// <summary>
	/// A circle in the XY plane (around the Z axis).
	/// </summary>
	public static void DrawCircleOnZ(Vector3 center, float radius, int segments, Color color)
	{
		DrawCircle(center, Vector3.right, Vector3.up, radius, segments, color);
	}

	/// <summary>
	/// A circle in the XZ plane (lying flat).
	/// </summary>
	public static void DrawCircle(Vector3 center, float radius, int segments, Color color)
	{
		DrawCircle(center, Vector3.right, Vector3.forward, radius, segments, color);
	}

	/// <summary>
	/// Three circles, one in each axis plane.
	/// </summary>
	public static void DrawWireSphere(Vector3 center, float radius, int segments, Color color)
	{
		DrawCircle(center, Vector3.right, Vector3.up, radius, segments, color);
		DrawCircle(center, Vector3.right, Vector3.forward, radius, segments, color);
		DrawCircle(center, Vector3.up, Vector3.forward, radius, segments, color);
	}

	private static void DrawCircle(Vector3 center, Vector3 axisA, Vector3 axisB, float radius, int segments, Color color)
	{
		Vector3 previous = center + axisA * radius;
		for (int i = 1; i <= segments; ++i)
		{
			float angle = (Mathf.PI * 2.0f * i) / segments;
			Vector3 next = center + (axisA * Mathf.Cos(angle) + axisB * Mathf.Sin(angle)) * radius;
			Debug.DrawLine(previous, next, color);
			previous = next;
		}
	}

	/// <summary>
	/// The last samples of a value, one per Update, drawn as a labelled box on screen.
	/// </summary>
	public class DebugGraph
	{
		private CircleBuffer<float> m_samples;
		private Color m_lineColor;
		private Color m_textColor;
		private float m_pending = 0.0f;
		private float m_peak = 0.0f;
		private float m_last = 0.0f;
		private Vector2 m_position = Vector2.zero;

		public DebugGraph(int sampleCount, Color lineColor, Color textColor)
		{
			m_samples = new CircleBuffer<float>(sampleCount);
			m_lineColor = lineColor;
			m_textColor = textColor;
		}

		/// <summary>
		/// Adds to the sample of the current frame.
		/// </summary>
		public void AddData(float value)
		{
			m_pending += value;
		}

		/// <summary>
		/// Closes the current frame's sample.
		/// </summary>
		public void Update()
		{
			m_samples.Add(m_pending);
			m_last = m_pending;
			m_pending = 0.0f;

			m_peak = 0.0f;
			float[] samples = m_samples.Buffer;
			for (int i = 0; i < samples.Length; ++i)
			{
				m_peak = Mathf.Max(m_peak, samples[i]);
			}
		}

		public void SetPosition(float x, float y)
		{
			m_position = new Vector2(x, y);
		}

		public void DrawData()
		{
			Color color = GUI.color;
			GUI.color = m_lineColor;
			GUI.Box(new Rect(m_position.x, m_position.y, m_samples.Buffer.Length, 50), string.Empty);
			GUI.color = m_textColor;
			GUI.Label(new Rect(m_position.x, m_position.y, m_samples.Buffer.Length, 50), m_last.ToString("F3", CultureInfo.InvariantCulture) + " (peak " + m_peak.ToString("F3", CultureInfo.InvariantCulture) + ")");
			GUI.color = color;
		}
	}
}
