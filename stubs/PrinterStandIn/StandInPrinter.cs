// The stand-in printer: answers SNMP v1/v2c GET and GETNEXT on <address>:161/udp from a walk
// file, and HTTPS GETs on <address>:7627 with the XML file of the web service a request names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

using EapNetworkLib;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace PrinterStandIn
{
    public sealed class StandInPrinter : IDisposable
    {
        private const int kSNMP_PORT = 161;
        private const int kWS_PORT = 7627;
        private const string kSERVICE_URN_HEADER = XmlRestManager.kSERVICE_URN_HEADER;
        private const string kWS_CONTENT_TYPE = "application/soap+xml";

        private readonly IPAddress _address;
        private readonly string _walkFile;
        private readonly string _wsFolder;

        private SortedList<ulong[], SnmpVarBind> _objects;
        private Socket _snmpSocket;
        private Thread _snmpThread;
        private WebApplication _web;
        private volatile bool _stopping;

        public StandInPrinter(string address, string walkFile, string wsFolder)
        {
            _address = IPAddress.Parse(address);
            _walkFile = walkFile;
            _wsFolder = wsFolder;
        }

        /// <summary>
        /// Reads the walk file, binds both listeners and returns once they are ready.
        /// </summary>
        public void Start()
        {
            _objects = WalkFile.Load(_walkFile);

            _snmpSocket = new Socket(_address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            _snmpSocket.Bind(new IPEndPoint(_address, kSNMP_PORT));
            _snmpThread = new Thread(serveSnmp) { IsBackground = true, Name = "stand-in SNMP " + _address };
            _snmpThread.Start();

            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore();
            X509Certificate2 certificate = createCertificate();
            builder.WebHost.ConfigureKestrel(options =>
                options.Listen(_address, kWS_PORT, listen => listen.UseHttps(certificate)));
            _web = builder.Build();
            _web.Run(serveWs);
            _web.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            _stopping = true;
            _snmpSocket?.Close();
            _snmpThread?.Join();
            if (_web != null)
            {
                _web.StopAsync().GetAwaiter().GetResult();
                ((IDisposable)_web).Dispose();
            }
        }

        private void serveSnmp()
        {
            var buffer = new byte[65536];
            EndPoint from = new IPEndPoint(_address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
            while (true)
            {
                int length;
                try
                {
                    length = _snmpSocket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    // A closed socket ends the loop; an ICMP error from an earlier reply does not.
                    if (_stopping)
                        return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                SnmpMessage request;
                try
                {
                    request = SnmpMessage.Decode(buffer, length);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    continue;
                }
                if (request.PduType == SnmpMessage.kPDU_RESPONSE)
                    continue;

                try
                {
                    _snmpSocket.SendTo(answer(request).Encode(), from);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// GET takes the object itself, GETNEXT the first object after the OID. A missing object
        /// is noSuchObject / endOfMibView in v2c and the noSuchName error (with the request's
        /// varbinds sent back) in v1.
        /// </summary>
        private SnmpMessage answer(SnmpMessage request)
        {
            // The community is copied into the answer and never checked, so a request with any
            // community string gets an answer; an SNMP agent drops requests whose community it
            // does not accept.
            var response = new SnmpMessage
            {
                Version = request.Version,
                Community = request.Community,
                PduType = SnmpMessage.kPDU_RESPONSE,
                RequestId = request.RequestId
            };
            // Every decoded PDU other than GET, after the skipped responses, is answered as
            // GETNEXT. A SET is therefore never applied, and a GETBULK gets one next object per
            // varbind with no repetitions. An SNMP agent would apply the set, or repeat each
            // varbind up to max-repetitions.
            bool isGet = request.PduType == SnmpMessage.kPDU_GET;

            for (int i = 0; i < request.VarBinds.Count; i++)
            {
                string oid = request.VarBinds[i].Oid;
                SnmpVarBind found = isGet ? get(oid) : getNext(oid);
                if (found != null)
                {
                    response.VarBinds.Add(found);
                }
                else if (request.Version == SnmpMessage.kVERSION_V2C)
                {
                    response.VarBinds.Add(new SnmpVarBind(oid, isGet ? SnmpOidType.NoSuchObject : SnmpOidType.EndOfMibView, Array.Empty<byte>()));
                }
                else
                {
                    response.ErrorStatus = SnmpMessage.kERROR_NO_SUCH_NAME;
                    response.ErrorIndex = i + 1;
                    response.VarBinds.Clear();
                    response.VarBinds.AddRange(request.VarBinds);
                    break;
                }
            }
            return response;
        }

        private SnmpVarBind get(string oid)
        {
            return _objects.TryGetValue(SnmpBer.ParseOid(oid), out SnmpVarBind vb) ? vb : null;
        }

        private SnmpVarBind getNext(string oid)
        {
            ulong[] key = SnmpBer.ParseOid(oid);
            IList<ulong[]> keys = _objects.Keys;
            int low = 0, high = keys.Count;
            while (low < high)
            {
                int mid = (low + high) / 2;
                if (OidComparer.Instance.Compare(keys[mid], key) <= 0)
                    low = mid + 1;
                else
                    high = mid;
            }
            return low < keys.Count ? _objects.Values[low] : null;
        }

        /// <summary>
        /// The XML file of the WS folder named by the last ':'-separated segment of the
        /// request's service URN, or 404.
        /// </summary>
        private async Task serveWs(HttpContext context)
        {
            if (!HttpMethods.IsGet(context.Request.Method))
            {
                context.Response.StatusCode = StatusCodes.Status405MethodNotAllowed;
                return;
            }

            string urn = context.Request.Headers[kSERVICE_URN_HEADER].ToString();
            string service = urn.Substring(urn.LastIndexOf(':') + 1);
            string file = Path.Combine(_wsFolder, service + ".xml");
            if (service.Length == 0 || Path.GetFileName(service) != service || !File.Exists(file))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            context.Response.ContentType = kWS_CONTENT_TYPE;
            await context.Response.SendFileAsync(file);
        }

        /// <summary>
        /// A self-signed server certificate for the address, exported and reloaded as PFX so
        /// Kestrel can use its private key on Linux.
        /// </summary>
        private X509Certificate2 createCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=stand-in printer " + _address, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(_address);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                    new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
            }
        }
    }
}
