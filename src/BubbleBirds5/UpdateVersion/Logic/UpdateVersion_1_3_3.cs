namespace BubbleBirds5.UpdateVersion.Logic
{
    /// <summary>
    /// Version 1.3.3 changed nothing in the saved profile; the step only completes.
    /// </summary>
    public sealed class UpdateVersion_1_3_3 : UpdateVersionManager
    {
    }
}
