/*
 * Runs a background thread that saves component values through the shared WhiteBoard every five
 * seconds until it is stopped. SettingsSaver is a lazily created singleton that owns the worker
 * thread. Starting it stops and aborts any earlier worker, then launches ThreadFunction, which
 * builds a SettingsSaver_ThreadClass and blocks in its Run loop. Stopping clears the loop's
 * running flag, waits briefly, then aborts the thread. Errors are passed to
 * WhiteBoard.NotifyAboutError unless their message equals "ThreadAbortException".
 */
using System;
using System.Threading;

namespace JalnoNia
{
    class SettingsSaver
    {
        private static SettingsSaver instance;

        /// <summary>
        /// Reset by the constructor and incremented on each GetInstance call.
        /// </summary>
        private static int numOfReference = 0;

        private Thread m_WorkerThread;
        SettingsSaver_ThreadClass SendT;
        private ManualResetEvent m_EventStopThread;
        private ManualResetEvent m_EventThreadStopped;

        private WhiteBoard WB;

        private SettingsSaver()
        {
            numOfReference = 0;
            WB = WhiteBoard.GetInstance();
        }

        public static SettingsSaver GetInstance()
        {
            // Created on the first call; every later call returns the same object.
            if (instance == null)
            {
                instance = new SettingsSaver();
            }

            numOfReference++;

            return instance;
        }

        public void StartSettingSaverThread()
        {
            try
            {
                // SendT is assigned on the worker thread itself, so it stays null if the previous
                // worker never reached that point; the abort below covers that case.
                if (SendT != null)
                {
                    SendT.Stop();
                }

                if (m_WorkerThread != null)
                {
                    m_WorkerThread.Abort();
                }

                // A fresh thread is created on every start because a finished or aborted thread
                // cannot be restarted.
                m_WorkerThread = new Thread(new ThreadStart(ThreadFunction));
                m_WorkerThread.Priority = ThreadPriority.Normal;
                m_WorkerThread.Name = "SettingSaverThread";
                m_WorkerThread.Start();
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.StartSettingSaverThread", @e.Message);
                }
            }
        }

        public void StopSettingsSaverThread()
        {
            try
            {
                if (SendT != null)
                {
                    SendT.Stop();
                }

                // Gives the loop time to see the cleared flag, since it checks it every 100 ms
                // while waiting; a save still in progress may outlast this and is then cut off by
                // the abort.
                Thread.Sleep(100);

                if (m_WorkerThread != null)
                {
                    m_WorkerThread.Abort();
                    Thread.Sleep(200);
                }
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.StopSettingsSaverThread", @e.Message);
                }
            }

        }


        private void ThreadFunction()
        {
            try
            {
                // Lives in the field so the start and stop methods can clear its running flag from
                // another thread.
                SendT = new SettingsSaver_ThreadClass(m_EventStopThread, m_EventThreadStopped);
                if (SendT != null)
                {
                    SendT.Run();
                }
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.ThreadFunction", @e.Message);
                }
            }
        }
    }

    public class SettingsSaver_ThreadClass
    {
        const bool verbose = false;

        ManualResetEvent m_EventStop;
        ManualResetEvent m_EventStopped;
        private WhiteBoard whiteboard;

        /// <summary>
        /// Set by Run on the worker thread and cleared by Stop from the caller's thread.
        /// </summary>
        private bool running = false;

        // Constructor
        public SettingsSaver_ThreadClass(ManualResetEvent eventStop, ManualResetEvent eventStopped)
        {
            m_EventStop = eventStop;
            m_EventStopped = eventStopped;
            whiteboard = WhiteBoard.GetInstance();
        }

        // Runs in the thread, saves the component values periodically
        public void Run()
        {
            try
            {
                running = true;
                while (running)
                {
                    // Fifty 100 ms sleeps make the 5 s wait, sliced so a Stop takes effect within
                    // about 100 ms instead of up to 5 s.
                    for (int time = 0; time < 50; time++) //wait 5s
                    {
                        if (running == false)
                            break;
                        System.Threading.Thread.Sleep(100);
                    }

                    // Rechecked so that a Stop during the wait skips the save.
                    if (running == true)
                    {
                        try
                        {
                            whiteboard.P.SaveComponentValues();
                        }
                        catch (Exception ex)
                        {
                            // Rethrown so an abort leaves the loop instead of being treated as a
                            // failed save.
                            if (ex is ThreadAbortException)
                                throw;
                            // Other failures are reported and the loop goes on, trying again after
                            // the next wait.
                            NotifyAboutErrorSettingsSaver("SettingsSaver.Run", @ex.Message);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    NotifyAboutErrorSettingsSaver("SettingsSaver.Run", @e.Message);
                }
            }
        }

        public void Stop()
        {
            // Only clears the flag; the loop exits at its next check and does not wait for a save
            // in progress.
            this.running = false;
        }

        public void NotifyAboutErrorSettingsSaver(string method, string error)
        {
            whiteboard.NotifyAboutError(method, error);
        }

    }
}
