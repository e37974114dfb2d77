// Stand-in for the maker's general HTTP client (namespace Clients.General.HttpClient), which no
// registry serves. It holds only what TerminalService calls and sends real requests through
// System.Net.Http: a relative path goes to the configured server, an absolute one as it is.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models;
using Clients.General.HttpClient.Models.Configurations;
using Newtonsoft.Json;

namespace Clients.General.HttpClient
{
    /// <summary>
    /// Hands out the client that talks to one server.
    /// </summary>
    public class HttpClientFabric
    {
        private readonly RestClient _client;

        public HttpClientFabric(string server)
        {
            _client = new RestClient(new Uri(server));
        }

        public RestClient Client() => _client;
    }

    /// <summary>
    /// Sends a <see cref="Request"/> and reads the answer into a <see cref="Response{T}"/>.
    /// </summary>
    public class RestClient
    {
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();
        private readonly Uri _server;

        public RestClient(Uri server)
        {
            _server = server;
        }

        public async Task<Response<T>> ExecuteAsync<T>(Request request, CancellationToken cancellationToken = default)
        {
            try
            {
                // Mono takes "/api/..." for an absolute file URI, so only http(s) counts as absolute.
                var uri = Uri.TryCreate(request.Path, UriKind.Absolute, out var absolute) && absolute.Scheme.StartsWith("http")
                    ? absolute
                    : new Uri(_server, request.Path);
                // The message is not disposed, so a multipart body survives a retry.
                var message = new HttpRequestMessage(request.Method, uri) { Content = GetContent(request) };
                foreach (var header in request.Headers ?? new Dictionary<string, object>())
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value?.ToString());

                using (var response = await Http.SendAsync(message, cancellationToken).ConfigureAwait(false))
                {
                    var text = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        return new Response<T>(new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {text}"));

                    var body = typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text);
                    return new Response<T>(body);
                }
            }
            catch (Exception e) when (!cancellationToken.IsCancellationRequested)
            {
                return new Response<T>(e);
            }
        }

        public async Task<Response<T>> ExecuteWithRetryAsync<T>(Request request, RetryPolicyOptions options,
            CancellationToken cancellationToken = default)
        {
            var response = await ExecuteAsync<T>(request, cancellationToken).ConfigureAwait(false);
            for (var retry = 0; !response.IsSuccess && retry < options.CountRetry; retry++)
            {
                await Task.Delay(options.Interval, cancellationToken).ConfigureAwait(false);
                response = await ExecuteAsync<T>(request, cancellationToken).ConfigureAwait(false);
            }
            return response;
        }

        private static HttpContent GetContent(Request request)
        {
            switch (request.ContentType)
            {
                case ContentType.Json:
                    return new StringContent(JsonConvert.SerializeObject(request.Body), Encoding.UTF8, "application/json");
                case ContentType.MultipartFormData:
                    return (HttpContent)request.Body;
                default:
                    return null;
            }
        }
    }
}
