/*
 * Sends HTTP requests to a web API and turns each response body into a typed object through the
 * injected JSON service. Every public verb builds the full URL with GetRequestUrl, merges caller
 * headers over the defaults in DefaultHeaders, and uses a fresh HttpClient from CreateHttpClient
 * that is disposed along with its response. ThrowIfNotSuccess then raises on error statuses the
 * caller did not list as ignorable, and ConvertResponseToData deserializes the body. POST and PUT
 * go through private overloads that take ready HttpContent and a cancellation token.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Net.Http;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Net.Http.Headers;
using MagnuM.Services.Json;
using Newtonsoft.Json;

namespace MagnuM.Services.Rest
{
    public class RestService : IRestService
    {
        #region Consts

        /// <summary>
        /// Per-request timeout in milliseconds (30 seconds); a request that runs longer is
        /// cancelled by HttpClient and surfaces as a TaskCanceledException.
        /// </summary>
        const int REQUEST_TIMEOUT = 30000;

        #endregion Consts

        #region Constructors
        readonly IJsonService _jsonService;
        /// <summary>
        /// BaseUrl has a private setter and is assigned only here; it ends with a slash, so
        /// relative resources are appended to it directly.
        /// </summary>
        public RestService(IJsonService jsonService)
        {
            var defaultApiUrl = "https://gps.tracking.example/1.0/";

            BaseUrl = defaultApiUrl;


            _jsonService = jsonService;

        }
        #endregion

        #region Properties

        public string BaseUrl { get; private set; }

        #endregion Properties  

        #region Implementations GET, PUT, POST, DELETE
        /// <summary>
        /// GET sends no body, so requestBody must be null or a sequence of key/value pairs, which
        /// becomes the query string; any other type throws ArgumentException before any request is
        /// made.
        /// </summary>
        public async Task<T> GetAsync<T>(
            string resource,
            object requestBody,
            IDictionary<string, string> additioalHeaders = null,
            params HttpStatusCode[] statusCodesForIgnore)
        {
            if (requestBody != null && !(requestBody is IEnumerable<KeyValuePair<string, string>>))
            {
                throw new ArgumentException(nameof(requestBody));
            }

            using (var client = CreateHttpClient(DefaultHeaders(additioalHeaders)))
            {
                using (var response = await client.GetAsync(GetRequestUrl(this.BaseUrl,
                                                                     resource,
                                                                     requestBody as IEnumerable<KeyValuePair<string, string>>)))
                {
                    // When the status is in statusCodesForIgnore, the error body still goes on to
                    // ConvertResponseToData and is deserialized as T.
                    ThrowIfNotSuccess(response, statusCodesForIgnore);
                    return await ConvertResponseToData<T>(response);
                }
            }
        }

        /// <summary>
        /// Unlike PostAsync, this always serializes requestBody to JSON, even when it is a
        /// key/value sequence or an HttpContent.
        /// </summary>
        public Task<T> PutAsync<T>(
            string resource,
            object requestBody,
            IDictionary<string, string> additioalHeaders = null,
            params HttpStatusCode[] statusCodesForIgnore)
        {
            string strBody = _jsonService.SerializeObject(requestBody);

            var content = new StringContent(strBody, System.Text.Encoding.UTF8, "application/json");

            return PutAsync<T>(resource, content, CancellationToken.None, additioalHeaders, statusCodesForIgnore);
        }

        /// <summary>
        /// HttpClient.DeleteAsync takes no content, so a request message is built by hand to carry
        /// the JSON body; no query parameters are added.
        /// </summary>
        public async Task<T> DeleteAsync<T>(
            string resource,
            object requestBody,
            IDictionary<string, string> additioalHeaders = null,
            params HttpStatusCode[] statusCodesForIgnore)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additioalHeaders)))
            {
                var jsonBody = _jsonService.SerializeObject(requestBody);

                var content = new StringContent(jsonBody, System.Text.Encoding.UTF8, "application/json");

                using (var request = new HttpRequestMessage
                {
                    Content = content,
                    Method = HttpMethod.Delete,
                    RequestUri = new Uri(GetRequestUrl(this.BaseUrl, resource))
                })
                {
                    using (var response = await client.SendAsync(request))
                    {
                        ThrowIfNotSuccess(response, statusCodesForIgnore);
                        return await ConvertResponseToData<T>(response);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the body format from the runtime type of requestBody: an HttpContent is sent as
        /// is, a key/value sequence becomes form-urlencoded content, and anything else, null
        /// included, is sent as the JSON serialized at the top.
        /// </summary>
        public Task<T> PostAsync<T>(
            string resource,
            object requestBody,
            IDictionary<string, string> additioalHeaders = null,
            params HttpStatusCode[] statusCodesForIgnore)
        {
            string strBody = _jsonService.SerializeObject(requestBody);

            HttpContent content = requestBody as HttpContent;

            if (requestBody is IEnumerable<KeyValuePair<string, string>>)
            {
                content = new FormUrlEncodedContent(requestBody as IEnumerable<KeyValuePair<string, string>>);
            }

            if (content == null)
            {
                content = new StringContent(strBody, System.Text.Encoding.UTF8, "application/json");
            }

            return PostAsync<T>(resource, content, CancellationToken.None, additioalHeaders, statusCodesForIgnore);
        }

        /// <summary>
        /// The public PostAsync passes CancellationToken.None, so the check after the response only
        /// acts for callers that supply a real token; the private PutAsync below works the same way
        /// with PUT.
        /// </summary>
        private async Task<T> PostAsync<T>(
            string resource,
            HttpContent content,
            CancellationToken cancellationToken,
            IDictionary<string, string> additioalHeaders = null,
            params HttpStatusCode[] statusCodesForIgnore)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additioalHeaders)))
            {
                using (var response = await client.PostAsync(GetRequestUrl(this.BaseUrl, resource), content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    ThrowIfNotSuccess(response, statusCodesForIgnore);
                    return await ConvertResponseToData<T>(response);
                }
            }
        }

        private async Task<T> PutAsync<T>(
    string resource,
    HttpContent content,
    CancellationToken cancellationToken,
    IDictionary<string, string> additioalHeaders = null,
    params HttpStatusCode[] statusCodesForIgnore)
        {
            using (var client = CreateHttpClient(DefaultHeaders(additioalHeaders)))
            {
                using (var response = await client.PutAsync(GetRequestUrl(this.BaseUrl, resource), content, cancellationToken))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    ThrowIfNotSuccess(response, statusCodesForIgnore);
                    return await ConvertResponseToData<T>(response);
                }
            }
        }

        /// <summary>
        /// Only JsonReaderException is wrapped, as an InvalidDataException that carries the raw
        /// body; other exceptions from the deserializer propagate unchanged.
        /// </summary>
        private async Task<T> ConvertResponseToData<T>(HttpResponseMessage response)
        {
            string json = await response.Content.ReadAsStringAsync();

            try
            {
                return _jsonService.DeserializeObject<T>(json);
            }
            catch (JsonReaderException ex)
            {
                throw new InvalidDataException($"Fail parse data:\n{json}", ex);
            }
        }

        /// <summary>
        /// Does nothing for 2xx statuses. For any other status that is not listed,
        /// EnsureSuccessStatusCode throws HttpRequestException. Example: a 404 with
        /// statusCodesForIgnore = { NotFound } passes through to parsing.
        /// </summary>
        private static void ThrowIfNotSuccess(HttpResponseMessage response, HttpStatusCode[] statusCodesForIgnore)
        {
            if (!response.IsSuccessStatusCode && !statusCodesForIgnore.Contains(response.StatusCode))
            {
                response.EnsureSuccessStatusCode();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns an empty string for null or no pairs. Otherwise it writes a leading '?' and
        /// '&amp;' between pairs, URL-encoding keys and values. Example: (q, "a b"), (n, "1") gives
        /// "?q=a+b&amp;n=1".
        /// </summary>
        internal string BuildParametersString(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            if (parameters == null || !parameters.Any())
            {
                return string.Empty;
            }

            var sb = new StringBuilder("?");

            var hasPrevious = false;

            foreach (var param in parameters)
            {
                if (hasPrevious)
                {
                    sb.Append('&');
                }

                var key = WebUtility.UrlEncode(param.Key);
                var value = WebUtility.UrlEncode(param.Value);

                sb.Append(key + "=" + value);

                hasPrevious = true;
            }

            return sb.ToString();
        }
        /// <summary>
        /// An absolute resource is used verbatim with the query appended, so callers can reach
        /// hosts other than BaseUrl. A relative one is joined to host with no slash handling, so
        /// "cars" becomes BaseUrl + "cars".
        /// </summary>
        internal string GetRequestUrl(string host, string resource, IEnumerable<KeyValuePair<string, string>> parameters = null)
        {
            string url = string.Empty;
            string ParBody = BuildParametersString(parameters);

            if(Uri.IsWellFormedUriString(resource, UriKind.Absolute))
            {
                url = resource + ParBody;
            }
            else
            {
                url = host + resource + ParBody;
            }    

            return url;
        }

        /// <summary>
        /// Starts from the User-Agent and Accept defaults; additioalHeaders replaces them on an
        /// exact key match or adds new keys.
        /// </summary>
        private IDictionary<string, string> DefaultHeaders(IDictionary<string, string> additioalHeaders = null)
        {
            var defaultHedaers = new Dictionary<string, string>
            {
                { "User-Agent", "Mobile" },
                { "Accept", "application/json" }
            };

            if (additioalHeaders != null)
            {
                foreach (var item in additioalHeaders)
                {
                    defaultHedaers[item.Key] = item.Value;
                }
            }

            return defaultHedaers;
        }

        /// <summary>
        /// Each header goes into DefaultRequestHeaders, whose Add validates names, so a content
        /// header such as Content-Type passed here throws InvalidOperationException.
        /// </summary>
        private HttpClient CreateHttpClient(IDictionary<string, string> headerParams = null)
        {
            var httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMilliseconds(REQUEST_TIMEOUT),
            };

            if (headerParams != null)
            {
                foreach(var param in headerParams)
                {
                    httpClient.DefaultRequestHeaders.Add(param.Key, param.Value);
                }
            }   
            return httpClient;
        }
        #endregion

    }
}
