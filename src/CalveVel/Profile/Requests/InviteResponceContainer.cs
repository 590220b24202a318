/*
 * Keeps a list of invite requests as IRequest objects built from a server answer. Callers can read
 * the list or add to it, and an item already in the list is not added again.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile.Requests
{
    public class InviteResponceContainer
    {
        public int RequestsCount
        {
            get { return _requests.Count; }
        }

        public InviteResponceContainer()
        {
            _requests = new List<IRequest>();
        }

        public void Init(string str)
        {
            Init(JSONObject.Parse(str));
        }

        public void Init(JSONObject jsonObject)
        {
            // The list is cleared first, so an object lacking "rc", with a nonzero "rc", or
            // without "answer" leaves it empty.
            _requests.Clear();
            if (jsonObject.ContainsKey("rc"))
            {
                int rc = (int) jsonObject.GetNumber("rc");
                if (rc == 0)
                {
                    if (jsonObject.ContainsKey("answer"))
                    {
                        JSONArray arr = jsonObject.GetArray("answer");
                        int length = arr.Length;
                        for (int i = 0; i < length; i++)
                        {
                            // Each answer entry supplies only its uid and name; the other two
                            // fields are empty strings and the type is always Invite.
                            var request = RequestBase.Create(arr[i].Obj.GetString("uid"), arr[i].Obj.GetString("name"), string.Empty, string.Empty, RequestType.Invite);
                            _requests.Add(request);
                        }
                    }
                }
            }
        }

        public IEnumerable<IRequest> AcceptedMyInvite()
        {
            // Returns the live list itself rather than a snapshot, so callers see later additions.
            return _requests;
        }

        public void AddResponse(IRequest inviteResponse)
        {
            // Duplicates are detected by List.Contains, which relies on the requests' own
            // equality.
            if (!_requests.Contains(inviteResponse))
                _requests.Add(inviteResponse);
        }

        private List<IRequest> _requests;
    }
}
