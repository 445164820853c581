// Stand-in for the Aliyun log service client (a log server): the client built from an endpoint,
// project and credential keeps each log group that it is given in memory, per log store, and
// answers as the server would; nothing is sent out of the machine.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aliyun.Api.LogService.Domain.Log;
using Aliyun.Api.LogService.Infrastructure.Protocol;

namespace Aliyun.Api.LogService
{
    public interface ILogServiceClient
    {
        Task<IResponse> PostLogStoreLogsAsync(string logstoreName, LogGroupInfo logGroup);
    }

    public static class LogServiceClientBuilders
    {
        public static HttpLogServiceClientBuilder HttpBuilder => new HttpLogServiceClientBuilder();
    }

    public class HttpLogServiceClientBuilder
    {
        private string _endpoint, _project, _accessKeyId;

        public HttpLogServiceClientBuilder Endpoint(string endpoint, string project)
        {
            _endpoint = endpoint;
            _project = project;
            return this;
        }

        /// <summary>
        /// The access key is dropped here; the library's builder keeps it to sign each request.
        /// </summary>
        public HttpLogServiceClientBuilder Credential(string accessKeyId, string accessKey)
        {
            _accessKeyId = accessKeyId;
            return this;
        }

        public ILogServiceClient Build()
        {
            if (string.IsNullOrEmpty(_endpoint) || string.IsNullOrEmpty(_project))
                throw new ArgumentException("An endpoint and a project are needed.");
            // The client this returns keeps log groups in memory and never uses the endpoint. The
            // library's builder returns an HTTP client that sends them to that endpoint.
            return new LocalLogServiceClient(_project, _accessKeyId);
        }
    }

    internal sealed class LocalLogServiceClient : ILogServiceClient
    {
        private readonly string _project;
        private readonly string _accessKeyId;

        public LocalLogServiceClient(string project, string accessKeyId)
        {
            _project = project;
            _accessKeyId = accessKeyId;
        }

        /// <summary>The log groups received, by log store.</summary>
        public ConcurrentDictionary<string, ConcurrentQueue<LogGroupInfo>> Stores { get; } = new ConcurrentDictionary<string, ConcurrentQueue<LogGroupInfo>>();

        public Task<IResponse> PostLogStoreLogsAsync(string logstoreName, LogGroupInfo logGroup)
        {
            IResponse response;
            // These errors are made locally without any request; the library returns what the
            // server answers.
            if (string.IsNullOrEmpty(_accessKeyId))
                response = new Response(new Error("No access key was given."));
            else if (string.IsNullOrEmpty(logstoreName) || logGroup?.Logs == null || logGroup.Logs.Count == 0)
                response = new Response(new Error("A log store and at least one log are needed."));
            else
            {
                Stores.GetOrAdd(logstoreName, _ => new ConcurrentQueue<LogGroupInfo>()).Enqueue(logGroup);
                response = new Response(null);
            }
            return Task.FromResult(response);
        }
    }
}

namespace Aliyun.Api.LogService.Domain.Log
{
    public class LogGroupInfo
    {
        public string Topic { get; set; }
        public IDictionary<string, string> LogTags { get; set; }
        public IList<LogInfo> Logs { get; set; }
    }

    public class LogInfo
    {
        public DateTimeOffset Time { get; set; }
        public IDictionary<string, string> Contents { get; set; }
    }
}

namespace Aliyun.Api.LogService.Infrastructure.Protocol
{
    public interface IResponse
    {
        bool IsSuccess { get; }
        Error Error { get; }
    }

    public class Error
    {
        public Error(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }
    }

    internal sealed class Response : IResponse
    {
        public Response(Error error)
        {
            Error = error;
        }

        public bool IsSuccess => Error == null;
        public Error Error { get; }
    }
}
