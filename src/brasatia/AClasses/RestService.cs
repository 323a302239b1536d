/*
 * Holds one logged-in HTTP session with the ERP: the constructor logs in through Post, the cookie
 * container carries the session cookie on every later request, and Dispose logs out before
 * releasing the client. All requests go through Send, which reads the body and throws on a
 * non-success status with the method, path, status code and body in the message.
 */
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace brasatia.AClasses
{
    public class RestService : IDisposable
    {
        private HttpClient _client;

        public RestService(string url, string username, string password, string tenant, string locale, string branch = null)
        {
            // Without the cookie container the login cookie would not be sent back, and the stub
            // ERP refuses such calls with 401.
            _client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            _client.BaseAddress = new Uri(url.TrimEnd('/') + "/");
            Post("entity/auth/login", new { name = username, password = password, company = tenant, branch = branch, locale = locale });
        }

        public string Send(HttpMethod method, string path, HttpContent content)
        {
            var response = _client.Send(new HttpRequestMessage(method, path) { Content = content });
            var body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception($"{method} {path} was refused ({(int)response.StatusCode}): {body}");
            return body;
        }

        public string Post(string path, object entity)
        {
            return Send(HttpMethod.Post, path, Json(entity));
        }

        public T Put<T>(string path, T entity)
        {
            return JsonConvert.DeserializeObject<T>(Send(HttpMethod.Put, path, Json(entity)));
        }

        private static StringContent Json(object entity)
        {
            var settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            return new StringContent(JsonConvert.SerializeObject(entity, settings), Encoding.UTF8, "application/json");
        }

        public void Dispose()
        {
            Post("entity/auth/logout", new { });
            _client.Dispose();
        }
    }
}
