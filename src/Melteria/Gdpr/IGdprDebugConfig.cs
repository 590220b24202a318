/*
 * Exposes one debug flag; IGdprRequstsHandlerConfig extends it.
 */
namespace Melteria.Gdpr {
    public interface IGdprDebugConfig {
        bool IsDebug { get; }
    }
}
