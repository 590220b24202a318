// Stand-in for the Facebook SDK's result types: each result holds the raw answer text, an error text and a cancelled flag.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    /// <summary>
    /// A container made from the raw text takes its error and cancelled flag from the answer's
    /// "error" and "cancelled" keys when the text is a JSON object, as the SDK does; other text
    /// carries no error and is not cancelled.
    /// </summary>
    public class ResultContainer
    {
        public ResultContainer(string result)
        {
            RawResult = result;
            if (string.IsNullOrEmpty(result) || !result.TrimStart().StartsWith("{"))
                return;
            try
            {
                var answer = Newtonsoft.Json.Linq.JObject.Parse(result);
                var error = answer["error"];
                Error = error == null ? null : error.ToString();
                var cancelled = answer["cancelled"];
                Cancelled = cancelled != null && cancelled.Type == Newtonsoft.Json.Linq.JTokenType.Boolean && (bool)cancelled;
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
        }

        internal ResultContainer(string result, string error, bool cancelled)
        {
            RawResult = result;
            Error = error;
            Cancelled = cancelled;
        }

        public string RawResult { get; private set; }

        internal string Error { get; private set; }

        internal bool Cancelled { get; private set; }
    }

    public abstract class ResultBase : IResult
    {
        protected ResultBase(ResultContainer resultContainer)
        {
            RawResult = resultContainer.RawResult;
            Error = resultContainer.Error;
            Cancelled = resultContainer.Cancelled;
        }

        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }
    }

    internal class LoginResult : ResultBase, ILoginResult
    {
        internal LoginResult(ResultContainer resultContainer) : base(resultContainer)
        {
        }
    }

    internal class GraphResult : ResultBase, IGraphResult
    {
        internal GraphResult(ResultContainer resultContainer) : base(resultContainer)
        {
        }
    }

    public class AppRequestResult : ResultBase, IAppRequestResult
    {
        public AppRequestResult(ResultContainer resultContainer) : base(resultContainer)
        {
        }
    }

    public class ShareResult : ResultBase, IShareResult
    {
        public ShareResult(ResultContainer resultContainer) : base(resultContainer)
        {
        }
    }

    internal class PayResult : ResultBase, IPayResult
    {
        internal PayResult(ResultContainer resultContainer) : base(resultContainer)
        {
        }
    }
}
