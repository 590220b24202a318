/*
 * Base for request models: subclasses supply the post parameters, and raw post data stays off
 * unless a subclass overrides it.
 */
using System.Collections.Generic;

namespace Melteria.XsfClient.Models.Request
{
    public abstract class RequestModel
    {
        public virtual bool SendRawPostData => false;

        public abstract IDictionary<string, string> GetPostParameters();
    }
}
