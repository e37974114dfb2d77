// Stand-in for the terminal-management server, a server that commands terminals and is not
// rebuilt here. A small HTTP server on 127.0.0.1 that keeps what terminals send it (attributes,
// configs, task results), answers connect with the local RabbitMQ broker, the component's last
// config and its open tasks, and puts posted messages on a terminal's queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Models.Terminals;

namespace TerminalServer
{
    public class TaskResult
    {
        public string Status { get; set; }
        public string Result { get; set; }
        public string FileName { get; set; }
        public string FileContent { get; set; }
    }

    public class TerminalServerStub : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly RabbitMqConfig _broker;
        private readonly ConcurrentDictionary<Guid, (string queue, TerminalTask task)> _openTasks =
            new ConcurrentDictionary<Guid, (string, TerminalTask)>();
        private readonly object _lock = new object();
        private IConnection _connection;
        private IModel _channel;

        public TerminalServerStub(int port, RabbitMqConfig broker)
        {
            Url = $"http://127.0.0.1:{port}";
            _broker = broker;
            _listener.Prefixes.Add(Url + "/");
        }

        public string Url { get; }

        public ConcurrentDictionary<Guid, List<KeyValuePair<string, string>>> Attributes { get; } =
            new ConcurrentDictionary<Guid, List<KeyValuePair<string, string>>>();

        /// <summary>
        /// The last config of each component, by "{terminalId}/{key}".
        /// </summary>
        public ConcurrentDictionary<string, ComponentConfig> Configs { get; } =
            new ConcurrentDictionary<string, ComponentConfig>();

        public ConcurrentDictionary<Guid, TaskResult> TaskResults { get; } = new ConcurrentDictionary<Guid, TaskResult>();

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            string answer = null;
            var status = 200;
            try
            {
                var body = ReadBody(request);
                if (path.Length == 7 && path[2] == "terminals" && path[6] == "connect" && request.HttpMethod == "PUT")
                    answer = Connect(Guid.Parse(path[3]), path[5]);
                else if (path.Length == 7 && path[2] == "terminals" && path[6] == "messages" && request.HttpMethod == "POST")
                    answer = PostMessage(Guid.Parse(path[3]), path[5], Encoding.UTF8.GetString(body));
                else if (path.Length == 5 && path[2] == "terminals" && path[4] == "attributes" && request.HttpMethod == "PUT")
                    StoreAttributes(Guid.Parse(path[3]), Encoding.UTF8.GetString(body));
                else if (path.Length == 5 && path[2] == "terminals" && path[4] == "configs" && request.HttpMethod == "PUT")
                    StoreConfigs(Guid.Parse(path[3]), Encoding.UTF8.GetString(body));
                else if (path.Length == 4 && path[2] == "tasks" && request.HttpMethod == "PUT")
                    StoreTaskResult(Guid.Parse(path[3]), request.ContentType, body);
                else
                    status = 404;
            }
            catch (Exception e)
            {
                status = 400;
                answer = e.Message;
                Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath}: {e.Message}");
            }

            var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private string Connect(Guid terminalId, string component)
        {
            var queue = $"{terminalId}-{component}";
            Configs.TryGetValue($"{terminalId}/{component}", out var config);
            var connect = new ConnectDTO
            {
                Id = Guid.NewGuid(),
                RabbitMqConfig = _broker,
                Config = config,
                Tasks = _openTasks.Values.Where(item => item.queue == queue).Select(item => item.task).ToArray(),
            };
            Console.WriteLine($"connect {queue}: {connect.Tasks.Length} open task(s)");
            return JsonConvert.SerializeObject(connect);
        }

        private void StoreAttributes(Guid terminalId, string body)
        {
            var attributes = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(body);
            Attributes[terminalId] = attributes;
            Console.WriteLine($"attributes of {terminalId}:");
            foreach (var item in attributes)
                Console.WriteLine($"  {item.Key} = {item.Value}");
        }

        private void StoreConfigs(Guid terminalId, string body)
        {
            foreach (var item in JsonConvert.DeserializeObject<List<ComponentConfig>>(body))
            {
                item.TerminalId = terminalId;
                item.UpdatedAt = DateTimeOffset.Now;
                Configs[$"{terminalId}/{item.Key}"] = item;
                Console.WriteLine($"config {item.Key} of {terminalId}: {JsonConvert.SerializeObject(item.Data)}");
            }
        }

        private void StoreTaskResult(Guid taskId, string contentType, byte[] body)
        {
            var result = new TaskResult();
            foreach (var (name, fileName, content) in ReadMultipart(contentType, body))
            {
                if (name == "status") result.Status = content;
                else if (name == "result") result.Result = content;
                else if (name == "result_file") (result.FileName, result.FileContent) = (fileName, content);
            }
            TaskResults[taskId] = result;
            _openTasks.TryRemove(taskId, out _);
            Console.WriteLine($"task {taskId}: status {result.Status}, result {result.Result}" +
                              (result.FileName == null ? string.Empty : $", file {result.FileName}"));
        }

        private static IEnumerable<(string name, string fileName, string content)> ReadMultipart(string contentType, byte[] body)
        {
            var boundary = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?").Groups[1].Value;
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            foreach (var part in latin1.GetString(body).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var headers = part.Substring(0, split);
                var content = part.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                yield return (Regex.Match(headers, "\\bname=\"?([^\";\r]+)\"?").Groups[1].Value,
                    Regex.Match(headers, "filename=\"?([^\";\r]+)\"?").Groups[1].Value is var file && file.Length > 0 ? file : null,
                    Encoding.UTF8.GetString(latin1.GetBytes(content)));
            }
        }

        /// <summary>
        /// Puts a message on the terminal's queue as the library reads it: exchange String, route key
        /// {terminalId}-{component}, the JSON text. A create_task message's task without an id or a
        /// creation time gets them here, as the server gives a task it creates, and stays open until
        /// its result comes.
        /// </summary>
        public string PostMessage(Guid terminalId, string component, string json)
        {
            var queue = $"{terminalId}-{component}";
            var message = JObject.Parse(json);
            if ((string)message["method"] == TaskMethod.CreateTask.GetValue() && message["data"] is JObject data)
            {
                if (data["id"] == null) data["id"] = Guid.NewGuid();
                if (data["created_at"] == null) data["created_at"] = DateTimeOffset.Now;
                var task = data.ToObject<TerminalTask>();
                task.Status = TerminalTaskStatus.InProcess;
                _openTasks[task.Id] = (queue, task);
            }

            var text = message.ToString(Formatting.None);
            lock (_lock)
            {
                if (_channel == null || !_channel.IsOpen)
                {
                    _connection = new ConnectionFactory
                    {
                        HostName = _broker.Host, Port = _broker.Port, UserName = _broker.User,
                        Password = _broker.Password, VirtualHost = _broker.Vhost
                    }.CreateConnection();
                    _channel = _connection.CreateModel();
                }
                _channel.ExchangeDeclare("String", "topic", true, false);
                _channel.BasicPublish("String", queue, null, Encoding.UTF8.GetBytes(text));
            }
            Console.WriteLine($"message to {queue}: {text}");
            return text;
        }

        public void Dispose()
        {
            _listener.Close();
            _connection?.Dispose();
        }
    }
}
