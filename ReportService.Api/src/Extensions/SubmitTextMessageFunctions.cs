/*
 * Creates text-message descriptors and posts them as JSON to a report service over HTTP. It waits
 * for the reply and throws when the reply's status is not a success.
 */
using System;
using Newtonsoft.Json;
using QuavoNia.Core.Http;
using ReportService.Api.Models;

namespace ReportService.Api.Extensions
{
    public static class SubmitTextMessageFunctions
    {
        /// <summary>
        /// A new message for the Telegram channels of TelegramDistributionList.
        /// </summary>
        public static TextMessageDescriptor NewTextMessageDescriptor(string apiKey) =>
            new TextMessageDescriptor { ApiKey = apiKey, SendToTelegramChannel = true };

        /// <summary>
        /// Posts the descriptor to the service's api/TextMessage/PostMessage route; throws when the
        /// service does not accept it.
        /// </summary>
        public static void SubmitTextMessage(TextMessageDescriptor descriptor, string baseAddress)
        {
            var context = new HttpClientRequestContext
            {
                GetHttpClient = HttpClientFunctions.GetHttpClientFunc(),
                HttpClientRestRequest = new HttpClientRestRequest
                {
                    EndPointAddress = new Uri(new Uri(baseAddress), "api/TextMessage/PostMessage").ToString(),
                    RequestType = HttpClientRequestMethod.Post,
                    ContentType = ContentTypes.Json,
                    Content = JsonConvert.SerializeObject(descriptor)
                },
                RetryDelays = new[] { 1, 2 }
            }.ExecuteHttpRequest().Result;

            // The exception text carries the numeric status and the response body, for example
            // "...: 400 <body>".
            if (!context.HttpClientRestResponse.IsSuccessStatusCode)
                throw new Exception($"Text message not accepted by {baseAddress}: {(int)context.HttpClientRestResponse.StatusCode} {context.HttpClientRestResponse.Content}");
        }
    }
}
