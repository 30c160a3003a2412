using SecurOsGuiHost.Config.Models;
using SecurOsModels;
using SecurOsModels.ConfigModels;
using System.Threading;

namespace SecurOsGuiHost.Config
{
    /// <summary>
    /// Прокси класса для обращения методам сдк
    /// </summary>
    public interface IClientProxySdk
    {
        /// <summary>
        /// Получение информации о регистраторе
        /// </summary>
        /// <param name="dvrModel">Модель регистратора</param>        
        /// <param name="token">Токен</param>
        /// <returns></returns>
        DvrConnectionInfo  GetRegistratorInfo(DvrModel dvrModel, CancellationToken token);

        /// <summary>
        /// Получение конфигурации драйвера
        /// </summary>
        /// <param name="token">Токен отмены</param>
        /// <param name="local">true - локальная, false - глобальная</param>
        /// <returns></returns>
        ConfigInfoModel GetConfig(CancellationToken token, bool local);

        /// <summary>
        /// Сохранение конфигурации в драйвере
        /// </summary>
        /// <param name="model">Модель конфигурации</param>
        /// <param name="token">Токен отмены операции</param>
        /// <returns>Модель сохраненной конфигурации</returns>
        ConfigInfoModel SaveConfig(ConfigInfoModel model, CancellationToken token);

        /// <summary>
        /// Отпрвка сообщения из драйвера в СБ
        /// </summary>
        /// <param name="msg"></param>
        void SendMessage(SecurOsModels.Message msg);

        /// <summary>
        /// Выполнение ptz-команды
        /// </summary>
        /// <param name="cmd">Код ptz-команды</param>
        /// <param name="speed">Скорость ptz-команды</param>
        /// <param name="camera">Камера на которой выполняется команда</param>
        /// <returns>true – команда выполняется, false – ошибка</returns>
        bool PtzExecuteCommand(PtzCommand cmd, int speed, GuiCamInfo camera);

        /// <summary>
        /// Вызов пред-сета камеры
        /// </summary>
        /// <param name="preset">Идентификатор пред-сета</param>
        /// <param name="camera">Камера на которой вызывается пред-сет</param>
        /// <returns></returns>
        bool PtzCallPreset(int preset, GuiCamInfo camera);

        /// <summary>
        /// Declared directly rather than through IDisposable, so a using block will not accept an
        /// IClientProxySdk and callers must call Dispose explicitly.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Unlike GetRegistratorInfo, which takes a DvrModel, this takes the recognition server's
        /// raw host and port, with the cancellation token last.
        /// </summary>
        RecognizeServerInfo GetRecognizeSererInfo(string host, int port, CancellationToken cancellationToken);
    }  
}
