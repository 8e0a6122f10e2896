// Stand-in BI server (not a real BI server): one request and its answer, with the readers and writers
// the tool handlers share.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace BIServer
{
    public sealed class Exchange
    {
        private string body;
        private byte[] bodyBytes;
        private NameValueCollection form;

        public Exchange(HttpListenerContext context, Server server)
        {
            Context = context;
            Server = server;
            Query = HttpUtility.ParseQueryString(context.Request.Url.Query);
        }

        public HttpListenerContext Context { get; }
        public Server Server { get; }
        public Content Content => Server.Content;
        public Sessions Sessions => Server.Sessions;
        public string Method => Context.Request.HttpMethod;
        /// <summary>The path without the query, decoded.</summary>
        public string Path => Uri.UnescapeDataString(Context.Request.Url.AbsolutePath);
        /// <summary>The raw query string without its '?' (saw.dll-style URLs start with a bare verb such as "Dashboard").</summary>
        public string RawQuery => Context.Request.Url.Query.TrimStart('?');
        public NameValueCollection Query { get; }

        public string Header(string name) => Context.Request.Headers[name];

        public string Cookie(string name) => Context.Request.Cookies[name]?.Value;

        public byte[] BodyBytes
        {
            get
            {
                if (bodyBytes == null)
                    using (var memory = new MemoryStream())
                    {
                        if (Context.Request.HasEntityBody) Context.Request.InputStream.CopyTo(memory);
                        bodyBytes = memory.ToArray();
                    }
                return bodyBytes;
            }
        }

        public string Body => body ?? (body = (Context.Request.ContentEncoding ?? Encoding.UTF8).GetString(BodyBytes));

        /// <summary>A form field from the body (url-encoded) or, failing that, from the query.</summary>
        public string Field(string name)
        {
            if (form == null)
                form = (Context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase)
                    ? HttpUtility.ParseQueryString(Body) : new NameValueCollection();
            return form[name] ?? Query[name];
        }

        public void SetCookie(string name, string value) =>
            Context.Response.Headers.Add(HttpResponseHeader.SetCookie, name + "=" + value + "; Path=/");

        public void SetHeader(string name, string value) => Context.Response.Headers[name] = value;

        public void Bytes(int status, string contentType, byte[] data)
        {
            Context.Response.StatusCode = status;
            Context.Response.ContentType = contentType;
            Context.Response.ContentLength64 = data.Length;
            Context.Response.OutputStream.Write(data, 0, data.Length);
        }

        public void Text(int status, string contentType, string text) =>
            Bytes(status, contentType + (contentType.Contains("charset") ? "" : "; charset=utf-8"), Encoding.UTF8.GetBytes(text));

        public void Json(int status, object value) => Text(status, "application/json", JsonConvert.SerializeObject(value));

        public void Xml(int status, string xml) => Text(status, "application/xml", xml);

        /// <summary>A SOAP 1.1 answer: 200 with the envelope, or 500 when it holds a fault.</summary>
        public void Soap(string envelope, bool fault = false) => Text(fault ? 500 : 200, "text/xml", envelope);
    }
}
