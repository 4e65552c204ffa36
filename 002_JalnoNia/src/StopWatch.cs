/*
 * Measures elapsed milliseconds from Environment.TickCount, aliased NETCF. Start, Stop, Reset and
 * Restart update the start and stop ticks under lockClock. The readers compute now minus start
 * while running, or stop minus start after a stop. AsyncTimeOut starts the watch and launches a
 * background thread that polls getTicks every 5 ms. When the elapsed time exceeds the stored
 * timeout, that thread clears AsyncTimeoutThreadRunning and ends.
 */
using System;
using System.Xml;
using System.Threading;
using NETCF = System.Environment;

namespace JalnoNia
{
    class StopWatch
    {
        private object lockClock = new object();
        private object lockStopWatchLog = new object();

        /// <summary>
        /// Both values are TickCount readings in milliseconds. stopTicks stays 0 while the watch
        /// runs.
        /// </summary>
        private volatile int startTicks;
        private volatile int stopTicks;

        private string ClockName;
        private volatile bool StopWatchRunning;

        /// <summary>
        /// Timeout threshold in milliseconds, compared by the polling thread against getTicks.
        /// </summary>
        private volatile int timeoutTics;

        // Debuggen
        private bool verbose;
        private string AppPath;
        private string FileName;
        private XmlDocument doc;
        private XmlNode root;

        // Asynchrone Zeitmessung (Timeout)
        ThreadStart AsyncTimeoutThreadDelegate;
        Thread AsyncTimeoutThread;
        /// <summary>
        /// Set true before the polling thread starts, and cleared by that thread once the timeout
        /// passes or an exception occurs.
        /// </summary>
        bool AsyncTimeoutThreadRunning;

        public StopWatch(string name)
        {
            // Stopuhr
            AsyncTimeoutThreadDelegate = new ThreadStart(AsyncTimeOutThreadCode);

            lock (lockClock)
            {
                ClockName = name;
                startTicks = 0;
                stopTicks = 0;
                StopWatchRunning = false;
            }
        }

        public void Start()
        {
            lock (lockClock)
            {
                // A call while running is ignored, so the first start time is kept. Restart is the
                // method that overwrites it.
                if (!StopWatchRunning)
                {
                    startTicks = NETCF.TickCount;
                    stopTicks = 0;
                    StopWatchRunning = true;
                }
            }
        }

        public void Start(int offset)
        {
            lock (lockClock)
            {
                if (!StopWatchRunning)
                {
                    // The offset shifts the start later, which reduces the elapsed time. For
                    // example, offset 500 at tick 10000 stores 10500, so getMS at tick 11000
                    // returns 500.
                    startTicks = NETCF.TickCount + offset;
                    stopTicks = 0;
                    StopWatchRunning = true;
                }
            }
        }

        public void Stop()
        {
            lock (lockClock)
            {
                // A second Stop is ignored, keeping the first stop time.
                if (StopWatchRunning)
                {
                    stopTicks = NETCF.TickCount;
                    StopWatchRunning = false;
                }
            }
        }

        public void Reset()
        {
            lock (lockClock)
            {
                // After a reset every reader returns 0, since 0 minus 0 is 0.
                startTicks = 0;
                stopTicks = 0;
                StopWatchRunning = false;
            }
        }

        public void Restart()
        {
            lock (lockClock)
            {
                // Unlike Start, this overwrites the start time even while the watch is running.
                startTicks = NETCF.TickCount;
                stopTicks = 0;
                StopWatchRunning = true;
            }
        }

        public int getTicks()
        {
            lock (lockClock)
            {
                int temp = 0;

                if (StopWatchRunning)
                {
                    // The subtraction uses unchecked int arithmetic, so the difference stays
                    // correct across a TickCount wrap, for intervals shorter than about 24.9 days.
                    temp = NETCF.TickCount - startTicks;
                }
                else
                {
                    temp = stopTicks - startTicks;
                }

                return temp;
            }
        }

        /// <summary>
        /// Returns the same value as getTicks, because TickCount already counts milliseconds.
        /// </summary>
        public int getMS()
        {
            lock (lockClock)
            {
                int temp = 0;

                if (StopWatchRunning)
                {
                    temp = NETCF.TickCount - startTicks;
                }
                else
                {
                    temp = stopTicks - startTicks;
                }

                return temp;
            }
        }

        public double getSec()
        {
            lock (lockClock)
            {
                double temp;

                if (StopWatchRunning)
                {
                    // Dividing by 1000.0 keeps the fraction. For example, 1500 ms gives 1.5.
                    temp = ((NETCF.TickCount - startTicks) / 1000.0);
                }
                else
                {
                    temp = ((stopTicks - startTicks) / 1000.0);
                }
                return temp;
            }
        }

        public int getMin()
        {
            lock (lockClock)
            {
                int temp = 0;

                if (StopWatchRunning)
                {
                    // Integer division truncates. For example, 119999 ms gives 1 minute.
                    temp = Convert.ToInt32((NETCF.TickCount - startTicks) / 60000);
                }
                else
                {
                    temp = Convert.ToInt32((stopTicks - startTicks) / 60000);
                }

                return temp;
            }
        }

        public void AsyncTimeOut(long ms)
        {
            // The long is clamped to int.MaxValue before the cast so it cannot wrap. For example,
            // 5000000000 becomes 2147483647.
            timeoutTics = (int)Math.Min(ms, int.MaxValue);

            // If the watch is already running, Start has no effect, so the timeout counts from
            // that earlier start.
            Start();
          
            AsyncTimeoutThread = null;
            AsyncTimeoutThread = new Thread(AsyncTimeoutThreadDelegate);
            AsyncTimeoutThread.Name = "AsyncTimeoutThread";
            AsyncTimeoutThreadRunning = true;
            AsyncTimeoutThread.Priority = ThreadPriority.AboveNormal;
            // As a background thread, it does not keep the process alive at exit.
            AsyncTimeoutThread.IsBackground = true; // Thread läuft im Hintergrund 

            AsyncTimeoutThread.Start();

            // Yields briefly so the new thread gets a chance to begin running.
            System.Threading.Thread.Sleep(1);
        }

        private void AsyncTimeOutThreadCode()
        {
            try
            {
                while (AsyncTimeoutThreadRunning)
                {
                    // The comparison is strict. With a timeout of 100, the loop ends at the first
                    // poll that sees 101 ms or more, up to about 5 ms late.
                    if (getTicks() > timeoutTics)
                    {
                        AsyncTimeoutThreadRunning = false;
                    }
                    else
                    {
                        Thread.Sleep(5);
                    }
                }
            }
            catch
            {
                AsyncTimeoutThreadRunning = false;
            }
        }

        public void NotifyAboutStopWatchStatus(string method, string error)
        {
            try
            {

                // Returns at once unless verbose is set. The method and error arguments are not
                // read by the shown body.
                if (verbose == false)
                    return;
            }
            catch
            {
            }
        }
    }
}
