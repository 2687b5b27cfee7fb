/*
 * Runs jobs on background worker threads. JobManager starts a fixed number of JobThreads that
 * sleep on one shared ManualResetEvent. Submit puts a job on a lock-free queue and sets the event,
 * and each woken worker drains the queue, timing every job and adding the time back through
 * IJobLogger. A job's state lives in three int flags changed with Interlocked: Submit marks it
 * valid, Finish marks it done, and ConsumeResults clears them once the result is used. OnUpdate
 * turns the accumulated time into a per-frame figure for the debug graph.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using UnityEngine;


public abstract class JobBase {
	protected JobBase() {
		m_done   = 0;
		m_valid  = 0;
		m_active = 0;
		m_stopwatch = new System.Diagnostics.Stopwatch();
	}

	/// <summary>
	/// Starts the stopwatch that Finish stops, so the two bracket one job's work.
	/// </summary>
	public virtual void DoWork() {
		m_workTime = 0; // counts as reset.
		m_stopwatch.Start();
	}

	protected void Finish() {
		Interlocked.Exchange(ref m_done, 1);
		Interlocked.Exchange(ref m_active, 0);
		m_stopwatch.Stop();

		// rewrite elapsed time as microseconds.
		long microsecond = m_stopwatch.ElapsedTicks / ( System.Diagnostics.Stopwatch.Frequency / 1000000L ); 
		m_workTime = microsecond;
		m_stopwatch.Reset();
	}

	public void Activate() {
		Interlocked.Exchange(ref m_active, 1);
	}

	public void ResetAfterWork() {
		Interlocked.Exchange(ref m_done, 0);
		Interlocked.Exchange(ref m_valid, 0);
		Interlocked.Exchange(ref m_active, 0);
	}

	public void ResetForWorkQueue() {
		Interlocked.Exchange(ref m_done, 0);
		Interlocked.Exchange(ref m_valid, 1);
		Interlocked.Exchange(ref m_active, 0);
	}

	public bool ConsumeResults() {
		if ( !IsDone ) {
			return false;
		}
		ResetAfterWork();
		return true;
	}

	/// <summary>
	/// True for a job never submitted or already consumed, and for one whose work is done, but not
	/// while it waits in the queue or runs.
	/// </summary>
	public bool IsReadyForWork {
		get {
			return !IsValid || IsDone;
		}
	}

	public bool IsDone {
		get {
			return m_done == 1;
		}
	}

	public bool IsValid {
		get {
			return m_valid == 1;
		}
	}

	public bool IsActive {
		get {
			return m_active == 1;
		}
	}

	private int m_done;
	private int m_valid;
	private int m_active;
	private System.Diagnostics.Stopwatch m_stopwatch;

	/// <summary>
	/// Work time of the last finished run in microseconds; zero from the start of DoWork until
	/// Finish.
	/// </summary>
	public long m_workTime;
}

public class JobManager : IAgent, IJobProducer, IJobLogger {
	public JobManager() {
		m_enableJobManagerGUI = new ConsoleVariable("jobmanagergui");
		m_event = new ManualResetEvent(false);
		m_jobQueue = new LockFreeQueue<JobBase>();
		m_jobThreads = new List<JobThread>();

		// startup some workers
		for (int i = 0; i < MAX_THREAD_COUNT; ++i) {
			JobThread t = new JobThread();
			// Each worker gets this manager as both producer and logger, and all workers share the
			// one event.
			t.Start(this, m_event);
			m_jobThreads.Add(t);
		}
	}

	public void OnStart() {}
	public void OnLateStart() {}

	public void OnUpdate() {
		// Per frame: the time logged since the last call becomes the displayed value and the
		// counter restarts; m_frameCounter counts jobs submitted since then.
		m_frameCounter                 = 0;
		m_threadWorkTimeCurrentFrame   = m_threadWorkTimeCounter;
		m_threadWorkTimeCounter        = 0;
		m_jobWorkGraph.AddData(m_threadWorkTimeCurrentFrame * 1e-6f);
		m_jobWorkGraph.Update();
	}

	public void OnShutdown() {
		for ( int i = 0; i < m_jobThreads.Count; ++i ) {
			m_jobThreads[i].Terminate();
		}
	}

	public void OnSaveSettings(GamestateSerializer ser) {
	}

	public void OnLoadSettings(GamestateSerializer ser) {
	}

	////////////////////////////
	public void Submit( JobBase job ) {
		m_frameCounter ++;
		// Marks the job valid and not done before a worker can pick it up.
		job.ResetForWorkQueue();

		// With no worker threads the job runs inline on the caller's thread.
		if (MAX_THREAD_COUNT == 0) {
			job.DoWork();
		}
		else {
			// The count rises before the enqueue and falls after a dequeue, so it never reads
			// lower than the number of jobs actually queued.
			Interlocked.Increment(ref m_jobCount); // add
			m_jobQueue.Enqueue(job);
			m_event.Set(); // wake
		}
	}

	public JobBase GetNextJob() {
		// take a job off the queue
		JobBase job = null;
		if (m_jobQueue.Dequeue(out job)) {
			Interlocked.Decrement(ref m_jobCount);
			return job;
		}
		return null;
	}

	public int GetJobCount() {
		return m_jobCount;
	}
	
	public void LogTime(long nanoseconds) {
		m_threadWorkTimeCounter = m_threadWorkTimeCounter + nanoseconds;
	}

	/////////////////////////
	public void OnDrawDebugGUI() {
		if(m_enableJobManagerGUI.Integer == 0)
			return;
			
		Rect jobBox = new Rect (Screen.width*0.8f, 10, Screen.width*0.2f, Screen.height*0.5f);		//position x,y size width,height
		GUI.Box (jobBox, "JobManager");
		float linePos = 25;
		// num threads vs threads
		GUI.Label (new Rect(Screen.width*0.8f+2, jobBox.y+linePos, Screen.width*0.2f, Screen.height*0.5f), "Thread count: "+m_jobThreads.Count);
		linePos += 25;
		// job count
		GUI.Label (new Rect(Screen.width*0.8f+2, jobBox.y+linePos, Screen.width*0.2f, Screen.height*0.5f), "Queued Job count: "+GetJobCount() );
		linePos += 25;

		GUI.Label (new Rect(Screen.width*0.8f+2, jobBox.y+linePos, Screen.width*0.2f, Screen.height*0.5f), "Worktime: "+m_threadWorkTimeCurrentFrame+"ns from "+m_frameCounter +" jobs" );

		m_jobWorkGraph.SetPosition( jobBox.x+25, jobBox.y+jobBox.height-65);
		m_jobWorkGraph.DrawData();
	}

	/// <summary>
	/// One worker thread; zero would make Submit run jobs synchronously.
	/// </summary>
	private readonly int MAX_THREAD_COUNT = 1;
	private List<JobThread> m_jobThreads = null;
	private LockFreeQueue<JobBase> m_jobQueue = null;
	private ManualResetEvent m_event = null;
	private int m_jobCount = 0;
	private long m_threadWorkTimeCounter = 0;
	private long m_threadWorkTimeCurrentFrame = 0;
	private ConsoleVariable m_enableJobManagerGUI;
	private int m_frameCounter = 0;
	DebugTools.DebugGraph m_jobWorkGraph = new DebugTools.DebugGraph(150, Color.green, Color.white);
}

// job threads are "consumers", or people who eat jobs.

public class JobThread {
	private volatile bool done;			// Thread-safe.
	private PerfCounter m_perf;

	public JobThread() {
		m_perf = new PerfCounter();
		m_thread = new Thread(new ParameterizedThreadStart(DoWork));
		m_thread.Name = "JobThread";

	}

	public void Start(IJobProducer jobProducer, ManualResetEvent _event) {
		m_event = _event;
		m_thread.Start(jobProducer);
	}

	public void DoWork(object data) {
		IJobProducer jobProducer = data as IJobProducer;
		// Logging is optional: if the object is not also an IJobLogger, job times are not
		// reported.
		IJobLogger jobLogger = data as IJobLogger;
		if ( jobProducer == null ) {
			// someone gave us a bad reference
			done = true;
		}
		while (!done) {
			// Reset right after waking, so the next wait blocks until another Submit or Terminate
			// sets the event.
			m_event.WaitOne();
			m_event.Reset();

			// Drains the queue fully before sleeping again, because one Set can stand for many
			// submitted jobs.
			while ( true ) {
				// grab a job from the thread safe queue
				// do stuff.
				JobBase job = jobProducer.GetNextJob();
				if (job == null ) break; // job queue is out of jobs.
				m_perf.Start();
				job.DoWork();
				m_perf.Stop();
				if ( jobLogger != null) {
					jobLogger.LogTime(m_perf.NanosecondsElapsed);
				}
			} // end while to take jobs
		} // end while while not done

	} // end function

	public void Terminate() {
		// Setting the event wakes a sleeping worker, so it sees done and leaves its loop after
		// draining the queue.
		done = true;
		m_event.Set();
	}

	private Thread m_thread;
	private ManualResetEvent m_event;
}
