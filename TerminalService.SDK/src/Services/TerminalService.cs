/*
 * Connects a terminal component to its management server over HTTP and then to a RabbitMQ queue,
 * and turns what arrives into Rx streams for the host application. ConnectAsync sends the device
 * attributes and gets back the component's configuration, pending tasks and broker settings.
 * ConnectWithMqAsync uses those settings to subscribe a queue, routes each message through
 * HandleMessage, and replays tasks still in process. Tasks flow into TaskEvents for OnTaskCreated
 * handlers, and configuration changes flow into the two update subjects. Subjects do not replay,
 * so subscribe before ConnectWithMqAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient;
using Clients.General.HttpClient.Models.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Clients.General.HttpClient.Models;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models.Terminals;
using TerminalService.SDK.RabbitMQ;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.Services
{
    internal class TerminalService : ITerminalService
    {
        /// <summary>
        /// This configuration object is mutated: the constructor writes TerminalId into it, and all
        /// request paths and the queue name read that value.
        /// </summary>
        private ITerminalServiceConfiguration _configuration;
        private readonly ILogger _logger;
        private readonly HttpClientFabric _httpClientFabric;
        private readonly RabbitMqFabric _rabbitMqFabric;
        /// <summary>
        /// Sent with every server request; the token is read once here, so a later change to
        /// ComponentToken is not picked up.
        /// </summary>
        private readonly Dictionary<string, object> _defaultHeaders;
        private readonly IFileSystemService _fileSystemService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Stays null until ConnectWithMqAsync has connected.
        /// </summary>
        private IPubSub? _messageBusClient;
        public IPubSub? MessageBusClient => _messageBusClient;

        /// <summary>
        /// Shared retry settings for the server calls made with ExecuteWithRetryAsync, a CountRetry
        /// of 10 at a 10 s Interval; GetCoordinates and UpdateAttributesAsync do not use them.
        /// </summary>
        private readonly RetryPolicyOptions _policyOptions = new RetryPolicyOptions()
        {
            Interval = TimeSpan.FromSeconds(10),
            CountRetry = 10
        };

        public TerminalService(
            ILogger logger,
            ITerminalServiceConfiguration configuration,
            HttpClientFabric httpClientFabric,
            IFileSystemService fileSystemService,
            IDeviceService deviceService,
            RabbitMqFabric rabbitMqFabric)
        {
            _logger = logger;
            _configuration = configuration;
            _httpClientFabric = httpClientFabric;
            _fileSystemService = fileSystemService;
            _deviceService = deviceService;
            _rabbitMqFabric = rabbitMqFabric;
            _defaultHeaders = new Dictionary<string, object>()
            {
                { "Component-Token", _configuration.ComponentToken }
            };

            // Plain Subjects: a value pushed before a subscriber attaches never reaches that
            // subscriber.
            TaskEvents = new Subject<string>();
            Notifications = new Subject<NotificationMessage>();
            UpdateConfiguration = new Subject<JObject>();
            UpdateConfigurationValue = new Subject<KeyValuePair<string, object>>();

            // Overwrites any TerminalId already in the configuration with the device GUID.
            _configuration.TerminalId = _deviceService.TryGetDeviceGuid();
        }

        private void WriteErrorLog(Exception exception)
            => _logger?.Error(exception, "[{Service}] {ExceptionMessage}", nameof(TerminalService),
                exception.Message);

        public ISubject<string> TaskEvents { get; set; }
        public ISubject<NotificationMessage> Notifications { get; set; }
        private ISubject<JObject> UpdateConfiguration { get; set; }
        private ISubject<KeyValuePair<string, object>> UpdateConfigurationValue { get; set; }

        /// <summary>
        /// Blocking location lookup by public IP that returns (NaN, NaN) whenever the request or
        /// its response fails, so attribute collection never fails because of it.
        /// </summary>
        private (double latitude, double longitude) GetCoordinates()
        {
            try
            {
                var request = new Request
                {
                    Path = "http://ip-api.com/json/",
                    Method = HttpMethod.Get,
                    ContentType = ContentType.NoBody,
                };

                // One attempt: ten retries 10 s apart would hold up GetAttributes, and so every
                // connect, for about 100 s while the lookup cannot be reached.
                var response = _httpClientFabric.Client()
                    .ExecuteAsync<LocationResponse>(request)
                    .Result;

                if (!response.IsSuccess) throw response.Exception;

                return (response.Body.Lat, response.Body.Lon);
            }
            catch (Exception e)
            {
                WriteErrorLog(e);
            }
            return (double.NaN, double.NaN);
        }

        /// <summary>
        /// Метод отправки результата выполнения задачи.
        /// </summary>
        /// <typeparam name="TResult">Модель результата</typeparam>
        /// <param name="taskId">id задачи</param>
        /// <param name="terminalTaskStatus">Статус обработки задачи</param>
        /// <param name="result">Результат выполнения задачи</param>
        /// <param name="filePath">Путь к файлу</param>
        public async Task TaskCompleteAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult result,
            string? filePath = null, CancellationToken cancellationToken = default)
            where TResult : class
        {
            // Errors are logged and swallowed, so callers, including the expiry and failure paths
            // in HandleMessage and OnTaskCreated, cannot tell whether the server accepted the
            // result.
            try
            {
                // The status field carries the enum name and the result field carries the JSON of
                // the result object; disposing content at the end also disposes the file stream
                // added below.
                using var content = new MultipartFormDataContent()
                {
                    { new StringContent(terminalTaskStatus.ToString()), "status" },
                    { new StringContent(JsonConvert.SerializeObject(result)), "result" },
                };

                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    _fileSystemService.GetFileStream(filePath, out Stream stream);
                    var fileInfo = new FileInfo(filePath);
                    // Only the file name, not the full path, is sent as the part's file name.
                    content.Add(new StreamContent(stream), "result_file", fileInfo.Name);
                }

                var request = new Request
                {
                    Path = $"/api/v1/tasks/{taskId}",
                    Method = HttpMethod.Put,
                    Headers = _defaultHeaders,
                    ContentType = ContentType.MultipartFormData,
                    Body = content,
                };

                var response = await _httpClientFabric.Client()
                    .ExecuteWithRetryAsync<string>(request, _policyOptions, cancellationToken);

                if (!response.IsSuccess) throw response.Exception;
            }
            catch (Exception e)
            {
                WriteErrorLog(e);
            }
        }

        public async Task<ConnectDTO?> ConnectAsync(Guid terminalId, string componentName,
            CancellationToken cancellationToken = default)
        {
            // Unlike TaskCompleteAsync, failures are logged and rethrown, so ConnectWithMqAsync
            // stops before it touches the broker.
            try
            {
                // GetAttributes runs synchronously here, including its blocking location lookup,
                // before the request is built.
                var connectBody = new ConnectBody
                {
                    Attributes = GetAttributes(),
                };

                var request = new Request
                {
                    Path = $"/api/v1/terminals/{terminalId}/components/{componentName}/connect",
                    Method = HttpMethod.Put,
                    Headers = _defaultHeaders,
                    ContentType = ContentType.Json,
                    Body = connectBody,
                };

                var response = await _httpClientFabric.Client()
                    .ExecuteWithRetryAsync<ConnectDTO>(request, _policyOptions, cancellationToken);

                if (!response.IsSuccess) throw response.Exception;

                // The config is pushed only when its key contains componentName. It is wrapped in
                // the same method and data envelope that update_config bus messages use, so
                // SubscribeUpdateConfiguration handles both sources alike.
                if (response.Body?.Config?.Key?.Contains(componentName) == true)
                {
                    UpdateConfiguration.OnNext(JObject.FromObject(new
                    {
                        method = "update_config",
                        data = response.Body.Config
                    }));
                }
                
                return response.Body;
            }
            catch (Exception e)
            {
                WriteErrorLog(e);
                throw;
            }
        }

        /// <summary>
        /// Replays the tasks the server still lists as InProcess, wrapping each one in the
        /// create-task envelope that OnTaskCreated filters on.
        /// </summary>
        private void TasksHandler(ConnectDTO connectDTO)
        {
            var queue = connectDTO?.Tasks?.Where(item => item?.Status == TerminalTaskStatus.InProcess);
            foreach (var item in queue)
            {
                TaskEvents.OnNext(JsonConvert.SerializeObject(new
                {
                    method = TaskMethod.CreateTask.GetValue(),
                    data = item
                }));
            }
        }

        /// <summary>
        /// The order matters: the HTTP connect supplies the broker settings, the queue subscription
        /// comes next, and pending tasks are replayed last into TaskEvents, where only handlers
        /// already registered see them.
        /// </summary>
        public async Task ConnectWithMqAsync()
        {
            var connectDTO = await ConnectAsync(_configuration.TerminalId, _configuration.ComponentKey);

            // One queue per terminal and component, named TerminalId, a hyphen, then ComponentKey.
            var queueName = $"{_configuration.TerminalId}-{_configuration.ComponentKey}";

            _messageBusClient = _rabbitMqFabric.GetClient(new Action<SDK.RabbitMQ.Models.Configuration>(conf =>
            {
                conf.Host = connectDTO.RabbitMqConfig.Host;
                conf.Port = connectDTO.RabbitMqConfig.Port;
                conf.UserName = connectDTO.RabbitMqConfig.User;
                conf.Password = connectDTO.RabbitMqConfig.Password;
                conf.VHost = connectDTO.RabbitMqConfig.Vhost;
                // Messages on this bus are plain, because encryption is switched off whatever the
                // module configuration says.
                conf.UseCryptoMessage = false;
            }));
            _messageBusClient.Subscribe<string>(sub =>
            {
                sub.Queue = queueName;
                sub.Exclusive = false;
                // Not exclusive, and the broker deletes the queue once its last consumer
                // unsubscribes.
                sub.AutoDelete = true;
            }, HandleMessage);
            TasksHandler(connectDTO);
        }

        /// <summary>
        /// Takes the whole bus message and dispatches on the task's own method at data.method, with
        /// its payload at data.payload. A create-task re-emits the full message to TaskEvents, a
        /// notification deserializes the payload to NotificationMessage, and a config update emits
        /// one value per key/value pair. Failures are logged at Information level and dropped.
        /// </summary>
        private void CreateTask(JObject jObject)
        {
            try
            {
                var method = (string?) jObject["data"]?["method"];
                var payload = jObject["data"]?["payload"].ToString();

                if (method == TaskMethod.CreateTask.GetValue())
                {
                    TaskEvents.OnNext(JsonConvert.SerializeObject(jObject));
                }

                if (method == TaskMethod.NotificationTask.GetValue())
                {
                    var notification = JsonConvert.DeserializeObject<NotificationMessage>(payload);
                    Notifications.OnNext(notification);
                }

                if (method == TaskMethod.UpdateConfig.GetValue())
                {
                    var updateConfigurationValue = new List<KeyValuePair<string, object>>();
                    // The payload may be a JSON array of Key/Value objects or a single one:
                    // [{"Key":"a","Value":1},{"Key":"b","Value":2}] yields two emissions, and
                    // {"Key":"a","Value":1} yields one.
                    if (payload.StartsWith("["))
                    {
                        updateConfigurationValue = JsonConvert.DeserializeObject<List<KeyValuePair<string, object>>>(payload);
                    }
                    else
                    {
                        updateConfigurationValue.Add(JsonConvert.DeserializeObject<KeyValuePair<string, object>>(payload));
                    }

                    foreach (var item in updateConfigurationValue)
                    {
                        // A subscriber that throws stops the remaining pairs from being emitted,
                        // and the catch below logs the exception.
                        UpdateConfigurationValue.OnNext(item);
                    }
                }
            }
            catch (Exception e)
            {
                _logger?.Information(e, "[{Service}] create task is failed: {ExMessage}",
                    nameof(TerminalService), e.Message);
            }
        }

        /// <summary>
        /// Each call adds another subscription. Every update_config message is deserialized from
        /// its data.data node into TConf and passed to update, and an empty or missing node is
        /// ignored. A deserialization or handler error is logged without ending the subscription.
        /// </summary>
        public void SubscribeUpdateConfiguration<TConf>(Action<TConf> update)
        {
            UpdateConfiguration
                .Subscribe(conf =>
                {
                    try
                    {
                        var configString = conf["data"]?["data"]?.ToString();

                        if (string.IsNullOrWhiteSpace(configString)) return;

                        var config = JsonConvert.DeserializeObject<TConf>(configString);
                        update.Invoke(config);
                    }
                    catch (Exception e)
                    {
                        _logger?.Information(e, "[{Service}] Get new configuration is failed: {ExMessage}",
                            nameof(TerminalService), e.Message);
                    }
                });
        }

        public void SubscribeUpdateConfigurationValue(Action<KeyValuePair<string, object>> update)
        {
            try
            {
                // The try only covers attaching the subscriber; exceptions thrown later by update
                // propagate to the emitter, CreateTask, which logs them.
                UpdateConfigurationValue
                    .Subscribe(conf =>
                    {
                        update.Invoke(conf);
                    });
            }
            catch (Exception e)
            {
                _logger?.Information(e, "[{Service}] Get new configuration value is failed: {ExMessage}",
                    nameof(TerminalService), e.Message);
            }
        }

        /// <summary>
        /// Entry point for every bus message: it parses the body, reads the top-level method and
        /// matches it case-insensitively by substring, so any method name containing create_task or
        /// update_config is handled.
        /// </summary>
        private void HandleMessage(IMessage<string> message)
        {
            try
            {
                var jObject = JObject.Parse(message.Body);
                var method = (string)jObject["method"];

                if (method.ToLower().Contains("create_task"))
                {
                    var task = JsonConvert.DeserializeObject<TerminalTask>(jObject["data"].ToString());
                    // Expiry is CreatedAt plus RelativeExpiration seconds. A task created at
                    // 12:00:00 with 30 s expires at 12:00:30, and one handled at 12:00:45 is
                    // reported Failed and dropped. DateTimeOffset comparison uses the absolute
                    // instant. If the task does not deserialize, expirationDate is null, the
                    // comparison is false and the message goes on to CreateTask.
                    var expirationDate = task?.CreatedAt.AddSeconds(task.RelativeExpiration);
                    var dateNow = DateTimeOffset.Now;
                    if (expirationDate < dateNow)
                    {
                        // Blocks the bus handler until the failure report, including any retries,
                        // has finished.
                        TaskCompleteAsync(task.Id, TerminalTaskStatus.Failed,
                            new
                            {
                                Message = $"Task received by handler expired. Expiration time: {expirationDate}, " +
                                          $"processing time: {dateNow}."
                            }).ConfigureAwait(false).GetAwaiter().GetResult();
                        return;
                    }

                    CreateTask(jObject);
                }

                if (method.ToLower().Contains("update_config"))
                {
                    // The whole message goes to UpdateConfiguration, whose subscribers read its
                    // data.data node.
                    UpdateConfiguration.OnNext(jObject);
                }
                
            }
            catch (Exception e)
            {
                WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Sends the component's configuration back as a one-element list keyed by ComponentKey;
        /// the response is not inspected.
        /// </summary>
        public async Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default)
            where TConfig : class
        {
            var requestBody = new List<UpdateConfig<TConfig>>()
            {
                new UpdateConfig<TConfig>()
                {
                    Key = _configuration.ComponentKey,
                    Data = config
                }
            };

            var request = new Request
            {
                Path = $"/api/v1/terminals/{_configuration.TerminalId}/configs",
                Method = HttpMethod.Put,
                Headers = _defaultHeaders,
                Body = requestBody,
                ContentType = ContentType.Json,
            };

            await _httpClientFabric.Client().ExecuteWithRetryAsync<string>(request, _policyOptions, cancellationToken);
        }

        /// <summary>
        /// Registers handler for tasks whose top-level method is create_task and whose task method
        /// equals methodName. Each matching task runs asynchronously, started from Subscribe
        /// without being awaited. Every message is deserialized several times: once per filter and
        /// once more for the typed payload.
        /// </summary>
        public void OnTaskCreated<TPayload>(string methodName, Action<TerminalTask<TPayload>> handler)
            where TPayload : class
        {
            TaskEvents.AsObservable()
                .Where(text => JsonConvert.DeserializeObject<TerminalMessage>(text).Method == "create_task")
                .Where(text => JsonConvert.DeserializeObject<TerminalMessage<TerminalTask>>(text)
                    .Data.Method == methodName)
                .Subscribe(async text =>
                {
                    // The Id is read from the untyped task first, so a payload that fails to
                    // deserialize into TPayload can still be reported as failed.
                    var taskId = JsonConvert.DeserializeObject<TerminalMessage<TerminalTask>>(text).Data.Id;
                    try
                    {
                        var task = JsonConvert
                            .DeserializeObject<TerminalMessage<TerminalTask<TPayload>>>(text)
                            .Data;
                        var expirationDate = task.CreatedAt.AddSeconds(task.RelativeExpiration);
                        var dateNow = DateTimeOffset.UtcNow;
                        // Same expiry rule as HandleMessage, CreatedAt plus RelativeExpiration
                        // seconds; a task that expired before reaching the handler is reported
                        // Failed and the handler is not called.
                        if (expirationDate < dateNow)
                        {
                            await TaskCompleteAsync(taskId, TerminalTaskStatus.Failed,
                                new
                                {
                                    Message =
                                        $"Task received by handler expired. Expiration time: {expirationDate}, " +
                                        $"processing time: {dateNow}."
                                });
                            return;
                        }

                        _logger.Information(
                            "[TerminalService] Task received. Expiration time: {expirationDate}, processing time: {dateNow}. Data: {@Task}",
                            expirationDate, dateNow, task);

                        // The handler runs synchronously, and if it throws, the exception object
                        // itself becomes the result sent with the Failed status.
                        handler.Invoke(task);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "[TerminalService] {ErrorMessage}", e.Message);
                        await TaskCompleteAsync(taskId, TerminalTaskStatus.Failed, e);
                    }
                });
        }

        /// <summary>
        /// Get information about the device's hardware and operating system.
        /// </summary>
        /// <returns>list of attributes and their values</returns>
        public List<KeyValuePair<string, string>> GetAttributes()
        {
            // Collects attributes in a fixed order: device information and MAC address when
            // UseDefaultAttributes is set, then the configured attributes, the device GUID, and
            // the coordinates.
            var listAttributes = new List<KeyValuePair<string, string>>();
            if(_configuration.UseDefaultAttributes)
            {
                listAttributes = _deviceService.GetAllDeviceInformation().ToKeyValuePairs();
                listAttributes.TryAdd("Device.MacAddress", _deviceService.TryGetMacAddress());
            }

            foreach (var item in _configuration.Attributes)
            {
                listAttributes.TryAdd(item.Key, item.Value.ToString());
            }

            listAttributes.TryAdd("Device.DeviceGuid", _configuration.TerminalId.ToString());

            #region Define location

            var coordinates = GetCoordinates();
            // Coordinates are formatted with the current culture, so 55.75 may become "55,75", and
            // a failed lookup gives "NaN".
            listAttributes.TryAdd("Device.Coordinates.Latitude", coordinates.latitude.ToString());
            listAttributes.TryAdd("Device.Coordinates.Longitude", coordinates.longitude.ToString());

            #endregion

            foreach (var item in _configuration.Attributes) listAttributes.TryAdd(item.Key, item.Value.ToString());

            return listAttributes;
        }

        public async Task UpdateAttributesAsync(List<KeyValuePair<string, string>> request,
            CancellationToken cancellationToken = default)
        {
            // Sends the given list in one PUT, without the retry policy; the response is not
            // inspected.
            var httpRequest = new Request
            {
                Path = $"/api/v1/terminals/{_configuration.TerminalId}/attributes",
                Method = HttpMethod.Put,
                Headers = _defaultHeaders,
                ContentType = ContentType.Json,
                Body = request
            };
            await _httpClientFabric.Client().ExecuteAsync<string>(httpRequest, cancellationToken);
        }
    }
}
