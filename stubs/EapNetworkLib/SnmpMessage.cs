// Part of the stand-in for the outside network library EapNetworkLib: the BER encoding of
// SNMPv1/v2c messages, shared by the SNMP client and the stand-in printer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace EapNetworkLib
{
    /// <summary>
    /// One variable binding: the OID (dotted, no leading dot), the value's type and its BER
    /// content bytes (no tag, no length).
    /// </summary>
    public sealed class SnmpVarBind
    {
        public SnmpVarBind(string oid, SnmpOidType type, byte[] bytes)
        {
            Oid = oid;
            Type = type;
            Bytes = bytes;
        }

        public string Oid { get; }
        public SnmpOidType Type { get; }
        public byte[] Bytes { get; }
    }

    /// <summary>
    /// An SNMPv1 or v2c message: version, community and one PDU of the GetRequest, GetNextRequest
    /// or Response kind. Decode throws FormatException on anything else or on malformed BER.
    /// </summary>
    public sealed class SnmpMessage
    {
        public const int kVERSION_V1 = 0;
        public const int kVERSION_V2C = 1;

        public const byte kPDU_GET = 0xA0;
        public const byte kPDU_GET_NEXT = 0xA1;
        public const byte kPDU_RESPONSE = 0xA2;

        public const int kERROR_NO_SUCH_NAME = 2;

        private const byte kTAG_INTEGER = 0x02;
        private const byte kTAG_OCTET_STRING = 0x04;
        private const byte kTAG_OID = 0x06;
        private const byte kTAG_SEQUENCE = 0x30;

        private static readonly byte[] kTypeTags =
        {
            0x02, // Integer
            0x04, // OctetString
            0x05, // Null
            0x06, // ObjectIdentifier
            0x40, // IpAddress
            0x41, // Counter32
            0x42, // Gauge32
            0x43, // TimeTicks
            0x44, // Opaque
            0x46, // Counter64
            0x80, // NoSuchObject
            0x81, // NoSuchInstance
            0x82  // EndOfMibView
        };

        public int Version { get; set; }
        public string Community { get; set; }
        public byte PduType { get; set; }
        public int RequestId { get; set; }
        public int ErrorStatus { get; set; }
        public int ErrorIndex { get; set; }
        public List<SnmpVarBind> VarBinds { get; } = new List<SnmpVarBind>();

        public byte[] Encode()
        {
            var varBinds = new List<byte[]>();
            foreach (SnmpVarBind vb in VarBinds)
            {
                varBinds.Add(tlv(kTAG_SEQUENCE,
                    tlv(kTAG_OID, SnmpBer.EncodeOid(vb.Oid)),
                    tlv(kTypeTags[(int)vb.Type], vb.Bytes ?? Array.Empty<byte>())));
            }

            byte[] pdu = tlv(PduType,
                tlv(kTAG_INTEGER, SnmpBer.EncodeInteger(RequestId)),
                tlv(kTAG_INTEGER, SnmpBer.EncodeInteger(ErrorStatus)),
                tlv(kTAG_INTEGER, SnmpBer.EncodeInteger(ErrorIndex)),
                tlv(kTAG_SEQUENCE, varBinds.ToArray()));

            return tlv(kTAG_SEQUENCE,
                tlv(kTAG_INTEGER, SnmpBer.EncodeInteger(Version)),
                tlv(kTAG_OCTET_STRING, Encoding.Latin1.GetBytes(Community ?? "")),
                pdu);
        }

        public static SnmpMessage Decode(byte[] data, int length)
        {
            var message = new SnmpMessage();
            var top = new BerReader(data, 0, length).Enter(kTAG_SEQUENCE);
            message.Version = (int)SnmpBer.DecodeInteger(top.Read(kTAG_INTEGER), false);
            if (message.Version != kVERSION_V1 && message.Version != kVERSION_V2C)
                throw new FormatException("SNMP version " + message.Version + " is not v1 or v2c");
            message.Community = Encoding.Latin1.GetString(top.Read(kTAG_OCTET_STRING));

            byte pduType = top.PeekTag();
            if (pduType != kPDU_GET && pduType != kPDU_GET_NEXT && pduType != kPDU_RESPONSE)
                throw new FormatException("SNMP PDU type 0x" + pduType.ToString("X2") + " is not handled");
            message.PduType = pduType;
            var pdu = top.Enter(pduType);
            message.RequestId = (int)SnmpBer.DecodeInteger(pdu.Read(kTAG_INTEGER), false);
            message.ErrorStatus = (int)SnmpBer.DecodeInteger(pdu.Read(kTAG_INTEGER), false);
            message.ErrorIndex = (int)SnmpBer.DecodeInteger(pdu.Read(kTAG_INTEGER), false);

            var list = pdu.Enter(kTAG_SEQUENCE);
            while (!list.AtEnd)
            {
                var vb = list.Enter(kTAG_SEQUENCE);
                string oid = SnmpBer.DecodeOid(vb.Read(kTAG_OID));
                byte tag = vb.PeekTag();
                int typeIndex = Array.IndexOf(kTypeTags, tag);
                if (typeIndex < 0)
                    throw new FormatException("SNMP value tag 0x" + tag.ToString("X2") + " is not handled");
                message.VarBinds.Add(new SnmpVarBind(oid, (SnmpOidType)typeIndex, vb.Read(tag)));
            }
            return message;
        }

        private static byte[] tlv(byte tag, params byte[][] parts)
        {
            int length = 0;
            foreach (byte[] part in parts)
                length += part.Length;

            var stream = new MemoryStream(length + 6);
            stream.WriteByte(tag);
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
            }
            else
            {
                int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
                stream.WriteByte((byte)(0x80 | count));
                for (int i = count - 1; i >= 0; i--)
                    stream.WriteByte((byte)(length >> (8 * i)));
            }
            foreach (byte[] part in parts)
                stream.Write(part, 0, part.Length);
            return stream.ToArray();
        }

        /// <summary>
        /// Reads definite-length BER elements of one constructed value, in order.
        /// </summary>
        private sealed class BerReader
        {
            private readonly byte[] _data;
            private int _pos;
            private readonly int _end;

            public BerReader(byte[] data, int start, int end)
            {
                _data = data;
                _pos = start;
                _end = end;
            }

            public bool AtEnd => _pos >= _end;

            public byte PeekTag()
            {
                if (AtEnd)
                    throw new FormatException("BER element missing");
                return _data[_pos];
            }

            public byte[] Read(byte tag)
            {
                int start = readHeader(tag, out int length);
                var content = new byte[length];
                Array.Copy(_data, start, content, 0, length);
                return content;
            }

            public BerReader Enter(byte tag)
            {
                int start = readHeader(tag, out int length);
                return new BerReader(_data, start, start + length);
            }

            private int readHeader(byte tag, out int length)
            {
                if (PeekTag() != tag)
                    throw new FormatException("BER tag 0x" + _data[_pos].ToString("X2") + " where 0x" + tag.ToString("X2") + " was expected");
                _pos++;
                if (AtEnd)
                    throw new FormatException("BER length missing");
                int first = _data[_pos++];
                if (first < 0x80)
                {
                    length = first;
                }
                else
                {
                    int count = first & 0x7F;
                    if (count == 0 || count > 4 || _pos + count > _end)
                        throw new FormatException("BER length form not handled");
                    length = 0;
                    for (int i = 0; i < count; i++)
                        length = (length << 8) | _data[_pos++];
                }
                if (length < 0 || length > _end - _pos)
                    throw new FormatException("BER length past the end of the message");
                int start = _pos;
                _pos += length;
                return start;
            }
        }
    }

    /// <summary>
    /// BER content bytes of INTEGER (and the unsigned application types) and OBJECT IDENTIFIER.
    /// </summary>
    public static class SnmpBer
    {
        public static byte[] EncodeInteger(BigInteger value)
        {
            return value.ToByteArray(isUnsigned: false, isBigEndian: true);
        }

        public static BigInteger DecodeInteger(byte[] content, bool isUnsigned)
        {
            if (content.Length == 0)
                throw new FormatException("BER integer without content");
            return new BigInteger(content, isUnsigned, isBigEndian: true);
        }

        /// <summary>
        /// Takes a dotted OID, with or without a leading dot.
        /// </summary>
        public static byte[] EncodeOid(string oid)
        {
            ulong[] arcs = ParseOid(oid);
            if (arcs.Length < 2)
                throw new FormatException("OID '" + oid + "' has fewer than two arcs");

            var stream = new MemoryStream();
            writeBase128(stream, arcs[0] * 40 + arcs[1]);
            for (int i = 2; i < arcs.Length; i++)
                writeBase128(stream, arcs[i]);
            return stream.ToArray();
        }

        public static string DecodeOid(byte[] content)
        {
            if (content.Length == 0 || (content[content.Length - 1] & 0x80) != 0)
                throw new FormatException("BER OID content malformed");

            var text = new StringBuilder();
            ulong arc = 0;
            bool first = true;
            foreach (byte b in content)
            {
                arc = (arc << 7) | ((ulong)b & 0x7F);
                if ((b & 0x80) != 0)
                    continue;
                if (first)
                {
                    ulong top = arc < 80 ? arc / 40 : 2;
                    text.Append(top).Append('.').Append(arc - top * 40);
                    first = false;
                }
                else
                {
                    text.Append('.').Append(arc);
                }
                arc = 0;
            }
            return text.ToString();
        }

        /// <summary>
        /// The arcs of a dotted OID, with or without a leading dot.
        /// </summary>
        public static ulong[] ParseOid(string oid)
        {
            string[] parts = oid.Trim().TrimStart('.').Split('.');
            var arcs = new ulong[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!ulong.TryParse(parts[i], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out arcs[i]))
                    throw new FormatException("OID '" + oid + "' is not dotted numbers");
            }
            return arcs;
        }

        private static void writeBase128(Stream stream, ulong value)
        {
            int groups = 1;
            while (groups < 10 && (value >> (7 * groups)) != 0)
                groups++;
            for (int i = groups - 1; i >= 0; i--)
            {
                byte b = (byte)((value >> (7 * i)) & 0x7F);
                stream.WriteByte(i > 0 ? (byte)(b | 0x80) : b);
            }
        }
    }
}
