using System;

namespace SecurOs.Messages
{
    /// <summary>
    /// Event data carried from a device to the messenger. Image and Data are filled in after
    /// construction.
    /// </summary>
    internal class DeviceMessageInfo
    {
        /// <summary>
        /// Текст сообщения
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Код типа сообщения
        /// </summary>
        public int MessageCode { get; }

        /// <summary>
        /// Код типа устройства
        /// </summary>
        public int DevTypeCode { get; }

        /// <summary>
        /// Изображение к сообщению
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// Время события
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Вид сообщения
        /// </summary>
        public DeviceMessageKind Kind { get; }

        /// <summary>
        /// Данные по сообщению
        /// </summary>
        public string Data { get; set; } = string.Empty;

        public DeviceMessageInfo(int deviceTypeCode, int messageCode, string text, DeviceMessageKind kind)
        {
            DevTypeCode = deviceTypeCode;
            MessageCode = messageCode;
            Text = text;
            Kind = kind;
        }

        /// <summary>
        /// Метод копирования деталей сообщения в строку
        /// </summary>
        /// <param name="deviceName">Имя устройства</param>
        /// <returns>Состоящая из деталей строка</returns>
        public string ToString(string deviceName)
        {
            var text = Text;
            // "%nb" in the text is replaced with Data only when Data is not empty. A null Text
            // throws here.
            if (!string.IsNullOrEmpty(Data) && text.Contains("%nb"))
            {
                text = text.Replace("%nb", Data);
            }

            // Time is formatted with the current culture.
            return Time + " " + deviceName + " " + text;
        }
    }
}
