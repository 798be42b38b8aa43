/*
 * Wraps a single HTTP request: a RestClient gets a URL, verb, content type and optional body from
 * its constructors or properties, and MakeRequest sends it with HttpWebRequest and returns the
 * response body as a string. Each constructor that takes an endpoint appends it to the static base
 * URL, so changing Rest_Url before construction redirects the clients created afterwards. A body
 * is written only for POST and PUT. A non-200 status, or any exception while reading the response,
 * yields an empty string instead of an error.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Com._welnoza.ClientSetup
{
    /// <summary>
    /// Http 请求方式
    /// </summary>
    public enum HttpVerb
    {
        GET,
        POST,
        PUT
    }
    public class RestClient
    {
        /// <summary>
        /// Base URL shared by all instances; the endpoint constructors concatenate onto it directly
        /// with no separator added, so the base must end with a slash.
        /// </summary>
        public static string Rest_Url = "http://api.example/api/";
        /// <summary>
        /// 请求地址
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// 请求方法
        /// </summary>
        public HttpVerb Method { get; set; }
        /// <summary>
        /// 内容类型
        /// </summary>
        public string ContentType { get; set; }
        /// <summary>
        /// 直接写入http body内容
        /// </summary>
        public string PostData { get; set; }

        /// <summary>
        /// Defaults are the bare base URL, GET, JSON content type and an empty body, which
        /// MakeRequest treats as no body.
        /// </summary>
        public RestClient()
        {
            EndPoint = Rest_Url;
            Method = HttpVerb.GET;
            ContentType = "application/json";
            PostData = "";
        }
        public RestClient(string endpoint)
        {
            EndPoint = Rest_Url+endpoint;
            Method = HttpVerb.GET;
            ContentType = "application/json";
            PostData = "";
        }
        public RestClient(string endpoint, HttpVerb method)
        {
            EndPoint = Rest_Url + endpoint;
            Method = method;
            ContentType = "application/json";
            PostData = "";
        }
        public RestClient(string endpoint, HttpVerb method, string postData)
        {
            EndPoint = Rest_Url + endpoint;
            Method = method;
            ContentType = "application/json";
            PostData = postData;
        }
        /// <summary>
        /// Sends synchronously and returns the body text. ContentLength starts at 0 and is replaced
        /// by the UTF-8 byte count only when a body is written, e.g. "héllo" gives 6 bytes, not 5
        /// characters.
        /// </summary>
        public string MakeRequest()
        {
            var request = (HttpWebRequest)WebRequest.Create(EndPoint);
            request.Method = Method.ToString();
            request.ContentLength = 0;
            request.ContentType = ContentType;

            // The body is sent only for POST or PUT with non-empty data; a GET with PostData set
            // sends no body.
            if (!string.IsNullOrEmpty(PostData) && Method == HttpVerb.POST)
            {
                var encoding = new UTF8Encoding();
                var bytes = Encoding.GetEncoding("utf-8").GetBytes(PostData);
                request.ContentLength = bytes.Length;

                using (var writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }

            if (!string.IsNullOrEmpty(PostData) && Method == HttpVerb.PUT)
            {
                var encoding = new UTF8Encoding();
                var bytes = Encoding.GetEncoding("utf-8").GetBytes(PostData);
                request.ContentLength = bytes.Length;

                using (var writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var responseValue = string.Empty;
                    // A successful status other than 200, such as 201 or 204, is thrown here and
                    // caught below, so it also ends as an empty string.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new ApplicationException(string.Format("Request failed. Received HTTP {0}", response.StatusCode));
                    }
                    using (var responseStream = response.GetResponseStream())
                    {
                        if (responseStream != null)
                            using (var reader = new StreamReader(responseStream))
                            {
                                responseValue = reader.ReadToEnd();
                            }
                    }

                    return responseValue;
                }
            }
            catch (Exception ex)
            {
                // A failed request and an empty response body both return an empty string, so
                // callers cannot tell them apart.
                return "";
            }
        }
    }

}
