/*
 * Popup texts for the header, body, learn more and accept button, plus a raw data string.
 */
namespace Melteria.Gdpr {
    public interface IGdprViewData {
        string Header { get; }
        string Body { get; }
        string LearnMore { get; }
        string ButtonYes { get; }
        string RawData { get; }
    }
}
