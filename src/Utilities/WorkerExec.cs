using System;

namespace SoldeRa.Utilities
{
	/// <summary>
	/// Each run optionally waits interval_secs seconds and then raises event_exec; raising it with
	/// no subscriber throws NullReferenceException.
	/// </summary>
	public class WorkerExec : ThreadWorker
	{
		public delegate void ExecFunction(EventArgs args);
		public event ExecFunction event_exec;
		private int interval_secs;
		public WorkerExec()
			: base(true)
		{
			this.interval_secs = 0;
		}
		public WorkerExec(int interval_secs)
			: base(true)
		{
			this.interval_secs = interval_secs;
		}
		public override void threadStarted()
		{
		}
		public override void threadStopped()
		{
		}
		public override void run()
		{
			if (interval_secs > 0)
			{
				System.Threading.Thread.Sleep(interval_secs * 1000);
			}
			event_exec(null);
		}
    }
}
