// Stand-in for the NetTools.IPAddressRange NuGet package, which the package registry here does
// not serve. It holds only what the discovery code calls: TryParse of the forms a user types for a
// range (one address, "first-last", "address/prefix") and enumeration of every address in it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace NetTools
{
    public class IPAddressRange : IEnumerable<IPAddress>
    {
        private readonly byte[] _begin;
        private readonly byte[] _end;

        private IPAddressRange(IPAddress begin, IPAddress end)
        {
            _begin = begin.GetAddressBytes();
            _end = end.GetAddressBytes();
        }

        public static bool TryParse(string ipRangeString, out IPAddressRange ipRange)
        {
            ipRange = null;
            if (string.IsNullOrWhiteSpace(ipRangeString)) return false;
            var text = ipRangeString.Trim();
            IPAddress begin, end;

            var slash = text.Split('/');
            var dash = text.Split('-');
            if (slash.Length == 2)
            {
                if (!IPAddress.TryParse(slash[0].Trim(), out var address) || !int.TryParse(slash[1].Trim(), out var prefix)) return false;
                var bytes = address.GetAddressBytes();
                if (prefix < 0 || prefix > bytes.Length * 8) return false;
                var first = new byte[bytes.Length];
                var last = new byte[bytes.Length];
                for (int i = 0; i < bytes.Length; i++)
                {
                    int bits = Math.Max(0, Math.Min(8, prefix - i * 8));
                    byte mask = (byte)(0xFF << (8 - bits));
                    first[i] = (byte)(bytes[i] & mask);
                    last[i] = (byte)(bytes[i] | ~mask);
                }
                begin = new IPAddress(first);
                end = new IPAddress(last);
            }
            else if (dash.Length == 2)
            {
                if (!IPAddress.TryParse(dash[0].Trim(), out begin) || !IPAddress.TryParse(dash[1].Trim(), out end)) return false;
            }
            else if (slash.Length == 1 && dash.Length == 1)
            {
                if (!IPAddress.TryParse(text, out begin)) return false;
                end = begin;
            }
            else
            {
                return false;
            }

            if (begin.AddressFamily != end.AddressFamily || Compare(begin.GetAddressBytes(), end.GetAddressBytes()) > 0) return false;
            ipRange = new IPAddressRange(begin, end);
            return true;
        }

        public IEnumerator<IPAddress> GetEnumerator()
        {
            var current = (byte[])_begin.Clone();
            while (true)
            {
                yield return new IPAddress((byte[])current.Clone());
                if (Compare(current, _end) >= 0) yield break;
                for (int i = current.Length - 1; i >= 0 && ++current[i] == 0; i--)
                {
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static int Compare(byte[] a, byte[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            }
            return 0;
        }
    }
}
