/*
 * Runs ThreadFunction on a new thread and reports back through flags the main thread polls. Start
 * calls OnStart synchronously and launches the thread, and Run sets IsDone and clears IsRunning
 * once ThreadFunction returns. Finish, polled from the main thread, runs OnFinish once per
 * completed run unless Abort was called. IsDone and IsRunning use one lock because both threads
 * access them.
 */
using UnityEngine;
using System.Threading;
 
public class ThreadedJob
{
        private bool m_IsDone = false;
        private object m_Handle = new object();
        private System.Threading.Thread m_Thread = null;
        
        private bool m_IsRunning = false;
        private bool isAborted=false;

        public ThreadedJob()
        {
        }

        public bool IsDone
        {
                get
                {
                        bool tmp;
                        lock (m_Handle)
                        {
                                tmp = m_IsDone;
                        }
						return tmp;
				}
				set
				{
						lock (m_Handle)
						{
								m_IsDone = value;
						}
				}
		}

		public bool IsRunning
		{
				get
				{
						bool tmp;
						lock (m_Handle)
						{
								tmp = m_IsRunning;
						}
						return tmp;
				}
				set
				{
						lock (m_Handle)
						{
								m_IsRunning = value;
						}
				}
		}
 
        /// <summary>
        /// Runs on the thread
        /// </summary>
        private void Run()
        {
                ThreadFunction();
                IsDone = true;
                IsRunning = false;
        }

        
        protected virtual void ThreadFunction() 
        {
        }

        /// <summary>
        /// Runs on the main thread
        /// </summary>
        protected virtual void OnStart()
        {
        }

        protected virtual void OnFinish()
        {
        }

        protected virtual void OnAbort()
        {
        }

        /// <summary>
        /// Runs on main thread
        /// </summary>
        public virtual void Start ()
        {
        	Debug.Log("------> Threaded job start");
                // A second Start while running is ignored, so an instance runs one thread at a
                // time.
                if (IsRunning == true) return;
                IsRunning = true;
                isAborted=false;
                OnStart();
                m_Thread = new Thread(Run);
                m_Thread.Start();
        }

        public virtual void Abort ()
        {
                isAborted=true;
                m_Thread.Abort();
                OnAbort();
                IsRunning = false;
        }

        public virtual bool Finish ()
        {
                bool returnValue=false;

                if (IsDone == true)
                {
                        if (isAborted==false)
                        {
                                OnFinish();
                        }
                        // Clearing IsDone makes Finish return true only once per run, so OnFinish
                        // does not repeat on later polls.
                        IsDone=false;
                        returnValue=true;
                }
                return returnValue;
        }
}
