using System.Threading;

/// <summary>
/// A first-in first-out queue that several threads may use at once without locks: a linked list
/// whose head and tail move by compare-and-swap.
/// </summary>
public class LockFreeQueue<T>
{
	private class Node
	{
		public T m_value;
		public Node m_next;
	}

	private Node m_head;
	private Node m_tail;

	public LockFreeQueue()
	{
		// The head is always a spent node; the first value is the one after it.
		m_head = new Node();
		m_tail = m_head;
	}

	public void Enqueue(T value)
	{
		Node node = new Node();
		node.m_value = value;
		while (true)
		{
			Node tail = Volatile.Read(ref m_tail);
			Node next = Volatile.Read(ref tail.m_next);
			if (tail != Volatile.Read(ref m_tail))
			{
				continue;
			}
			if (next == null)
			{
				if (Interlocked.CompareExchange(ref tail.m_next, node, null) == null)
				{
					Interlocked.CompareExchange(ref m_tail, node, tail);
					return;
				}
			}
			else
			{
				// Another thread linked a node but has not moved the tail yet; help it.
				Interlocked.CompareExchange(ref m_tail, next, tail);
			}
		}
	}

	/// <summary>
	/// False, with the default value, when the queue is empty.
	/// </summary>
	public bool Dequeue(out T value)
	{
		while (true)
		{
			Node head = Volatile.Read(ref m_head);
			Node tail = Volatile.Read(ref m_tail);
			Node next = Volatile.Read(ref head.m_next);
			if (head != Volatile.Read(ref m_head))
			{
				continue;
			}
			if (next == null)
			{
				value = default(T);
				return false;
			}
			if (head == tail)
			{
				Interlocked.CompareExchange(ref m_tail, next, tail);
				continue;
			}
			T result = next.m_value;
			if (Interlocked.CompareExchange(ref m_head, next, head) == head)
			{
				next.m_value = default(T);
				value = result;
				return true;
			}
		}
	}
}
