/*
 * STAND-IN for DotNet4.Utilities.HttpHelper, which is not served here: the members BookingController
 * uses, as a plain HTTP client on HttpWebRequest (method, headers, host, user agent, accept,
 * content type, form post data; the answer's text decoded in its own charset, else UTF-8).
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace DotNet4.Utilities
{
    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        /// <summary>
        /// 返回内容的编码，为空时按响应的字符集
        /// </summary>
        public Encoding Encoding { get; set; }
        public string Host { get; set; }
        public string UserAgent { get; set; }
        public string Accept { get; set; }
        public string ContentType { get; set; }
        public string Postdata { get; set; }
        public WebHeaderCollection Header { get; set; }
    }

    public class HttpResult
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Html { get; set; }
    }

    public class HttpHelper
    {
        public HttpResult GetHtml(HttpItem item)
        {
            var result = new HttpResult();
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(item.URL);
                request.Method = item.Method;
                if (item.Header != null)
                {
                    request.Headers.Add(item.Header);
                }
                if (!string.IsNullOrEmpty(item.Host))
                {
                    request.Host = item.Host;
                }
                request.UserAgent = item.UserAgent;
                request.Accept = item.Accept;
                request.ContentType = item.ContentType;
                if (!string.IsNullOrEmpty(item.Postdata) && item.Method.ToUpper() == "POST")
                {
                    var body = Encoding.UTF8.GetBytes(item.Postdata);
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                {
                    result.StatusCode = response.StatusCode;
                    var encoding = item.Encoding;
                    if (encoding == null)
                    {
                        encoding = string.IsNullOrEmpty(response.CharacterSet) ? Encoding.UTF8 : Encoding.GetEncoding(response.CharacterSet);
                    }
                    using (var reader = new StreamReader(response.GetResponseStream(), encoding))
                    {
                        result.Html = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                result.Html = ex.Message;
            }
            return result;
        }
    }
}
