/*
 * Starts a number of worker threads that each call Helper.StartWork again and again, pausing
 * IntervalTime between calls, and tally the outcomes. Init must run first because it sets the
 * thread count and the start time. The run ends in one of two ways. Ctrl+C raises the stop flag
 * and the last worker to leave its loop calls ApplicationExit, or, with LimitRunTime, the main
 * thread's timer calls it after RunTime minutes. In both cases a summary is appended to the
 * statistics file and the process exits.
 */
namespace MultipleThreads
{
    using System;
    using System.Threading;
    using System.IO;

    class Program
    {
        static int successCounter = 0;
        static int failedCounter = 0;
        /// <summary>
        /// Guards the success and failed counters and _activeThreadAmount.
        /// </summary>
        static object lockObj = new object();
        static int _maxConcurrentlyThreads = 1;
        static int _activeThreadAmount = 0;
        static DateTime _startDt;
        /// <summary>
        /// Set by the Ctrl+C handler and read by the workers before each call.
        /// </summary>
        static bool _stop = false;

        static void Main(string[] args)
        {
            Init();

            for (int i = 0; i < _maxConcurrentlyThreads; i++)
            {
                Thread worker = new Thread(new ThreadStart(ThreadMethod));
                worker.Name = string.Format("WorkThread{0}", i + 1);
                worker.Start();
            }
            // New threads are foreground threads, so when this is false Main returns but the
            // process keeps running until the workers stop.
            if (Config.DefaultConfig.SelectedRunModel.LimitRunTime)
            {
                WaitingForExit();
            }
        }

        public static void ThreadMethod()
        {
            lock (lockObj)
            {
                _activeThreadAmount++;
            }

            while (true)
            {
                // The flag is checked only between calls. After Ctrl+C, a worker finishes its
                // current call and its IntervalTime sleep before it leaves.
                if (!_stop)
                {
                    AddCounter(Helper.StartWork());
                    Thread.Sleep(Config.DefaultConfig.SelectedRunModel.IntervalTime);
                }
                else
                {
                    break;
                }
            }

            lock (lockObj)
            {
                _activeThreadAmount--;
                // The thread that brings the count to zero writes the statistics while still
                // holding lockObj.
                if (_activeThreadAmount == 0)
                {
                    ApplicationExit();
                }
            }
        }

        static void Init()
        {
            Console.CancelKeyPress += new ConsoleCancelEventHandler(HandleConsoleCancelEvent);

            if (Config.DefaultConfig.SelectedRunModel.ThreadAmountReadFromConfig)
            {
                _maxConcurrentlyThreads = Config.DefaultConfig.SelectedRunModel.MultipleThreadAmount;
            }
            else
            {
                // Without a configured amount, one worker is started per logical processor.
                _maxConcurrentlyThreads = Environment.ProcessorCount;
            }

            _startDt = DateTime.Now;
        }

        static void HandleConsoleCancelEvent(object sender, ConsoleCancelEventArgs args)
        {
            _stop = true;
            // Cancelling the default Ctrl+C termination keeps the process alive so the workers can
            // stop and the statistics get written.
            args.Cancel = true;
        }

        static void WaitingForExit()
        {
            DateTime start = DateTime.Now;
            DateTime current = DateTime.Now;
            double timeConsumed = 0;
            while (true)
            {
                // Time is measured from entry to this method, a little after _startDt, because the
                // threads are started in between.
                timeConsumed = current.Subtract(start).TotalMinutes;
                if (timeConsumed >= Config.DefaultConfig.SelectedRunModel.RunTime)
                {
                    // Holds lockObj like the last worker does, so the counters cannot change
                    // while the statistics are written.
                    lock (lockObj)
                    {
                        ApplicationExit();
                    }
                }
                Thread.Sleep(10);
                current = DateTime.Now;
            }
        }

        static void AddCounter(bool success)
        {
            lock (lockObj)
            {
                if (success)
                {
                    successCounter++;
                }
                else
                {
                    failedCounter++;
                }
            }
        }

        static void ApplicationExit()
        {
            DateTime end = DateTime.Now;
            double timeConsumed = end.Subtract(_startDt).TotalSeconds;
            // Speed is the number of calls per second over the whole run. For example, 1200 calls
            // in 60 seconds gives 20.00 times/s.
            double speed = (successCounter + failedCounter) / timeConsumed;

            string result = string.Format("Workinfo:{0}\r\nThreadAmount:{1}\r\nStartTime:{2:yyyy-MM-dd HH:mm:ss:fff}\r\nEndTime:{3:yyyy-MM-dd HH:mm:ss:fff}\r\nTotally runtime(seconds):{4:F3}\r\nTotolly Excute times:{5}, success:{6}, failed:{7}\r\nSpeed:{8:F2} times/s\r\n                                            \r\n",
                    Config.DefaultConfig.SelectedWorkInfo.Description,
                    _maxConcurrentlyThreads,
                    _startDt,
                    end,
                    timeConsumed,
                    successCounter + failedCounter,
                    successCounter,
                    failedCounter,
                    speed);

            // StatisticsFileName is resolved against the execute directory. AppendAllText creates
            // the file if needed, so results from successive runs build up in one file.
            string targetFilePath = Path.Combine(Const.ExecuteDir, Config.DefaultConfig.StatisticsFileName);
            File.AppendAllText(targetFilePath, result);
            Thread.Sleep(1000);
            // Environment.Exit ends the process with code 0, including any worker threads still
            // running.
            Environment.Exit(0);
        }
    }
}
