namespace CalveVel.Helpers.Math.Interpolators
{
    /// <summary>
    /// Marks a curve interpolator; each one gives its points through its own static methods.
    /// </summary>
    public interface IInterpolator
    {
    }
}
