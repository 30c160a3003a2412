using System;
using System.Threading;

namespace SecurOs.Client
{
    /// <summary>
    /// Таймер с однократным (или с учетом переопределения - многократным) срабатываением на заданное время, не блокирует инициировавший его поток
    /// По срабатыванию вызывает заданный делегат обратного вызова
    /// Не использовать совместно с PeriodicTimer одного класса!!
    /// Имеет потоко-безопасное переопределение пераметров таймера и отдельный параметр state
    /// </summary>
    class IntervalTimerExtand : IDisposable
    {
        // Глобальная инициализация максимального значения таймера при создании объекта класса
        private static int MAX_PERIOD = int.MaxValue - 1;

        /// <summary>
        /// Guards _timer, State and IsRunning between callers and the timer thread.
        /// </summary>
        private readonly object _syncObject = new object();

        private Timer _timer;

        /// <summary>
        /// Counts each start and interval change, so that the callback stops only a timer that was
        /// not set again while its delegate ran.
        /// </summary>
        private int _generation;

        // Делегат для срабатывания таймера
        internal delegate void OnTime(object obj);
        private OnTime _onTime;

        public object State { get; private set; }

        public IntervalTimerExtand(OnTime onTimeDelegate)
        {
            _onTime = onTimeDelegate;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Запускает таймер
        /// </summary>
        /// <param name="interval">Интервал, через который должно сработать событие таймера в мсек.</param>
        public void Start(int interval, object state)
        {
            lock (_syncObject)
            {
                StartInternal(interval, state);
            }
        }

        private void StartInternal(int interval, object state)
        {
            if (_timer != null)
            {
                throw new Exception("Timer already running");
            }
            // State is set before the timer is created so the first firing sees the new value.
            State = state;
            _generation++;
            _timer = new Timer(TimerCallBack, null, interval, MAX_PERIOD);
            IsRunning = true;
        }

        /// <summary>
        /// Перезапускает таймер с новым значением интервала срабатывания, если таймер уже запущен.
        /// </summary>
        /// <param name="interval">Новый интервал, через который должно сработать событие таймера в мсек.</param>
        /// <param name="state">Новое состояние.</param>
        public void ChangeInterval(int interval, object state)
        {
            lock (_syncObject)
            {
                // If the timer is stopped it is started again, which differs from
                // IntervalTimer.ChangeInterval.
                if (IsRunning)
                {
                    State = state;
                    _generation++;
                    _timer?.Change(interval, MAX_PERIOD);
                }
                else
                {
                    StartInternal(interval, state);
                }
            }
        }

        private void TimerCallBack(object obj)
        {
            var generation = _generation;
            try
            {
                // State is read at firing time, so a ChangeInterval call just before the firing
                // replaces it.
                _onTime?.Invoke(State);
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
            finally
            {
                // The one-shot rule is the same as in IntervalTimer: the timer stops after every
                // firing, unless it was started again or changed meanwhile.
                lock (_syncObject)
                {
                    if (generation == _generation)
                        Stop();
                }
            }
        }


        /// <summary>
        /// Останавливает таймер
        /// </summary>
        public void Stop(bool withCallback = false)
        {
            //исключения здесь перехватываются только для того , чтобы логгер не записывал исключения в лог!
            try
            {
                lock (_syncObject)
                {
                    IsRunning = false;

                    if (_timer != null)
                    {
                        var tempTimer = _timer;
                        _timer = null;
                        tempTimer.Dispose();
                    }
                }
                // The delegate runs outside the lock, so it may call Start or ChangeInterval
                // without deadlocking.
                if (withCallback)
                {
                    _onTime?.Invoke(State);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Stop();
            // After Dispose, neither the callback nor Stop(true) invokes anything.
            _onTime = null;
        }
    }
}
