using System.Collections.Generic;

/// <summary>
/// Records a device's input one frame at a time and plays it back in place of live input. It is
/// idle, recording or playing; a new recording replaces the last, and playback ends by itself
/// after the last recorded frame.
/// </summary>
public class InputRecording
{
	enum State
	{
		Idle,
		Recording,
		Playing,
	}

	State m_state = State.Idle;
	List<InputCmd> m_frames = new List<InputCmd>();
	int m_playIndex = 0;

	public bool IsIdle()
	{
		return m_state == State.Idle;
	}

	public bool IsRecording()
	{
		return m_state == State.Recording;
	}

	public bool IsPlaying()
	{
		return m_state == State.Playing;
	}

	public void StartRecording()
	{
		m_frames.Clear();
		m_state = State.Recording;
	}

	public void StopRecording()
	{
		if (m_state == State.Recording)
		{
			m_state = State.Idle;
		}
	}

	public void StartPlaying()
	{
		m_playIndex = 0;
		m_state = State.Playing;
	}

	public void StopPlaying()
	{
		if (m_state == State.Playing)
		{
			m_state = State.Idle;
		}
	}

	/// <summary>
	/// Keeps a copy of this frame's input while recording.
	/// </summary>
	public void Record(InputCmd cmd)
	{
		if (m_state != State.Recording)
		{
			return;
		}
		InputCmd frame = new InputCmd();
		frame.Copy(cmd);
		m_frames.Add(frame);
	}

	/// <summary>
	/// Writes the next recorded frame into cmd. Returns false, and goes idle, once no frame is
	/// left; also false when not playing.
	/// </summary>
	public bool Play(InputCmd cmd)
	{
		if (m_state != State.Playing)
		{
			return false;
		}
		if (m_playIndex >= m_frames.Count)
		{
			m_state = State.Idle;
			return false;
		}
		cmd.Copy(m_frames[m_playIndex++]);
		return true;
	}
}
