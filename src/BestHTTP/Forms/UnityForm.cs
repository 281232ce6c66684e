/*
 * Wraps a Unity WWWForm as an HTTP form. CopyFrom takes another form's fields and, only when no
 * WWWForm is set yet, builds one from them. PrepareRequest copies the WWWForm's Content-Type onto
 * the request, and GetData returns the WWWForm's encoded body. Both read Form directly, so Form
 * must be set first, either by the constructor or by CopyFrom.
 */
using UnityEngine;

namespace BestHTTP.Forms
{
    /// <summary>
    /// A pre-post process form version.
    /// </summary>
    public sealed class UnityForm : HTTPFormBase
    {
        #region Public Properties

        /// <summary>
        /// Pre-post process form implementation.
        /// </summary>
        public WWWForm Form { get; set; }

        #endregion

        #region Constructors

        public UnityForm() : base() { }

        public UnityForm(WWWForm form) : base() { this.Form = form; }

        #endregion

        #region Public Overrides

        public override void CopyFrom(HTTPFormBase fields)
        {
            Fields = fields.Fields;

            IsChanged = true;

            // A Form that is already set is kept as it is, so the copied Fields are not added to
            // it.
            if (Form == null)
            {
                Form = new WWWForm();
                if (Fields != null)
                {
                    for (int i = 0; i < Fields.Count; ++i)
                    {
                        HTTPFieldData fieldData = Fields[i];
                        // Text wins whenever it is non-empty; a field with empty Text and null
                        // Binary is still added as an empty text field.
                        if (!string.IsNullOrEmpty(fieldData.Text) || fieldData.Binary == null)
                            Form.AddField(fieldData.Name, fieldData.Text, fieldData.Encoding);
                        else
                            Form.AddBinaryData(fieldData.Name, fieldData.Binary, fieldData.FileName, fieldData.MimeType);
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to url-encoded when the WWWForm's headers carry no Content-Type.
        /// </summary>
        public override void PrepareRequest(HTTPRequest request)
        {
            // We have to explicitly set the Content-Type header, because Unity overwrites it in every case
            //  when WWWForm is used :(
            if (Form.headers.ContainsKey("Content-Type"))
                request.SetHeader("Content-Type", Form.headers["Content-Type"]);
            else
                request.SetHeader("Content-Type", "application/x-www-form-urlencoded");
        }

        public override byte[] GetData()
        {
            return this.Form.data;
        }

        #endregion
    }
}
