using System;
using System.Threading;

namespace SecurOs.Common
{
    /// <summary>
    /// Именованный системный мьютекс, общий для всех процессов драйвера
    /// </summary>
    public sealed class GlobalMutex : IDisposable
    {
        public static string SettingsMutexName => @"Global\{5B0E2B5C-6F5D-4C1B-9E51-2A7C9C3E4F10}";

        private readonly Mutex _mutex;
        private bool _owned;

        public GlobalMutex(string name)
        {
            _mutex = new Mutex(false, name);
        }

        public bool WaitOne() => WaitOne(Timeout.Infinite);

        public bool WaitOne(int millisecondsTimeout)
        {
            try
            {
                _owned = _mutex.WaitOne(millisecondsTimeout);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing it; the mutex is ours now.
                _owned = true;
            }
            return _owned;
        }

        public void ReleaseMutex()
        {
            // Callers release in finally blocks, also after a wait that timed out.
            if (!_owned) return;
            _owned = false;
            _mutex.ReleaseMutex();
        }

        public void Dispose()
        {
            _mutex.Dispose();
        }
    }
}
