// Stand-in for the BestHTTP header parser: "name=value, name2, …" as a list of values, looked up
// by name without regard to case, as HTTP header parameters are.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BestHTTP.Extensions
{
    public sealed class HeaderValue
    {
        public HeaderValue(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }
        public string Value { get; private set; }
        public bool HasValue { get { return !string.IsNullOrEmpty(Value); } }
    }

    public sealed class HeaderParser
    {
        readonly List<HeaderValue> values;

        public HeaderParser(string header)
        {
            values = header.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new[] { '=' }, 2))
                .Select(pair => new HeaderValue(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim().Trim('"') : null))
                .ToList();
        }

        public bool TryGet(string name, out HeaderValue value)
        {
            value = values.FirstOrDefault(v => string.Equals(v.Key, name, StringComparison.OrdinalIgnoreCase));
            return value != null;
        }
    }
}
