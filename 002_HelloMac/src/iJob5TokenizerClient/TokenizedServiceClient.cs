using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using iJob5Tokenizer;

namespace iJob5TokenizerClient
{
    /// <summary>
    /// Asks the notes service for one operation; each request carries a fresh token.
    /// </summary>
    public static class TokenizedServiceClient
    {
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Gives whether the service answered with success, and the text of its reply.
        /// </summary>
        public static (bool Success, string Reply) Get(string baseUrl, string operation, (string Name, string Value)[] parameters, CancellationToken token)
        {
            string query = "token=" + Uri.EscapeDataString(Tokenizer.MakeTokenSingleString())
                           + string.Concat(parameters.Select(p => "&" + p.Name + "=" + Uri.EscapeDataString(p.Value ?? "")));

            using (var response = _http.Send(new HttpRequestMessage(HttpMethod.Get, baseUrl + "/" + operation + "?" + query), token))
            using (var reader = new StreamReader(response.Content.ReadAsStream(token)))
            {
                return (response.IsSuccessStatusCode, reader.ReadToEnd());
            }
        }
    }
}
