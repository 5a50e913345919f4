/*
 * Keeps a TCP connection to one host and exchanges newline-terminated text messages over it.
 * ConnectAsync opens the socket and starts a repeating 50 ms timer. On each tick, Listen drains
 * all available bytes, splits them on newlines and raises MessageRecived once per complete line,
 * carrying any trailing partial line over to the next tick. SendMessage writes on the caller's
 * thread. Host and port are kept so ReconnectAsync can close and reopen the same endpoint.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MagnuM.Services.DataTransfering
{
    public class DataTransferService : IDataTransferService
    {
        TcpClient _client;
        NetworkStream _networkStream;
        /// <summary>
        /// The read buffer is also the lock object, so overlapping timer ticks read the stream one
        /// at a time.
        /// </summary>
        readonly byte[] _readBuff = new byte[1024];
        string _incompleteMessage = string.Empty;

        System.Timers.Timer _listenTimer;

        string _hostName;
        int _port;

        public event Action<string> MessageRecived;

        public bool Connected => _client != null && _client.Connected;

        public async Task ConnectAsync(string hostName, int port)
        {
            // An already connected client is kept, and a new one is created only otherwise.
            if (Connected) return;
            _client = new TcpClient();
            // Leftover text from an earlier connection is cleared so it cannot prefix the new
            // stream.
            _incompleteMessage = string.Empty;

            _port = port;
            _hostName = hostName;

            try
            {
                await _client.ConnectAsync(hostName, port);
            }
            catch (NullReferenceException nullRefException)
            {
                throw new ObjectDisposedException("TcpClient had allready disposed", nullRefException);
            }
            _networkStream = _client.GetStream();
            if (_client.Connected)
                StartListen();
        }

        public void Disconnect()
        {
            StopListen();
            _networkStream?.Close();
            _client?.Close();
            _networkStream?.Dispose();
            _client?.Dispose();
        }

        public Task ReconnectAsync()
        {
            Disconnect();
            return ConnectAsync(_hostName, _port);
        }

        public void SendMessage(string message)
        {
            // When not connected, the message is dropped silently.
            if (!Connected || !_networkStream.CanWrite) return;
            // The newline ends the message, matching the framing that Listen splits on.
            message += "\n";
            var messageBuffer = Encoding.UTF8.GetBytes(message);
            _networkStream.Write(messageBuffer, 0, messageBuffer.Length);
            _networkStream.Flush();
        }

        public void StartListen()
        {
            // A second call does nothing while a timer exists, so only one polling timer runs.
            if (_listenTimer != null) return;
            _listenTimer = new System.Timers.Timer(50);
            _listenTimer.AutoReset = true;
            _listenTimer.Elapsed += Listen;
            _listenTimer.Start();
        }

        public void StopListen()
        {
            if (_listenTimer == null) return;
            _listenTimer.Stop();
            _listenTimer.Elapsed -= Listen;
            _listenTimer.Dispose();
            // Clearing the field lets a later StartListen create a fresh timer.
            _listenTimer = null;
        }

        private static readonly string[] SEPARATORS = { "\n" };

        private void Listen(object sender, System.Timers.ElapsedEventArgs e)
        {
            lock (_readBuff)
            {
                if (!Connected||!_networkStream.DataAvailable) return;
                var messageBuilder = new StringBuilder();
                var bytes = 0;
                do
                {
                    bytes = _networkStream.Read(_readBuff, 0, _readBuff.Length);
                    messageBuilder.Append(Encoding.ASCII.GetString(_readBuff, 0, bytes));
                } while (_networkStream.DataAvailable);
                var message = _incompleteMessage + messageBuilder.ToString();
                // "ab\ncd" gives the complete part "ab\n" and leftover "cd". With no newline,
                // LastIndexOf returns -1 and the whole text stays leftover.
                _incompleteMessage = message.Substring(message.LastIndexOf('\n') + 1);
                if (message.Contains("\n")){
                    // RemoveEmptyEntries drops blank lines, so "a\n\nb\n" yields "a" and "b".
                    var messages = message.Remove(message.Length - _incompleteMessage.Length).Split(SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var mess in messages)
                    {
                        // Handlers run on the timer's thread-pool thread while the lock is held,
                        // and every "Z:" is removed from each line first.
                        MessageRecived?.Invoke(mess.Replace("Z:","").Replace("\n",""));
                    }

                }
            }
        }
    }
}
