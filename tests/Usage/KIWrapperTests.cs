/*
 * Tests KIWrapper against a local HttpListener that plays a chat completions endpoint. Serve
 * records the path, Authorization header and body of the latest request, and answers with the
 * current status and answer, which a test may change before calling. Request parses the recorded
 * body and checks the path and the model. Each test gets a fresh instance, server and port, and
 * Dispose closes the listener, which ends Serve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using de.solleNix.paperCMD.Api.Usage.KI;
using de.solleNix.paperCMD.Api.Usage.Setting;
using RestSharp;
using Xunit;

namespace paperCMD.Tests.Usage
{
    public class KIWrapperTests : IDisposable
    {
        // A quote, a line break and a backslash: all must reach the server as the prompt's text.
        const string Prompt = "Read the \"number\"\nlike \\d+";
        /// <summary>
        /// What the server should receive: the line break becomes a space, while the quote and the
        /// backslash stay.
        /// </summary>
        const string SentPrompt = "Read the \"number\" like \\d+";
        /// <summary>
        /// A minimal completion whose first choice holds "Invoice 4711".
        /// </summary>
        const string Reply = "{\"id\":\"c1\",\"object\":\"chat.completion\",\"created\":1700000000,\"model\":\"gpt-4o\","
            + "\"choices\":[{\"index\":0,\"message\":{\"role\":\"assistant\",\"content\":\"Invoice 4711\"},\"finish_reason\":\"stop\"}]}";

        readonly HttpListener listener = new HttpListener();
        readonly KIRequestSetting setting;
        int status = 200;
        string answer = Reply, path, authorization, body;

        public KIWrapperTests()
        {
            // Binding port 0 finds a free port, which is released again so HttpListener can take
            // it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() => Serve());
            // Server and Port together form the base address the wrapper sends to.
            setting = new KIRequestSetting(0) { Prompt = Prompt, KiServerSetting = new KIServerSetting { Identifier = "ki", Server = "http://127.0.0.1", Port = port } };
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // Close in Dispose makes GetContext throw, which ends the loop.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                path = context.Request.Url.AbsolutePath;
                authorization = context.Request.Headers["Authorization"];
                body = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();

        /// <summary>
        /// Walks the parsed JSON: an int indexes a list and a string keys a dictionary, as in
        /// ("messages", 0, "content", 0, "text").
        /// </summary>
        static object At(object json, params object[] keys)
        {
            foreach (object key in keys)
                json = key is int i ? ((IList<object>)json)[i] : ((IDictionary<string, object>)json)[(string)key];
            return json;
        }

        object Request()
        {
            Assert.Equal("/v1/chat/completions", path);
            object json = SimpleJson.DeserializeObject(body);
            Assert.Equal("gpt-4o", At(json, "model"));
            return json;
        }

        [Fact]
        public void QueryKI_PostsPromptAndImage_ReturnsFirstReplyText()
        {
            byte[] image = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };

            // The API key is given beside the setting, not inside it.
            string text = new KIWrapper(setting, "sk-test").QueryKI(image);

            Assert.Equal("Invoice 4711", text);
            Assert.Equal("Bearer sk-test", authorization);
            object json = Request();
            Assert.Equal(SentPrompt, At(json, "messages", 0, "content", 0, "text"));
            // The image goes as a base64 data URL in the second message.
            Assert.Equal("data:image/jpeg;base64," + Convert.ToBase64String(image), At(json, "messages", 1, "content", 0, "image_url", "url"));
        }

        [Fact]
        public void QueryKI_WithoutKey_ReturnsErrorWithServerAnswer()
        {
            status = 401;
            answer = "{\"error\":{\"message\":\"Incorrect API key provided\"}}";

            // Without a key the header carries only the scheme, possibly with trailing space,
            // hence the Trim below.
            string text = new KIWrapper(setting).QueryKI(new byte[] { 1 });

            // A failing status yields "ERROR: " followed by the server's body.
            Assert.Equal("ERROR: " + answer, text);
            Assert.Equal("Bearer", authorization.Trim());
        }

        [Theory]
        [InlineData(200, KIHttpResponseEnum.Success)]
        [InlineData(401, KIHttpResponseEnum.InvalidApiKey)]
        [InlineData(404, KIHttpResponseEnum.ModelNotAccessible)]
        [InlineData(429, KIHttpResponseEnum.ToManyRequests)]
        [InlineData(500, KIHttpResponseEnum.UnexpectedError)]
        public void TryConnect_MapsStatus(int code, KIHttpResponseEnum expected)
        {
            status = code;

            Assert.Equal(expected, KIWrapper.TryConnect(setting, "sk-test"));
            Assert.Equal("Bearer sk-test", authorization);
            object json = Request();
            // Here the prompt goes in the second message as a plain string, after a fixed system
            // line, unlike QueryKI's content list.
            Assert.Equal("You are a helpful assistant", At(json, "messages", 0, "content", 0, "text"));
            Assert.Equal(SentPrompt, At(json, "messages", 1, "content"));
        }
    }
}
