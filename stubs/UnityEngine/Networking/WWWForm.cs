// Stand-in for UnityEngine.WWWForm: builds a url-encoded (or, with binary parts, multipart) form body and its headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly List<string> m_FileNames = new List<string>();
        readonly List<string> m_Types = new List<string>();
        readonly string m_Boundary = "----UnityForm" + Guid.NewGuid().ToString("N");
        bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            AddPart(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, null);
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            AddPart(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, null, null);
        }

        void AddPart(string name, byte[] value, string fileName, string type)
        {
            m_Names.Add(name);
            m_Values.Add(value);
            m_FileNames.Add(fileName);
            m_Types.Add(type);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = m_Multipart
                    ? "multipart/form-data; boundary=\"" + m_Boundary + "\""
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                if (!m_Multipart)
                {
                    for (int i = 0; i < m_Names.Count; i++)
                    {
                        if (i > 0) stream.WriteByte((byte)'&');
                        string pair = Uri.EscapeDataString(m_Names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_Values[i]));
                        byte[] bytes = Encoding.ASCII.GetBytes(pair);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    return stream.ToArray();
                }
                for (int i = 0; i < m_Names.Count; i++)
                {
                    StringBuilder head = new StringBuilder();
                    head.Append("--").Append(m_Boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(m_Names[i]).Append('"');
                    if (m_FileNames[i] != null)
                        head.Append("; filename=\"").Append(m_FileNames[i]).Append('"');
                    head.Append("\r\n");
                    head.Append("Content-Type: ").Append(m_Types[i] ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                    byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(m_Values[i], 0, m_Values[i].Length);
                    stream.Write(new byte[] { (byte)'\r', (byte)'\n' }, 0, 2);
                }
                byte[] tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
                stream.Write(tail, 0, tail.Length);
                return stream.ToArray();
            }
        }
    }
}
