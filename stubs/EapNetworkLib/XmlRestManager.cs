// Part of the stand-in for the outside network library EapNetworkLib: XML documents fetched
// from a device's web services over HTTP(S).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Xml;

namespace EapNetworkLib
{
    public enum XmlRestOperationType
    {
        HttpGet
    }

    public class XmlRestSetting
    {
        public XmlRestSetting(string path, string xpath, string ticketId, string urn)
        {
            Path = path;
            XPath = xpath;
            TicketId = ticketId;
            Urn = urn;
        }

        public string Path { get; }
        public string XPath { get; }
        public string TicketId { get; }
        public string Urn { get; }
        public int Port { get; set; } = 443;
        public string Scheme { get; set; } = "https";
        public XmlRestOperationType GetOperation { get; set; }
        public NetLibDeviceCredentials DeviceCredentials { get; set; } = new NetLibDeviceCredentials();
        public bool Verify { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Milliseconds to wait before the request.
        /// </summary>
        public int GetDelay { get; set; }
    }

    public class XmlRestManager
    {
        /// <summary>
        /// The header that tells the device which of its services is asked for.
        /// </summary>
        public const string kSERVICE_URN_HEADER = "X-Service-Urn";

        private static readonly HttpClient ValidatingClient = new HttpClient(new SocketsHttpHandler());
        private static readonly HttpClient TrustingClient = new HttpClient(new SocketsHttpHandler
        {
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true
            }
        });

        /// <summary>
        /// GETs Scheme://host:Port/Path and returns the response text when XPath is ".", otherwise
        /// the outer XML of the first node the XPath selects (null when none). A failed request or
        /// a non-success status throws HttpRequestException.
        /// </summary>
        public string GetSettingValue(DeviceAddress address, XmlRestSetting setting)
        {
            if (setting.GetDelay > 0)
                Thread.Sleep(setting.GetDelay);

            var uri = new UriBuilder(setting.Scheme, address.HostAddress, setting.Port, setting.Path).Uri;
            using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                request.Content = new ByteArrayContent(Array.Empty<byte>());
                foreach (KeyValuePair<string, string> header in setting.Headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                request.Headers.TryAddWithoutValidation(kSERVICE_URN_HEADER, setting.Urn);
                request.Headers.ConnectionClose = !setting.KeepAlive;

                HttpClient client = setting.DeviceCredentials.RequireValidTLSCertificate ? ValidatingClient : TrustingClient;
                using (HttpResponseMessage response = client.Send(request))
                {
                    response.EnsureSuccessStatusCode();
                    string text;
                    using (var reader = new System.IO.StreamReader(response.Content.ReadAsStream()))
                        text = reader.ReadToEnd();

                    if (setting.XPath == ".")
                        return text;

                    var doc = new XmlDocument();
                    doc.LoadXml(text);
                    return doc.SelectSingleNode(setting.XPath)?.OuterXml;
                }
            }
        }
    }
}
