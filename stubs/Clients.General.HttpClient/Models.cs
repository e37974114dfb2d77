// Stand-in for the models of the maker's general HTTP client (see HttpClient.cs): the request,
// its body kind, the response and the retry policy, with only the members that callers use.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Clients.General.HttpClient.Models
{
    public enum ContentType
    {
        NoBody,
        Json,
        MultipartFormData
    }

    public class Request
    {
        /// <summary>
        /// Relative to the configured server, or absolute.
        /// </summary>
        public string Path { get; set; }
        public HttpMethod Method { get; set; } = HttpMethod.Get;
        public Dictionary<string, object> Headers { get; set; }
        public ContentType ContentType { get; set; }
        /// <summary>
        /// Serialized as JSON for <see cref="ContentType.Json"/>; an HttpContent sent as it is for
        /// <see cref="ContentType.MultipartFormData"/>.
        /// </summary>
        public object Body { get; set; }
    }

    public class Response<T>
    {
        public Response(T body)
        {
            IsSuccess = true;
            Body = body;
        }

        public Response(Exception exception)
        {
            Exception = exception;
        }

        public bool IsSuccess { get; }
        public T Body { get; }
        public Exception Exception { get; }
    }
}

namespace Clients.General.HttpClient.Models.Configurations
{
    public class RetryPolicyOptions
    {
        public TimeSpan Interval { get; set; }
        public int CountRetry { get; set; }
    }
}
