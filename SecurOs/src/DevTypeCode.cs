namespace SecurOs
{
    /// <summary>
    /// Device type codes for commands and events. Several names share a value, so a switch can list
    /// only one name per value, or it will not compile.
    /// </summary>
    public static class DevTypeCode
    {
        /// <summary>
        /// Negative codes are used for the network and for control areas.
        /// </summary>
        public const int Net = -1;
        public const int ControlArea = -2;
        public const int System = 0;
        public const int User = 0;
        /// <summary>
        /// System, User and Driver are all 0, so ControlDevice treats any of them as a driver
        /// command.
        /// </summary>
        public const int Driver = 0;
        public const int Camera = 1;
        public const int MotionCamera = 2;
        public const int Door = 3;
        public const int Gate = 4;
        public const int ControlUnit = 5;
        public const int AlarmInput = 6;
        /// <summary>
        /// AlarmInput and AlarmZone are both 6; likewise Plan and Map are both 11, and Part and
        /// Perimeter are both 13.
        /// </summary>
        public const int AlarmZone = 6;

        //Детектор (зона пожарной сигнализации)
        public const int DetMet = 7;

        //Пожарный шлейф
        public const int FireLoop = 8;

        //Тревожная кнопка
        public const int Key = 9;

        public const int Out = 10;
        public const int Plan = 11;
        public const int Map = 11;

        //Интегрированная охранно-пожарная зона
        public const int Zone = 12;

        //Охраняемый раздел
        public const int Part = 13;

        //периметр
        public const int Perimeter = 13;

        public const int AdrSmoke = 14; //Оптико-электронный извещатель дыма адресный
        public const int AdrHeat = 15; //Тепловой адресный пожарный извещатель
        public const int AdrFireKey = 16; //Адресная пожарная кнопка в адресном пожарном шлейфе
        public const int AdrSubZone = 17; //Оптико-электронный, тепловой извещатель дыма адресный

        //Группа пожарных устройств
        public const int FireGroup = 18;

        //считыватели
        public const int Reader = 19;

        //клавиатура
        public const int Keyboard = 20;

        public const int AllTimeAlarmZone = 21;
        public const int Turnstation = 22;
        public const int MonitorModule = 23; //Монитор системы (тревожное сообщение)
        public const int ControlModule = 24;
        public const int Gateway = 25;
        public const int Server = 26;
        public const int PartsGroup = 27; //Группа разделов
        public const int ElsysMBNet = 28; //SchneiderElectric
        public const int Oper = 29;
        public const int PanelUser = 30;
        public const int LocalPart = 31;
        public const int AddressDevice = 32;
        public const int RROP = 33; //Оперативный журнал
        public const int GlobalPart = 34; //Глобальный раздел
        public const int BRoute = 35; //Маршрут
        public const int BCheckpoint = 36; //Контрольный пункт маршрута
        public const int Virtual1 = 37;
        public const int Virtual2 = 38;
        public const int Virtual3 = 39;
        public const int ElsysMBESubNet = 40; //M-Bus SubNetwork
        public const int ElsysMBEDevice = 41; //M-Bus Device
        public const int ComPort = 42; //Com Port
        public const int Group = 43;
        public const int CUEsa = 44; //(Programmed control unit, Esa)Программируемый контроллер, Есать
        public const int CUMesa = 45; //(Programmed control unit, Mesa)Программируемый контроллер, Месать
        public const int Script = 46;
        public const int OPSGroup = 47;
        public const int Lamp = 48; //Свет
        /// <summary>
        /// Extension on int, which requires this class to stay static. Only doors, turnstiles and
        /// gates count as pass points.
        /// </summary>
        public static bool IsPassPoint(this int devTypeCode)
        {
            switch (devTypeCode)
            {
                case Door:
                case Turnstation:
                case Gate:
                    return true;
                default:
                    return false;
            }
        }
    }
}
