/*
 * Sends exception details to a remote log store through one static client, which is built from the
 * static endpoint, project and credential fields when the class is first used. WriteLogAsync posts
 * one log group per exception. The group's topic, tag and DeviceMac content all take the selected
 * device's MAC, which is null when no device is selected. check turns an unsuccessful response
 * into an ApplicationException, but WriteLogAsync does not call it.
 */
using TorsaRa.Common.DataManager;
using LibCommon.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Aliyun.Api.LogService;
using Aliyun.Api.LogService.Domain.Log;
using Aliyun.Api.LogService.Infrastructure.Protocol;

namespace TorsaRa.Common.Services
{
    public class AliyunLogService
    {
        private static string endpoint = "cn-guangzhou.log.aliyuncs.com";
        private static string accessKeyId = "YOUR_ACCESS_KEY_ID";
        private static string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        private static string project = "lannomexpcspace";
        private static string logstore = "errorlog";
        /// <summary>
        /// Static field initializers run in textual order, so this line must stay below the fields
        /// that BuildSimpleClient reads; moved above them, the client would be built from null
        /// settings.
        /// </summary>
        private static ILogServiceClient _logServiceClient = BuildSimpleClient();
        public static async Task WriteLogAsync(Exception ex)
        {
            // The null-conditional gives null when no device is selected, and that null then goes
            // into the topic, the tag and the content.
            var DeviceMac = UniqueData.SelFDGDeviceInfo?.DeviceMac;
            // 创建LogGroupInfo对象，包含要写入的日志数据
            var response = await _logServiceClient.PostLogStoreLogsAsync(
                logstore,
                new LogGroupInfo
                {
                    Topic = DeviceMac,
                    LogTags = new Dictionary<string, string>
                    {
                        { "Tag1", DeviceMac } // 自定义标签
                    },
                    Logs = new List<LogInfo>
                {
                    new LogInfo
                    {
                        // Local time with its offset, so the stored timestamp keeps the machine's
                        // time zone.
                        Time = DateTimeOffset.Now,
                        Contents = new Dictionary<string, string>
                        {
                            {"DeviceMac", DeviceMac },
                            { "mesage", ex.Message },
                            { "StackTrance", ex.StackTrace },
                        }
                    }
                }
                })
            .ConfigureAwait(false);
        }

        /// <summary>
        /// 简单构建一个Client
        /// 返回的Client只具有默认最基础功能，如果需要更多功能请用其它的构建办法
        /// </summary>
        /// <returns>ILogServiceClient</returns>
        public static ILogServiceClient BuildSimpleClient()
        {
            var client = LogServiceClientBuilders.HttpBuilder.Endpoint(endpoint, project)
                .Credential(accessKeyId, accessKeySecret)
                .Build();

            return client;
        }


        /// <summary>
        /// 检查响应是否成功
        /// 如果失败则抛出异常
        /// </summary>
        /// <param name="res"></param>
        public static void check(IResponse res)
        {
            // Only the Error message is carried into the exception; the rest of the response is
            // dropped.
            if (!res.IsSuccess)
            {
                throw new ApplicationException(res.Error.ErrorMessage);
            }
        }


    }
}
