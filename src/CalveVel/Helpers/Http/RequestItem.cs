/*
 * Holds the URL, optional POST body bytes and headers for one request sent by HttpRequestManager.
 * The getters report an empty body or empty headers as null, which is how HttpRequestManager
 * decides to add no body separator and no headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CalveVel.Helpers.Http
{
    public class RequestItem
    {
        private string _requestUrl;
        private byte[] _requestPostData;

        Hashtable _requestHeaders;

        /// <summary>
        /// The constructor, that makes RequestItem with needed url and empty request headers
        /// </summary>
        /// <param name="requestUrl">
        /// String, URL for the request
        /// </param>
        public RequestItem(string requestUrl)
        {
            _requestUrl = requestUrl;

            _requestHeaders = new Hashtable();
        }


        public void SetPostData(string data)
        {
            // Without an explicit encoding, the text is encoded as ASCII.
            SetPostData(data, Encoding.ASCII);
        }

        public void SetPostData(string data, Encoding postDataEncoding)
        {
            _requestPostData = postDataEncoding.GetBytes(data);
        }

        public void SetRequestHeaders(string headerName, string headerValue)
        {
            // Hashtable.Add throws when the header name is already present, so each name can be
            // set only once per item.
            _requestHeaders.Add(headerName, headerValue);
        }

        public void SetRequestHeaders(Dictionary<string, string> requestHeaders)
        {
            foreach (KeyValuePair<string, string> pair in requestHeaders)
            {
                _requestHeaders.Add(pair.Key, pair.Value);
            }
        }

        public string GetRequestUrl()
        {
            return _requestUrl;
        }

        /// <summary>
        /// An unset or zero-length body is returned as null rather than as an empty array.
        /// </summary>
        public byte[] GetRequestPostData()
        {
            if (_requestPostData != null
                && _requestPostData.Length > 0)
            {
                return _requestPostData;

            }

            return null;
        }

        public Hashtable GetRequestHeaders()
        {
            if (_requestHeaders != null
                && _requestHeaders.Count > 0)
            {

                return _requestHeaders;
            }

            return null;
        }
    }
}
