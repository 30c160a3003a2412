using SecurOs.Messages.Messages.Commands;

namespace SecurOs.Messages.Messages.Commands
{
	/// <summary>
	/// Кодировки видео драйвера
	/// </summary>
	public enum CodecType
	{
		/// <summary>
		/// Кодировка netvideopicture
		/// </summary>
		NetVideoPicture,
		/// <summary>
		/// Кодировка jpeg
		/// </summary>
		Jpeg,
		/// <summary>
		/// Кодировка Hikvision
		/// </summary>
		Hikvision,
		/// <summary>
		/// Кодировка Mpeg4
		/// </summary>
		Mpeg4,
		/// <summary>
		/// Кодировка H264
		/// </summary>
		H264,
		/// <summary>
		/// Кодировка H265
		/// </summary>
		H265
	}

	/// <summary>
	/// Доступные команды
	/// </summary>
	public enum CommandsType
	{
		/// <summary>
		/// Отобразить окно камеры
		/// </summary>
		ViewWindowVideo,
		/// <summary>
		/// Отобразить окно архива
		/// </summary>
		ViewWindowArhiveVideo,
		/// <summary>
		/// Передвинуть PTZ камеру к ключу
		/// </summary>
		GoToPresetPtzControl,
		/// <summary>
		/// Подключиться к сервису
		/// </summary>
		Connect,
		/// <summary>
		/// Получить информацию от сервиса
		/// </summary>
		RegistratorInfo,
		/// <summary>
		/// Отправить запрос на подключение
		/// </summary>
		GetRegistratorInfo,
		/// <summary>
		/// Создать список RTP-сессий
		/// </summary>
		CreateRtpProfile,
		/// <summary>
		/// Ответ на команду
		/// </summary>
		ResponseCommand,
		/// <summary>
		/// Проверка авторизации пользователя
		/// </summary>
		IsUserAuthorized,
		/// <summary>
		/// Данные о пользователе
		/// </summary>
		UserInfo,
		/// <summary>
		/// Детектор движения
		/// </summary>
		MoutionDetect,
		/// <summary>
		/// Подписаться на получение событий с детекторов
		/// </summary>
		SubscribeDetectEvents,
		/// <summary>
		/// Отписаться от получения событий с детекторов
		/// </summary>
		UnsubscribeDetectEvents,
		/// <summary>
		/// Запросить время сервера
		/// </summary>
		GetServerDateTime,
		/// <summary>
		/// Время сервера
		/// </summary>
		ServerDateTime,
		/// <summary>
		/// Завершение драйвера
		/// </summary>
		ExitDriver,
		/// <summary>
		/// Сообщение о начале записи камеры в архив
		/// </summary>
		OnOfWriteArhive,
		/// <summary>
		/// Установка времени камеры
		/// </summary>
		SetDateTime,
		/// <summary>
		/// Закрытие окна камеры
		/// </summary>
		CloseViewVideoWindow,
		/// <summary>
		/// Закрытие окна архива
		/// </summary>
		CloseViewWindowArhiveVideo,
		/// <summary>
		/// Закрывается окно лайв режима
		/// </summary>
		LiveWindowCloseInfo,
		/// <summary>
		/// Закрывается окно архива
		/// </summary>
		ArchiveWindowCloseInfo,
		/// <summary>
		/// Закрывается тревожное окно
		/// </summary>
		AlarmWindowCloseInfo,
		/// <summary>
		/// Скрыть окно драйвера с видео
		/// </summary>
		HideVideoWindow,
		/// <summary>
		/// Отобразить окно драйвера с видео
		/// </summary>
		ShowVideoWindow,
		/// <summary>
		/// Запросить архивное видео с указанной даты
		/// </summary>
		SetArchiveVideoDateTime,
		/// <summary>
		/// Окно всегда видеть по умолчанию
		/// </summary>
		SetWindowsTopMost,
		/// <summary>
		/// Member values are implicit and follow declaration order, so inserting or removing a
		/// member shifts the value of every member after it.
		/// </summary>
		SetAspectRatio,
		/// <summary>
		/// Команда для расознавания номера автомобиля на записанном кадре
		/// </summary>
		RecognizeNumber,
		/// <summary>
		/// Members without summaries are still numbered by position.
		/// </summary>
		ChangeRecognizeTokenState,
		RecognizeServiceState,
		RecognizeTokenInfo,
		CoordinatesLiveWindow,
		CameraConnectionInfo,
		Disconnect,
		SetPolyscreenSettings,
		ApplyPolyscreenSettings,
		TamperingDetection,
		FaceDetection,
		AudioDetection,
		PassingDetection,
		EnteringDetection,
		ExitingDetection,
		AppearingDetection,
		DisappearingDetection,
		PacketLostDetection,
		HighDensityDetection,
		Alarm1InputDetection,
		Alarm2InputDetection,
		Alarm3InputDetection,
		Alarm4InputDetection,
		ExecuteUserAction,
		/// <summary>
		/// Запрос записанных интервалов камеры (AXXON)
		/// </summary>
		SetArchiveIntervals,
		/// <summary>
		/// Отправка записанных интервалов камеры
		/// </summary>
		GetArchiveIntervals,
		/// <summary>
		/// Перезапросить видео
		/// </summary>
		RestartVideo,
		/// <summary>
		/// Возобновление архивного видео
		/// </summary>
		PlayArchiveVideo,
		/// <summary>
		/// Рестарт архивного видео
		/// </summary>
		RestartArchiveVideo,
		/// <summary>
		/// The factory in CommandsHelper switches on these members; one without a case there is
		/// not constructible from the wire.
		/// </summary>
		QueryRestartVideo,
		QueryRestartArchiveVideo,
		ShowDriverWindows,
		CheckConnectionState,
		RegistratorConnectionState,
		AnalyticDetector,
		CloseAllDriverWindows,
		ExecutePtzCommand,
		ClosePtzSession,
		SetSignalLostMsg,
		LiveMode
	}

	/// <summary>
	/// Тип сообщения: команда или ответ на неё
	/// </summary>
	public enum MsgTypeAnswer
	{
		/// <summary>
		/// Обычная команда
		/// </summary>
		IsCommand,
		/// <summary>
		/// Команда, на которую ждут ответ
		/// </summary>
		IsAnswer
	}

	/// <summary>
	/// Тип видеопотока
	/// </summary>
	public enum StreamType
	{
		Live,
		Archive
	}

	/// <summary>
	/// Список статусов библиотеки
	/// </summary>
	public enum ConnectionState
	{
		/// <summary>
		/// Connecting is 0, so it is what an unreadable state turns into.
		/// </summary>
		Connecting,
		ConnectionError,
		ConnectionErrorLogin,
		Connected,
		ConnectionLose,
		Disconnecting,
		Disconnected
	}

	/// <summary>
	/// Values are explicit. Codes 0x1D to 0xFC are unassigned, and the final three are pinned near
	/// the top of the byte range.
	/// </summary>
	public enum DriverEventTag
	{
		/// <summary>
		/// Value 0 is also what an unreadable CameraState turns into.
		/// </summary>
		WriterStart = 0x00,
		VideoStart = 0x01,
		VideoFinal = 0x02,
		VideoDetect = 0x03,
		VideoAlarm = 0x04,
		VideoOff = 0x05,
		VideoOn = 0x06,
		AudioStart = 0x07,
		AudioFinal = 0x08,
		InputOn = 0x09,
		InputOff = 0x0A,
		OutputOn = 0x0B,
		OutputOff = 0x0C,
		ChangeTime = 0x0D,
		SchedulerEvent = 0x0E,
		/// <summary>
		/// From here to Alarm4InputDetection the names match CommandsType members, but the numeric
		/// values differ; convert between the two by name, not by number.
		/// </summary>
		TamperingDetection = 0x0F,
		FaceDetection = 0x10,
		AudioDetection = 0x11,
		PassingDetection = 0x12,
		EnteringDetection = 0x13,
		ExitingDetection = 0x14,
		AppearingDetection = 0x15,
		DisappearingDetection = 0x16,
		PacketLostDetection = 0x17,
		HighDensityDetection = 0x18,
		Alarm1InputDetection = 0x19,
		Alarm2InputDetection = 0x1A,
		Alarm3InputDetection = 0x1B,
		Alarm4InputDetection = 0x1C,
		/// <summary>
		/// 0xFD, 0xFE and 0xFF must stay fixed, since the other values are positioned relative to
		/// them.
		/// </summary>
		InvalidEvent = 0xFD,
		AbnormalWriterFinal = 0xFE,
		WriterFinal = 0xFF
	}

	/// <summary>
	/// Типы поддерживаемых видео драйверов
	/// </summary>
	public enum DriverType
	{
		/// <summary>
		/// Тип драйвера не указан
		/// </summary>
		Unknown,
		/// <summary>
		/// Драйвер типа Domination
		/// </summary>
		Domination,
		/// <summary>
		/// Драйвер типа AxxonNext
		/// </summary>
		AxxonNext,
		/// <summary>
		/// Драйвер типа Trassir
		/// </summary>
		Trassir,
		/// <summary>
		/// Драйвер типа Intellect
		/// </summary>
		Intellect,
		/// <summary>
		/// Драйвер типа VideoNovaB
		/// </summary>
		VideoNovaB,
		/// <summary>
		/// Драйвер типа Avigilon
		/// </summary>
		Avigilon,
		/// <summary>
		/// Драйвер типа MSA
		/// </summary>
		Msa,
		/// <summary>
		/// Драйвер типа VideoNova
		/// </summary>
		VideoNova,
		/// <summary>
		/// Драйвер Onvif
		/// </summary>
		Onvif,
		/// <summary>
		/// Драйвер SecurOs
		/// </summary>
		SecurOs
	}

	/// <summary>
	/// Типы передачи сообщений
	/// </summary>
	public enum MessageCommandType
	{
		/// <summary>
		/// Однонаправленная передача сообщений
		/// </summary>
		NoResponse,
		/// <summary>
		/// Двусторонняя передача сообщений
		/// </summary>
		NeedResponse
	}
}
