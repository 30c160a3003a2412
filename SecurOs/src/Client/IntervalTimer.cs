using System;
using System.Threading;

namespace SecurOs.Client
{
    /// <summary>
    /// Таймер с однократным (или с учетом переопределения - многократным) срабатываением на заданное время, не блокирует инициировавший его поток
    /// По срабатыванию вызывает заданный делегат обратного вызова
    /// Не использовать совместно с PeriodicTimer одного класса!!
    /// </summary>
    internal class IntervalTimer : IDisposable
    {
        // Глобальная инициализация максимального значения таймера при создании обьекта класса
        private static int MAX_PERIOD = int.MaxValue - 1;
        
        /// <summary>
        /// Null whenever the timer is not running; Start depends on this to detect a second start.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Counts each Start and ChangeInterval, so that the callback stops only a timer that was
        /// not set again while its delegate ran.
        /// </summary>
        private int _generation;

        // Делегат для срабатывания таймера
        internal delegate void OnTime();
        private OnTime _onTime;

        /// <summary>
        /// The delegate runs on a thread-pool thread, not on the thread that started the timer.
        /// </summary>
        public IntervalTimer(OnTime onTimeDelegate)
        {
            _onTime = onTimeDelegate;
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Запускает таймер
        /// </summary>
        /// <param name="interval">Интервал, через который должно сработать событие таймера в мсек.</param>
        public void Start(int interval)
        {
            if (_timer != null)
            {
                // Start cannot be called again until Stop runs or the callback finishes.
                throw new Exception("Timer already running");
            }
            // The period is close to int.MaxValue ms, so after the first firing the next one comes
            // about 24.8 days later, and the callback stops the timer before that.
            _generation++;
            _timer = new Timer(TimerCallBack, null, interval, MAX_PERIOD);
            IsRunning = true;
        }

        /// <summary>
        /// Перезапускает таймер с новым значением интервала срабатывания, если таймер уже запущен.
        /// </summary>
        /// <param name="interval">Новый интервал, через который должно сработать событие таймера в мсек.</param>
        public void ChangeInterval(int interval)
        {
            // Does nothing when the timer is stopped; it changes the delay but never starts a
            // timer.
            _generation++;
            _timer?.Change(interval, MAX_PERIOD);
        }

        private void TimerCallBack(object obj)
        {
            var generation = _generation;
            try
            {
                _onTime?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException, LoggerMsgLevel.Release);
            }
            finally
            {
                // Always stops after a single firing, even when the delegate throws, so the timer
                // is one-shot unless it is started again or changed meanwhile.
                if (generation == _generation)
                    Stop();
            }

        }

        /// <summary>
        /// Останавливает таймер
        /// </summary>
        public void Stop()
        {
            //исключения здесь перехватываются только для того , чтобы логгер не записывал исключения в лог!
            try
            {
                IsRunning = false;

                if (_timer != null)
                {
                    // The field is cleared before Dispose so that a Stop running at the same time
                    // does not dispose it twice.
                    var tempTimer = _timer;
                    _timer = null;
                    tempTimer.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            Stop();
            // Dropped so that a callback already in flight finds no delegate to call.
            _onTime = null;
        }
    }
}
