/*
 * Callback reporting progress as a float value.
 */
namespace Melteria.Gdpr {
    public delegate void ProgressDelegtate(float progress);
}
