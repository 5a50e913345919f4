using System;
using System.Threading.Tasks;

namespace MagnuM.Services.DataTransfering
{
    /// <summary>
    /// A string-message link to the server. SendMessage returns nothing; incoming messages arrive
    /// only through the MessageRecived event. ConnectAsync is awaited, while Disconnect is
    /// synchronous.
    /// </summary>
    public interface IDataTransferService
    {
        /// <summary>
        /// Признак подключения к серверу
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Подключиться к серверу
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        Task ConnectAsync(string hostName, int port);

        /// <summary>
        /// Разорвать соединение с сервером
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Переподключиться к серверу
        /// </summary>
        /// <returns></returns>
        Task ReconnectAsync();

        /// <summary>
        /// Отправить сообщение на сервер
        /// </summary>
        /// <param name="message"></param>
        void SendMessage(string message);

        /// <summary>
        /// Начать прослушку сервера (запуск листнера)
        /// </summary>
        void StartListen();

        /// <summary>
        /// Остановить прослушку сервера (остановка листнера)
        /// </summary>
        void StopListen();

        /// <summary>
        /// Событие получения нового сообщения от сервера
        /// </summary>
        event Action<string> MessageRecived;
    }
}
