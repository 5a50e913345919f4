// Stands in for the car-alarm unit's server (TCP): the app's handshake, each car's state, and the echoes of its commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MagnuM.Servers
{
    public class CarServer : IDisposable
    {
        // The initial key parts, as in the app's SystemProtocol.
        const string FirstKeyPart = "123456", SecondKeyPart = "7890A", ThirdKeyPart = "BCDEF";

        // CMD=nn: the STATE flags it sets and clears (I and O flags take two letters).
        static readonly Dictionary<string, (string Set, string Clear)> Commands = new Dictionary<string, (string, string)>
        {
            ["01"] = ("F", "f"),
            ["02"] = ("", "F f S B"),    // Unforce, ServiceModeOff and UnblockEngine share this code
            ["03"] = ("S", ""),
            ["05"] = ("P", ""),
            ["06"] = ("", "P"),
            ["07"] = ("A", ""),
            ["08"] = ("", "A"),
            ["09"] = ("B", ""),
            ["12"] = ("IB", ""),
            ["13"] = ("O1", ""),
            ["14"] = ("", "O1"),
            ["16"] = ("O2", ""),
            ["17"] = ("", "O2"),
            ["20"] = ("d", "D"),
            ["21"] = ("", "d D"),
            ["25"] = ("", "f"),
            ["26"] = ("", "d D"),
            ["27"] = ("O3", ""),
            ["28"] = ("", "O3"),
            ["30"] = ("OP", ""),
            ["31"] = ("", "OP"),
        };

        // Each car's latest engine start: an earlier start's delay must not run a later one.
        static readonly ConcurrentDictionary<Car, int> Starts = new ConcurrentDictionary<Car, int>();

        static readonly Regex SettingNames = new Regex("^(SENSORS|SENSLEVS|SENS_.*|DISTANCE|NOTIFICAT_.*|ALERT_.*|ENGTIME|AUTOSTART[123]|RASPSTART)$");

        readonly CarsFile _file;
        readonly TcpListener _listener;
        readonly ConcurrentDictionary<string, string> _registrations = new ConcurrentDictionary<string, string>();

        CarServer(CarsFile file, TcpListener listener)
        {
            _file = file;
            _listener = listener;
        }

        public static CarServer Start(CarsFile file, int port = 8082)
        {
            var server = new CarServer(file, new TcpListener(IPAddress.Loopback, port));
            server._listener.Start();
            _ = server.AcceptAsync();
            Console.WriteLine($"car server: 127.0.0.1:{port}, {file.Cars.Count} cars");
            return server;
        }

        public void Stop() => _listener.Stop();

        public void Dispose() => Stop();

        async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string x = RandomText(5);
                try
                {
                    Send(stream, FirstKeyPart + SecondKeyPart + ThirdKeyPart, "RDY=" + x);
                    string key = FirstKeyPart + SecondKeyPart + Pad(x, 5);
                    string id = await ReadAsync(reader, key);
                    string idKey = Regex.Match(id, ";IMEI:([^;]*)").Groups[1].Value + "/" + Regex.Match(id, "STARTID:([^;]*)").Groups[1].Value;
                    bool registered = _registrations.TryGetValue(idKey, out string reg);
                    if (!registered)
                    {
                        _registrations[idKey] = reg = RandomText(5);
                    }
                    Send(stream, key, registered ? new[] { "CONNECT" } : new[] { "REGISTER=" + reg, "CONNECT" });

                    key = FirstKeyPart + Pad(reg, 5) + Pad(x, 5);
                    string pin = Parse(await ReadAsync(reader, key)).Value;
                    string imei = Parse(await ReadAsync(reader, key)).Value;
                    Car car = _file.Cars.FirstOrDefault(c => c.Imei == imei);
                    if (car == null)
                    {
                        Send(stream, null, "NOCLIENT");
                        await reader.ReadToEndAsync();
                        return;
                    }
                    key = Pad(car.SecretKey, 6) + Pad(reg, 5) + Pad(x, 5);
                    await Task.Delay(100);    // the app takes this key just after sending IMEI
                    if (car.Pin != pin)
                    {
                        Send(stream, key, "WRONGCODE");
                        await reader.ReadToEndAsync();
                        return;
                    }
                    lock (car)
                    {
                        Send(stream, key, Login(car));
                    }
                    while (true)
                    {
                        var (name, value) = Parse(await ReadAsync(reader, key));
                        lock (car)
                        {
                            Apply(stream, key, car, name, value);
                        }
                    }
                }
                catch (IOException)
                {
                }
                finally
                {
                    Console.WriteLine("car: connection closed");
                }
            }
        }

        static void Apply(NetworkStream stream, string key, Car car, string name, string value)
        {
            if (name == "PING")
            {
                Send(stream, null, "PONG");
            }
            else if (name == "CMD")
            {
                var flags = Flags(car.State);
                int fail = value == "20" ? StartFail(flags) : 0;
                if (Commands.TryGetValue(value, out var change))
                {
                    flags = flags.Except(change.Clear.Split(' ')).Union(change.Set.Split(' ')).Where(f => f != "").ToList();
                }
                else if (value == "10" && flags.Contains("R"))
                {
                    flags = flags.Except(new[] { "R", "F", "f" }).ToList();    // unlocking in turbo-timer mode disarms
                }
                else if (value == "11" && flags.Contains("r"))
                {
                    flags.Add("F");    // locking in ignition-support mode arms
                }
                car.State = string.Concat(flags);
                Send(stream, key, "STATE=" + car.State);
                if (value == "20")
                {
                    _ = StartedAsync(stream, key, car, fail, Starts.AddOrUpdate(car, 1, (_, n) => n + 1));
                }
            }
            else if (Regex.IsMatch(name, "^PHONE[0-9]?$"))
            {
                if (name == "PHONE")
                {
                    car.Phone = value;
                }
                else
                {
                    car.Phones[name[5] - '0'] = value;
                }
                Send(stream, key, name + "=" + value);
            }
            else if (SettingNames.IsMatch(name))
            {
                car.Settings[name] = value;
                Send(stream, key, name + "=" + value);
            }
        }

        // The engine runs a moment after it starts, unless stopped meanwhile or the start fails (STARTFAIL with the reason, then stopped).
        static async Task StartedAsync(NetworkStream stream, string key, Car car, int fail, int start)
        {
            await Task.Delay(3000);
            lock (car)
            {
                if (car.State.Contains('d') && Starts[car] == start)
                {
                    car.State = car.State.Replace("d", fail == 0 ? "D" : "");
                    Send(stream, key, fail == 0 ? new[] { "STATE=" + car.State } : new[] { "STARTFAIL=" + fail, "STATE=" + car.State });
                }
            }
        }

        // Why the unit can't start the engine (the codes of STARTFAIL), 0 when it can.
        static int StartFail(List<string> flags)
        {
            var reasons = new[] { ("S", 2), ("B", 8), ("ID", 4), ("IP", 5), ("IH", 6), ("IB", 7) };
            return !flags.Contains("F") ? 1 : reasons.Where(r => flags.Contains(r.Item1)).Select(r => r.Item2).FirstOrDefault();
        }

        static string[] Login(Car car)
        {
            while (car.Phones.Count < 10)
            {
                car.Phones.Add("");
            }
            var messages = new List<string>
            {
                "MODEL=" + car.Model, "CLIENT", "STATE=" + car.State, "BALANCE=" + Number(car.Balance), "CRNCY=" + car.Currency,
                "V_OUT=" + Number(car.Volts), "T_OUT=" + Number(car.EngineTemp), "T_IN=" + Number(car.CabinTemp), "FUEL=" + car.Fuel,
                "GSM_RSSI=" + car.GsmRssi, "GPS_SATS=" + car.GpsSats, "TPING=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                "PHONE=" + car.Phone, "AVFUNCT=" + car.AvFunct
            };
            if (car.Latitude != 0 || car.Longitude != 0)
            {
                messages.Add("GPS=" + Number(car.Latitude) + "," + Number(car.Longitude));
            }
            messages.AddRange(car.Phones.Select((p, i) => $"PHONE{i}={p}"));
            messages.AddRange(car.Settings.Select(s => s.Key + "=" + s.Value));
            return messages.ToArray();
        }

        static List<string> Flags(string state)
        {
            var flags = new List<string>();
            for (int i = 0; i < state.Length; i++)
            {
                flags.Add(state[i] == 'I' || state[i] == 'O' ? state.Substring(i++, 2) : state[i].ToString());
            }
            return flags;
        }

        static (string Name, string Value) Parse(string text)
        {
            var match = Regex.Match(text, "^([_a-zA-Z0-9]+)[=:#]?(.*)$");
            return (match.Groups[1].Value, match.Groups[2].Value.Trim());
        }

        // The next line as text; lines that don't decrypt to text (a wrong secret key) are not understood.
        static async Task<string> ReadAsync(StreamReader reader, string key)
        {
            while (true)
            {
                string line = await reader.ReadLineAsync() ?? throw new EndOfStreamException();
                string text = Decrypt(line.Trim(), key);
                Console.WriteLine("car <- " + (text ?? "(not understood) " + line));
                if (text != null)
                {
                    return text;
                }
            }
        }

        // Writes whole lines at once: base64 of AES-128-CBC (zero IV, zero padding) of the text padded with spaces; key null = plain.
        static void Send(NetworkStream stream, string key, params string[] messages)
        {
            var lines = new StringBuilder();
            foreach (string message in messages)
            {
                Console.WriteLine("car -> " + message);
                lines.Append(key == null ? message : Encrypt(message, key)).Append('\n');
            }
            byte[] bytes = Encoding.UTF8.GetBytes(lines.ToString());
            lock (stream)
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        static string Encrypt(string text, string key)
        {
            using var aes = Cipher(key);
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text.PadRight((text.Length + 15) / 16 * 16)), new byte[16], PaddingMode.Zeros));
        }

        static string Decrypt(string line, string key)
        {
            try
            {
                using var aes = Cipher(key);
                string text = Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(line), new byte[16], PaddingMode.Zeros)).TrimEnd('\0', ' ');
                return text.All(c => !char.IsControl(c) && c != '\uFFFD') ? text : null;
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return null;
            }
        }

        // The key as the app makes it: cut or padded with % to 16 characters.
        static Aes Cipher(string key)
        {
            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key.Length < 16 ? key.PadRight(16, '%') : key.Substring(0, 16));
            return aes;
        }

        static string Pad(string part, int length) => part.PadRight(length, '%');

        static string Number(double value) => value.ToString(CultureInfo.InvariantCulture);

        static string RandomText(int length) => new string(Enumerable.Range(0, length).Select(_ => "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789"[RandomNumberGenerator.GetInt32(36)]).ToArray());
    }
}
