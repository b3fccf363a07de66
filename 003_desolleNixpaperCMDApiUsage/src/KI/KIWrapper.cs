/*
 * Sends an image with a configured prompt to a chat-completion HTTP endpoint and returns the reply
 * text. QueryKI builds the base URL from KiServerSetting's Server and Port, escapes the prompt,
 * interpolates the JSON body, gets the key through GetPassword and posts. It returns the first
 * choice's content, or "ERROR: " plus the response body on any status other than 200. TryConnect
 * posts a text-only request with the caller's key and maps the status to a KIHttpResponseEnum
 * value. Both calls read RequestSetting.KiServerSetting, so it must be set first.
 */
using de.solleNix.paperCMD.IO.Filings.Common;
using RestSharp;
using System;
using System.Net;

namespace de.solleNix.paperCMD.Api.Usage.KI
{
    public class KIWrapper
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private Setting.KIRequestSetting requestSetting;

        private Setting.KIRequestSetting RequestSetting
        {
            get
            {
                return requestSetting;
            }
            set
            {
                requestSetting = value;
            }
        }

        /// <summary>
        /// Stays null when the one-argument constructor is used. GetPassword passes it to
        /// CredentialsDialog.GetPassword together with the server, port and identifier.
        /// </summary>
        private readonly string initPassword;

        public KIWrapper(Setting.KIRequestSetting requestSetting, string password)
        {
            RequestSetting = requestSetting;

            this.initPassword = password;
        }

        public KIWrapper(Setting.KIRequestSetting requestSetting)
        {
            RequestSetting = requestSetting;
        }

        public string QueryKI(byte[] imageBytes)
        {
            // The base URL is Server, a colon and Port, so Port 443 appends ":443".
            // CreateRestRequest then adds the /v1/chat/completions path.
            RestClient restClient = new RestClient($"{RequestSetting.KiServerSetting.Server}:{RequestSetting.KiServerSetting.Port}");
            // Escaping happens here because CreateJsonRequest inserts the prompt unchanged into a
            // JSON string literal.
            string requestText = EscapePrompt(RequestSetting.Prompt);

            string request = CreateJsonRequest(imageBytes, requestText);

            // The key handed to the constructor comes through the credentials dialog on every call.
            // If no dialog is returned the key is empty, and the server then rejects the call as
            // unauthorized.
            IRestRequest restRequest = CreateRestRequest(GetPassword()).AddParameter(
        "application/json", request, ParameterType.RequestBody);
            var resultKI = restClient.Post<DocumentResponse>(restRequest);
            // A failed status is not thrown. The caller gets a string starting with "ERROR: " and
            // must test for that prefix to tell it apart from an answer.
            if (HttpStatusCode.OK != resultKI.StatusCode)
            {
                return "ERROR: " + resultKI.Content;
            }
            else
            { 
                return resultKI.Data.get_choices()[0].get_message().get_content();
            }
        }

        public static KIHttpResponseEnum TryConnect(Setting.KIRequestSetting requestSetting, string password)
        {
            // Here the password parameter goes straight into the Authorization header, so no
            // credentials dialog is involved.
            KIWrapper wrapper = new KIWrapper(requestSetting);
            RestClient restClient = new RestClient($"{wrapper.RequestSetting.KiServerSetting.Server}:{wrapper.RequestSetting.KiServerSetting.Port}");
            IRestRequest restRequest = wrapper.CreateRestRequest(password).AddParameter(
        "application/json", wrapper.CreateConnectJsonRequest(), ParameterType.RequestBody);
            var resultKI = restClient.Post<DocumentResponse>(restRequest);

            switch (resultKI.StatusCode)
            {
                case HttpStatusCode.Unauthorized: return KIHttpResponseEnum.InvalidApiKey;
                case HttpStatusCode.NotFound: return KIHttpResponseEnum.ModelNotAccessible;
                case HttpStatusCode.OK: return KIHttpResponseEnum.Success;
                case HttpStatusCode.BadRequest: return KIHttpResponseEnum.IncorrectRequest;
                case HttpStatusCode.Forbidden: return KIHttpResponseEnum.Forbidden;
                case HttpStatusCode.ServiceUnavailable: return KIHttpResponseEnum.CurrentlyUnavaible;
                case HttpStatusCode.InternalServerError: return KIHttpResponseEnum.UnexpectedError;
                default:
                    // 429 is held in a static field rather than a constant, so it cannot be a case
                    // label and is compared in the default branch instead.
                    if (resultKI.StatusCode == ToManyRequests)
                        return KIHttpResponseEnum.ToManyRequests;
                    break;
            }

            return KIHttpResponseEnum.Uninitialized;
        }

        private string GetPassword()
        {
            Setting.KIServerSetting setting = RequestSetting.KiServerSetting;
            CredentialsDialog dialog = CredentialsDialog.GetPassword(false, initPassword, setting.Server, setting.Port, setting.Identifier);

            if (dialog == null)
            {
                logger.Error("CredentialsDialog is null");
                return string.Empty;
            }
            return dialog.Password;
        }

        private RestRequest CreateRestRequest(string password)
        {
            RestRequest restRequest = new RestRequest("/v1/chat/completions", DataFormat.Json);
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("Accept", "application/json");
            // Uses the Bearer scheme, so key "abc" gives "Bearer abc". An empty key still sends
            // "Bearer " with a trailing space.
            restRequest.AddHeader("Authorization", "Bearer " + password);
            return restRequest;
        }
        private static HttpStatusCode ToManyRequests = (HttpStatusCode)429;

        /// <summary>
        /// The prompt is placed inside a JSON string literal by hand, so line breaks become spaces
        /// and backslashes and double quotes are escaped. Other control characters are not escaped.
        /// </summary>
        private static string EscapePrompt(string prompt)
        {
            // "\r\r\n" is replaced before "\r\n" and "\n" so each line break becomes a single
            // space: "a\r\nb" gives "a b". Backslashes are doubled before quotes are escaped, so
            // the backslash added in front of a quote is not doubled again: say "hi" becomes say
            // \"hi\".
            return prompt.Replace("\r\r\n", " ").Replace("\r\n", " ").Replace("\n", " ").Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        private string CreateJsonRequest(byte[] imageBytes, string prompt)
        {
            // Expects an already escaped prompt. The image is always labelled image/jpeg and sent
            // base64-encoded in a data URL, so each 3 input bytes grow to 4 characters. The model
            // and max_tokens are fixed.
            return $@"{{
    ""model"": ""gpt-4o"",
    ""messages"": [
        {{
            ""role"": ""system"",
            ""content"": [
                {{
                    ""type"": ""text"",
                    ""text"": ""{prompt}""
                }}
            ]
        }},
        {{
            ""role"": ""user"",
            ""content"": [
               {{
                    ""type"": ""image_url"",
                    ""image_url"": {{
                        ""url"": ""data:image/jpeg;base64,{Convert.ToBase64String(imageBytes)}""
                    }}
                }}
            ]
        }}
    ],
    ""max_tokens"": 4096
}}";
        }

        private string CreateConnectJsonRequest()
        {
            // Unlike the image request, the prompt goes in as the user message's plain string
            // content under a fixed system text, and no image is attached.
            return $@"{{
    ""model"": ""gpt-4o"",
    ""messages"": [
        {{
            ""role"": ""system"",
            ""content"": [
                {{
                    ""type"": ""text"",
                    ""text"": ""You are a helpful assistant""
                }}
            ]
        }},
        {{
            ""role"": ""user"",
            ""content"": ""{EscapePrompt(RequestSetting.Prompt)}""
        }}
    ],
    ""max_tokens"": 4096
}}";
        }
    }
}
