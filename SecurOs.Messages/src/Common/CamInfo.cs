using System;
using SecurOsModels;

namespace SecurOs.Messages.Common
{
	/// <summary>
	/// Класс описания камеры 
	/// </summary>
	[Serializable]
	public class CamInfo
	{
		/// <summary>
		/// Название камеры на сервере
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Номер камеры на сервере
		/// </summary>
		public int Input { get; set; }
		/// <summary>
		/// Камера подключена к серверу записи
		/// </summary>
		public bool Connected { get; set; }
		/// <summary>
		/// Камера активна на сервере записи
		/// </summary>
		public bool Enabled { get; set; }
		/// <summary>
		/// Камера поддерживает PTZ
		/// </summary>
		public bool IsPtz { get; set; }
		/// <summary>
		/// Состояние камеры на сервере записи
		/// </summary>
		public CameraState State { get; set; }
		/// <summary>
		/// Идентификатор телеметрии камеры
		/// </summary>
		public string TelemetryId { get; set; }

		/// <summary>
		/// Default: empty name and input 0, with Connected, Enabled and IsPtz all false.
		/// </summary>
		public CamInfo() : this(string.Empty, 0) { }

		public CamInfo(string name, int input)
		{
			Name = name;
			Input = input;
		}
	}
}
