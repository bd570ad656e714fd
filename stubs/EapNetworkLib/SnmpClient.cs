// Part of the stand-in for the outside network library EapNetworkLib: an SNMPv1/v2c client for
// GET and GETNEXT over UDP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace EapNetworkLib
{
    public class SnmpClient
    {
        private const int kSNMP_PORT = 161;
        private const int kSEND_ATTEMPTS = 2;

        private static readonly string[] kErrorStatusNames =
        {
            "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genErr", "noAccess",
            "wrongType", "wrongLength", "wrongEncoding", "wrongValue", "noCreation",
            "inconsistentValue", "resourceUnavailable", "commitFailed", "undoFailed",
            "authorizationError", "notWritable", "inconsistentName"
        };

        private static int _nextRequestId = Random.Shared.Next(1, int.MaxValue / 2);

        private readonly DeviceAddress _address;
        private readonly SnmpSetting _setting;

        public SnmpClient(DeviceAddress address, SnmpSetting setting)
        {
            _address = address;
            _setting = setting;
        }

        public IList<SnmpResult> Get(IList<string> oids)
        {
            return query(SnmpMessage.kPDU_GET, oids);
        }

        public IList<SnmpResult> GetNext(IList<string> oids)
        {
            return query(SnmpMessage.kPDU_GET_NEXT, oids);
        }

        /// <summary>
        /// Asks for every OID in one request. An SNMPv1 noSuchName marks the OID at the error
        /// index unsupported, and the remaining OIDs are asked again, until none is left.
        /// </summary>
        private IList<SnmpResult> query(byte pduType, IList<string> oids)
        {
            if (_setting.Version == SnmpVersionType.SNMPV3)
                throw new SnmpException("SNMPv3 is not supported by this stand-in of EapNetworkLib (" + _address + ")");

            var results = new SnmpResult[oids.Count];
            var pending = new List<int>();
            for (int i = 0; i < oids.Count; i++)
                pending.Add(i);

            while (pending.Count > 0)
            {
                var request = new SnmpMessage
                {
                    Version = _setting.Version == SnmpVersionType.SNMPV1 ? SnmpMessage.kVERSION_V1 : SnmpMessage.kVERSION_V2C,
                    Community = _setting.DeviceCredentials.SnmpReadCommunityName ?? "",
                    PduType = pduType,
                    RequestId = System.Threading.Interlocked.Increment(ref _nextRequestId)
                };
                foreach (int i in pending)
                    request.VarBinds.Add(new SnmpVarBind(oids[i].Trim().TrimStart('.'), SnmpOidType.Null, Array.Empty<byte>()));

                SnmpMessage response = exchange(request);

                if (response.ErrorStatus == SnmpMessage.kERROR_NO_SUCH_NAME)
                {
                    int at = response.ErrorIndex - 1;
                    if (at < 0 || at >= pending.Count)
                        throw new SnmpException("SNMP error status noSuchName(2) from " + _address + " with error index " + response.ErrorIndex + " outside the request");
                    results[pending[at]] = new SnmpResult
                    {
                        Oid = request.VarBinds[at].Oid,
                        Type = pduType == SnmpMessage.kPDU_GET ? SnmpOidType.NoSuchObject : SnmpOidType.EndOfMibView,
                        Value = "",
                        Bytes = Array.Empty<byte>(),
                        Unsupported = true
                    };
                    pending.RemoveAt(at);
                    continue;
                }
                if (response.ErrorStatus != 0)
                {
                    string name = response.ErrorStatus > 0 && response.ErrorStatus < kErrorStatusNames.Length
                        ? kErrorStatusNames[response.ErrorStatus] : "unknown";
                    throw new SnmpException("SNMP error status " + name + "(" + response.ErrorStatus + ") from " + _address
                                            + " at error index " + response.ErrorIndex);
                }
                if (response.VarBinds.Count != pending.Count)
                    throw new SnmpException("Malformed SNMP reply from " + _address + ": " + response.VarBinds.Count
                                            + " values for " + pending.Count + " requested OIDs");

                try
                {
                    for (int k = 0; k < pending.Count; k++)
                        results[pending[k]] = toResult(response.VarBinds[k]);
                }
                catch (FormatException e)
                {
                    throw new SnmpException("Malformed SNMP reply from " + _address + ": " + e.Message);
                }
                pending.Clear();
            }
            return results;
        }

        /// <summary>
        /// Sends the request and waits for the response with its request-id, sending once more
        /// after a timeout.
        /// </summary>
        private SnmpMessage exchange(SnmpMessage request)
        {
            byte[] packet;
            try
            {
                packet = request.Encode();
            }
            catch (FormatException e)
            {
                throw new SnmpException("SNMP request to " + _address + " not sent: " + e.Message);
            }
            int timeoutMillis = _setting.Timeout?.TimeoutMillis ?? 2000;
            var buffer = new byte[65536];
            try
            {
                IPAddress ip = resolve();
                using (var socket = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(new IPEndPoint(ip, kSNMP_PORT));
                    for (int attempt = 0; attempt < kSEND_ATTEMPTS; attempt++)
                    {
                        socket.Send(packet);
                        DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
                        while (true)
                        {
                            int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                            if (left <= 0 || !socket.Poll(TimeSpan.FromMilliseconds(left), SelectMode.SelectRead))
                                break;
                            int length = socket.Receive(buffer);
                            SnmpMessage response;
                            try
                            {
                                response = SnmpMessage.Decode(buffer, length);
                            }
                            catch (Exception e)
                            {
                                throw new SnmpException("Malformed SNMP reply from " + _address + ": " + e.Message);
                            }
                            if (response.PduType == SnmpMessage.kPDU_RESPONSE && response.RequestId == request.RequestId)
                                return response;
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                throw new SnmpException("SNMP socket error with " + _address + ": " + e.SocketErrorCode + " " + e.Message);
            }
            throw new SnmpException("SNMP request to " + _address + " timed out after " + kSEND_ATTEMPTS + " x " + timeoutMillis + " ms", isTimeout: true);
        }

        private IPAddress resolve()
        {
            if (IPAddress.TryParse(_address.HostAddress, out IPAddress ip))
                return ip;
            IPAddress[] all = Dns.GetHostAddresses(_address.HostAddress);
            return all.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? all.First();
        }

        private static SnmpResult toResult(SnmpVarBind vb)
        {
            bool unsupported = vb.Type == SnmpOidType.NoSuchObject || vb.Type == SnmpOidType.NoSuchInstance
                               || vb.Type == SnmpOidType.EndOfMibView;
            return new SnmpResult
            {
                Oid = vb.Oid,
                Type = vb.Type,
                Value = unsupported ? "" : valueText(vb),
                Bytes = vb.Bytes,
                Unsupported = unsupported
            };
        }

        private static string valueText(SnmpVarBind vb)
        {
            switch (vb.Type)
            {
                case SnmpOidType.Integer:
                    return SnmpBer.DecodeInteger(vb.Bytes, false).ToString(CultureInfo.InvariantCulture);
                case SnmpOidType.Counter32:
                case SnmpOidType.Gauge32:
                case SnmpOidType.TimeTicks:
                case SnmpOidType.Counter64:
                    return SnmpBer.DecodeInteger(vb.Bytes, true).ToString(CultureInfo.InvariantCulture);
                case SnmpOidType.OctetString:
                    return octetText(vb.Bytes);
                case SnmpOidType.ObjectIdentifier:
                    return SnmpBer.DecodeOid(vb.Bytes);
                case SnmpOidType.IpAddress:
                    return string.Join(".", vb.Bytes);
                case SnmpOidType.Null:
                    return "";
                default:
                    return hex(vb.Bytes);
            }
        }

        /// <summary>
        /// Text when every byte, trailing NULs dropped, is printable ASCII or tab/CR/LF;
        /// otherwise the hex bytes.
        /// </summary>
        private static string octetText(byte[] bytes)
        {
            int length = bytes.Length;
            while (length > 0 && bytes[length - 1] == 0)
                length--;
            for (int i = 0; i < length; i++)
            {
                byte b = bytes[i];
                if ((b < 0x20 || b > 0x7E) && b != (byte)'\t' && b != (byte)'\r' && b != (byte)'\n')
                    return hex(bytes);
            }
            return Encoding.ASCII.GetString(bytes, 0, length);
        }

        private static string hex(byte[] bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }
    }
}
