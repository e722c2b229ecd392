/*
 * Watches how long the user has gone without input and raises static events when limits are
 * passed. The static constructor starts a one-shot timer. Each tick reads the idle seconds through
 * GetLastInputInfo, compares them with the warning and timeout limits drawn from Settings, and
 * raises IdleTimeWarningExceeded or IdleTimeExceeded. The finally block then re-arms the timer.
 * Handlers run on a timer thread and receive a null sender.
 */
using Dorneria.Desktop.Core.Properties;
using System;
using System.Runtime.InteropServices;
using System.Timers;

namespace Dorneria.Desktop.Core.Implementations
{
    /// <summary>
    /// This code has been set to recognize when an end user is 
    /// idle on the device when the app is open.
    /// IdleTimeOutWarningSeconds and IdleTimeOutSeconds are stored in the application settings. Default values will be used as a fallback
    /// </summary>

    public static class ActivityWatcher
    {
        static Timer _timer;
        //in seconds
        static readonly int _DefaultIdleTimeOutWarningSeconds = int.MaxValue;
        //in seconds
        static readonly int _DefaultIdleTimeOutSeconds = int.MaxValue;

        /// <summary>
        /// Runs on first use of any ActivityWatcher member, so polling starts only when a caller
        /// first subscribes to an event or reads a property.
        /// </summary>
        static ActivityWatcher()
        {
            _timer = new Timer();
            // With AutoReset off and the handler re-enabling the timer, the next check starts 15
            // seconds after the previous one ends, so checks never overlap.
            _timer.AutoReset = false;
            _timer.Interval = 15000;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;
        }

        public static int IdleTimeOutWarningSeconds
        {
            get
            {
                // A stored 0 means unset and falls back to int.MaxValue, which idle seconds never
                // reach, so no warning is raised.
                if (Settings.Default.IdleTimeOutWarningSeconds == 0)
                {
                    return _DefaultIdleTimeOutWarningSeconds;
                }
                else
                {
                    return Settings.Default.IdleTimeOutWarningSeconds;
                }
            }
        }
        public static int IdleTimeOutSeconds
        {
            get
            {
                if (Settings.Default.IdleTimeOutSeconds == 0)
                {
                    return _DefaultIdleTimeOutSeconds;
                }
                else
                {
                    return Settings.Default.IdleTimeOutSeconds;
                }
            }
        }

        /// <summary>
        /// With limits of 1680 and 1800, an idle time of 1700 raises the warning, 1801 raises
        /// IdleTimeExceeded and 100 raises nothing. The warning repeats on every tick while idle
        /// time stays in that window.
        /// </summary>
        private static void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                int idleSeconds = GetLastInputTime();

                if (idleSeconds <= IdleTimeOutSeconds)
                {
                    int warningBenchMark = IdleTimeOutWarningSeconds;
                    if (idleSeconds >= warningBenchMark)
                        IdleWarningState();
                }
                else
                    IdleState();
                return;
             }
            catch (Exception)
             {
                // Nothing to do here
            }
            finally
            {
                // Re-arms the timer after every tick, including ones that threw, because AutoReset
                // is off.
                _timer.Enabled = true;
            }
        }

        private static void IdleState()
        {
            IdleTimeExceeded?.Invoke(null, new EventArgs());
        }

        private static void IdleWarningState()
        {
            IdleTimeWarningExceeded?.Invoke(null, new EventArgs());
        }

        #region exported native methods
        [DllImport("user32.dll", EntryPoint = "GetLastInputInfo")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        /// <summary>
        /// This method returns the idle time in milliseconds
        /// </summary>
        public static uint GetIdleTime()
        {
            LASTINPUTINFO lastInput = new LASTINPUTINFO();
            // cbSize must hold the structure size before the call, as the native function
            // requires.
            lastInput.cbSize = (uint)Marshal.SizeOf(lastInput);
            GetLastInputInfo(ref lastInput);

            // Unsigned subtraction keeps the millisecond difference correct across a tick-count
            // wraparound.
            return ((uint)Environment.TickCount - lastInput.dwTime);
        }
        public static long GetTickCount()
        {
            return Environment.TickCount;
        }
        private static int GetLastInputTime()
        {
            int idleTime = 0;
            LASTINPUTINFO lastInputInfo = new LASTINPUTINFO();
            lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
            lastInputInfo.dwTime = 0;

            int envTicks = Environment.TickCount;

            if (GetLastInputInfo(ref lastInputInfo))
            {
                int lastInputTick = (int)lastInputInfo.dwTime;

                idleTime = envTicks - lastInputTick;
            }

            // Truncates to whole seconds, so 95,500 ms gives 95; a failed call or a negative
            // difference gives 0.
            return ((idleTime > 0) ? (idleTime / 1000) : 0);
        }
        #endregion

        #region hook events
        public static event EventHandler IdleTimeExceeded;
        public static event EventHandler IdleTimeWarningExceeded;
        #endregion

        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
            public static readonly int SizeOf = Marshal.SizeOf(typeof(LASTINPUTINFO));
        }
    }
}
