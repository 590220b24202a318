/*
 * Holds one named type of requests for a user, filled from a JSON object. Its "they_asked_me"
 * array becomes Ask requests and its "granted_for_me" array becomes Grant requests. The query
 * methods then filter that list by direction and kind.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile.Requests
{
    public class RequestsContainer
    {
        private List<IRequest> _requests;
        public RequestsContainer(string name)
        {
            _requests = new List<IRequest>();
            Type = name;
        }

        public int RequestCount
        {
            get { return _requests.Count; }
        }

        public string Type { get; private set; }

        public void Init(string userId, string str)
        {
            Init(userId, JSONObject.Parse(str));
        }

        /// <summary>
        /// Nothing is loaded when userId is empty or the object is null. Init appends to the list,
        /// so calling it again adds entries beside the earlier ones.
        /// </summary>
        public void Init(string userId, JSONObject jsonObject)
        {
            if(!string.IsNullOrEmpty(userId) && jsonObject !=null)
            {
                if(jsonObject.ContainsKey("they_asked_me"))
                {
                    ProcessRequestsArray(userId, jsonObject.GetArray("they_asked_me"), RequestType.Ask);
                }
                
                if(jsonObject.ContainsKey("granted_for_me"))
                {
                    ProcessRequestsArray(userId, jsonObject.GetArray("granted_for_me"), RequestType.Grant);
                }
            }
        }

        /// <summary>
        /// FindAll returns a new list, so the result does not change when later Init calls add
        /// requests.
        /// </summary>
        public IEnumerable<IRequest> AskedMe(string userId)
        {
            return _requests.FindAll(x => x.ToID == userId && x.Type == RequestType.Ask);
        }

        public IEnumerable<IRequest> IAsked(string userId)
        {
            return _requests.FindAll(x => x.FromID == userId && x.Type == RequestType.Ask);
        }

        public IEnumerable<IRequest> GrantedMe(string userId)
        {
            return _requests.FindAll(x => x.ToID == userId && x.Type == RequestType.Grant);
        }

        /// <summary>
        /// Each entry must be an object with both "uid" and "name"; any other entry is skipped. The
        /// entry's uid and name become the sender, and the given user becomes the receiver with an
        /// empty name. So for an Ask from uid A loaded for user B, AskedMe(B) finds it.
        /// </summary>
        private void ProcessRequestsArray(string uid, JSONArray reqArray, RequestType reqType)
        {
            if (reqArray != null)
            {
                for (int i = 0, n = reqArray.Length; i < n; i++)
                {
                    JSONObject json = reqArray[i].Obj;
                    if(json != null && json.ContainsKey("uid") && json.ContainsKey("name"))
                    {
                        _requests.Add(RequestBase.Create(json.GetString("uid"), json.GetString("name"), uid, string.Empty, reqType));
                    }
                }
            }
        }
    }
}
