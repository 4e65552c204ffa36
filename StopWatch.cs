/*
 * A named millisecond stopwatch built on Environment.TickCount. Start, stop, reset, restart and
 * the readers share one lock, so each read sees a consistent pair of start and stop values. While
 * running, the readers measure up to now; after Stop they return the frozen span. AsyncTimeOut
 * starts the watch and launches a background thread that polls it every 5 ms until the given span
 * has passed.
 */
using System;
using System.Threading;
using System.Xml;

namespace JalnoNia
{
    internal class StopWatch
    {
        /// <summary>
        /// Milliseconds from Environment.TickCount; while running, elapsed time is now minus
        /// startTicks. In the default unchecked context, the int subtraction stays correct across
        /// the counter's wrap for spans under about 24.8 days.
        /// </summary>
        private volatile int    startTicks;
        private volatile int    stopTicks;
        /// <summary>
        /// Timeout for the polling thread, in milliseconds.
        /// </summary>
        private volatile int timeoutTics;
        private string          ClockName;
        private volatile bool   StopWatchRunning;
        private bool            verbose;
        private object lockClock = new object();
        private object lockStopWatchLog = new object();

        private string AppPath;
        private string FileName;
        private XmlDocument doc;
        private XmlNode root;


        ThreadStart AsyncTimeoutThreadDelegate;
        Thread AsyncTimeoutThread;
        bool AsyncTimeoutThreadRunning;

        public StopWatch(string name)
        {
            AsyncTimeoutThreadDelegate = new ThreadStart(AsyncTimeOutThreadCode);

            lock (lockClock)
            {
                ClockName = name;
                startTicks = 0;
                stopTicks = 0;
                StopWatchRunning = false;
            }
        }

        /// <summary>
        /// Does nothing while running, so a second Start keeps the original start point; Restart
        /// begins again instead.
        /// </summary>
        public void Start()
        {
            lock (lockClock)
            {
                if (StopWatchRunning == false)
                {
                    startTicks = Environment.TickCount;
                    stopTicks = 0;
                    StopWatchRunning = true;
                }
            }
        }

        /// <summary>
        /// The offset is added to the start point, which shortens the measured span. For example,
        /// Start(500) reads 500 ms less, and Start(-2000) reads about 2000 ms straight away.
        /// </summary>
        public void Start(int offset)
        {
            lock (lockClock)
            {
                if (StopWatchRunning == false)
                {
                    startTicks = Environment.TickCount + offset;
                    stopTicks = 0;
                    StopWatchRunning = true;
                }
            }
        }

        /// <summary>
        /// Freezes the span; later reads return stopTicks minus startTicks until the next start.
        /// </summary>
        public void Stop()
        {
            lock (lockClock)
            {
                if (StopWatchRunning == true)
                {
                    stopTicks = Environment.TickCount;
                    StopWatchRunning = false;
                }
            }
        }

        /// <summary>
        /// After Reset both values are 0, so every reader returns 0 until the next start.
        /// </summary>
        public void Reset()
        {
            lock (lockClock)
            {
                startTicks = 0;
                stopTicks = 0;
                StopWatchRunning = false;
            }
        }

        /// <summary>
        /// Unlike Start, begins from now even when the watch is already running.
        /// </summary>
        public void Restart()
        {
            lock (lockClock)
            {
                startTicks = Environment.TickCount;
                stopTicks = 0;
                StopWatchRunning = true;
            }
        }

        /// <summary>
        /// Returns the same millisecond count as getMS.
        /// </summary>
        public int getTicks()
        {
            int result;
            lock (lockClock)
            {
                result = 0;
                if (StopWatchRunning == true)
                {
                    result = Environment.TickCount- startTicks;
                }
                else
                {
                    result = stopTicks - startTicks;
                }
            }
            return result;
        }

        public int getMS()
        {
            int result;
            lock (lockClock)
            {
                result = 0;
                if (StopWatchRunning == true)
                {
                    result = Environment.TickCount - startTicks;
                }
                else
                {
                    result = stopTicks - startTicks;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns fractional seconds; for example, 1500 ms gives 1.5.
        /// </summary>
        public double getSec()
        {
            double result;
            lock (lockClock)
            {
                if (StopWatchRunning == true)
                {
                    result = (Environment.TickCount - startTicks) / 1000.0;
                }
                else
                {
                    result = (stopTicks - startTicks) / 1000.0;
                }
            }
            return result;
        }

        public int getMin()
        {
            int result;
            lock (lockClock)
            {
                result = 0; 
                if (StopWatchRunning == true)
                {
                    // Integer division truncates, e.g. 119999 ms gives 1.
                    result = (Environment.TickCount - startTicks) / 60000;
                }
                else
                {
                    result = (stopTicks - startTicks) / 60000;
                }
            }
            return result;
        }

      
        public void AsyncTimeOut(long ms)
        {
            // Values above int.MaxValue are clamped. Start leaves an already running watch as it
            // is, so the timeout then counts from the earlier start point.
            timeoutTics = (int)Math.Min(ms, int.MaxValue);
            Start();
            AsyncTimeoutThread = null;
            // A thread from an earlier call is not joined and keeps polling the same running flag.
            AsyncTimeoutThread = new Thread(AsyncTimeoutThreadDelegate);
            AsyncTimeoutThread.Name = "AsyncTimeoutThread";
            AsyncTimeoutThreadRunning = true;
            AsyncTimeoutThread.Priority = ThreadPriority.AboveNormal;
            // As a background thread, it doesn't keep the process alive.
            AsyncTimeoutThread.IsBackground = true;
            AsyncTimeoutThread.Start();
            Thread.Sleep(1);
        }

        private void AsyncTimeOutThreadCode()
        {
            try
            {
                while (AsyncTimeoutThreadRunning)
                {
                    // Compares the elapsed milliseconds with the timeout every 5 ms, and clears
                    // the running flag once they exceed it.
                    if (getTicks() > this.timeoutTics)
                    {
                        AsyncTimeoutThreadRunning = false;
                        break;
                    }
                    else
                    {
                        Thread.Sleep(5);
                    }
                }
            }
            catch (Exception)
            {
                AsyncTimeoutThreadRunning = false;
            }
        }

        public void NotifyAboutStopWatchStatus(string method, string error)
        {
            if (verbose == false)
                return;
        }
    }
}
