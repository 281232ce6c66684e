// Stand-in for the BestHTTP form classes that the library's own UnityForm (in src/) builds on: a
// form is a list of fields, text or binary, and a request takes its headers.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPRequest
    {
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public void SetHeader(string name, string value)
        {
            Headers[name] = value;
        }
    }
}

namespace BestHTTP.Forms
{
    public class HTTPFieldData
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public Encoding Encoding { get; set; }
        public string Text { get; set; }
        public byte[] Binary { get; set; }
    }

    public class HTTPFormBase
    {
        public List<HTTPFieldData> Fields { get; set; }
        public bool IsChanged { get; protected set; }

        public virtual void CopyFrom(HTTPFormBase fields)
        {
            Fields = new List<HTTPFieldData>(fields.Fields);
            IsChanged = true;
        }

        public virtual void PrepareRequest(HTTPRequest request)
        {
        }

        public virtual byte[] GetData()
        {
            return null;
        }
    }
}
