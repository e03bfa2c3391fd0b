using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Velvirex.SyncSide
{
    /// <summary>
    /// A thin client for the MoveIT Transfer REST API under ConnectionInfo.ApiUrlBase. Login gets
    /// a bearer token, which every other call sends on its own request message, so calls that run
    /// side by side don't share headers.
    /// </summary>
    public class MoveITConnector : IDisposable
    {
        public class ConnectionInfo
        {
            public string ApiUrlBase { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
        }

        public enum PostContentType
        {
            Json,
            Multipart
        }

        private readonly ConnectionInfo _info;
        private readonly HttpClient _client;
        private MoveITTokenInfo _token;
        private DateTime _tokenExpires;

        public MoveITConnector(ConnectionInfo info)
        {
            _info = info;
            _client = new HttpClient();
            // Without an address every call fails, which IsOnline reports as a failed response.
            if (!string.IsNullOrEmpty(info.ApiUrlBase)) _client.BaseAddress = new Uri(info.ApiUrlBase.TrimEnd('/') + "/");
        }

        /// <summary>
        /// True once the token from the last login has expired.
        /// </summary>
        public bool NeedsRefresh => _token != null && DateTime.UtcNow >= _tokenExpires;

        /// <summary>
        /// Gets a new token with the password grant. An error reply, or a request that fails,
        /// throws with its text.
        /// </summary>
        public void Login()
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", _info.UserName },
                { "password", _info.Password }
            });
            using (var response = _client.PostAsync("token", form).GetAwaiter().GetResult())
            {
                var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var token = string.IsNullOrWhiteSpace(body) ? new MoveITTokenInfo() : JsonConvert.DeserializeObject<MoveITTokenInfo>(body);
                if (token.IsError) throw new Exception("MoveIT login failed: " + token.Error + ": " + token.Error_Description);
                response.EnsureSuccessStatusCode();

                _token = token;
                _tokenExpires = DateTime.UtcNow.AddSeconds(token.Expires_In);
            }
        }

        public async Task<T> GetAsync<T>(string path)
        {
            using (var response = await SendAsync(HttpMethod.Get, path, null))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Multipart sends data, a byte[], as the form file "file" named fileName; Json sends data
        /// as a JSON body. The reply body is read into T whatever the status, so an error body
        /// (errorCode, details) reaches the caller.
        /// </summary>
        public async Task<T> PostAsync<T>(string path, object data, PostContentType type, string fileName)
        {
            HttpContent content;
            if (type == PostContentType.Multipart)
            {
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent((byte[])data), "file", fileName);
                content = form;
            }
            else
            {
                content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            }

            using (var response = await SendAsync(HttpMethod.Post, path, content))
            {
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task<byte[]> GetByteArrayAsync(string path)
        {
            using (var response = await SendAsync(HttpMethod.Get, path, null))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public async Task DeleteAsync(string path)
        {
            using (var response = await SendAsync(HttpMethod.Delete, path, null))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, HttpContent content)
        {
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token?.Access_Token);
            return _client.SendAsync(request);
        }
    }
}
