/*
 * A job whose ThreadFunction runs on its own thread. The owner starts it with Start and polls it
 * with Update (once a frame, say): Update returns true once the work is done, and the first such
 * call runs OnFinished on the owner's thread.
 */
using System.Threading;

namespace ZenmeTra.Threading
{
	public abstract class ThreadedJob
	{
		private Thread thread;
		private bool finished;

		public void Start()
		{
			thread = new Thread(ThreadFunction);
			thread.Start();
		}

		public bool Update()
		{
			if (thread == null || thread.IsAlive)
				return false;
			if (!finished)
			{
				finished = true;
				OnFinished();
			}
			return true;
		}

		protected virtual void ThreadFunction()
		{
		}

		protected virtual void OnFinished()
		{
		}
	}
}
