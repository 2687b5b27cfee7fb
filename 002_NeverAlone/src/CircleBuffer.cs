/// <summary>
/// A fixed number of the latest values: each Add overwrites the oldest.
/// </summary>
public class CircleBuffer<T>
{
	private T[] m_buffer;
	private int m_next = 0;

	public CircleBuffer(int size)
	{
		m_buffer = new T[size];
	}

	/// <summary>
	/// Every slot, in storage order (not by age).
	/// </summary>
	public T[] Buffer
	{
		get { return m_buffer; }
	}

	public void Fill(T value)
	{
		for (int i = 0; i < m_buffer.Length; ++i)
		{
			m_buffer[i] = value;
		}
	}

	public void Add(T value)
	{
		m_buffer[m_next] = value;
		m_next = (m_next + 1) % m_buffer.Length;
	}
}
