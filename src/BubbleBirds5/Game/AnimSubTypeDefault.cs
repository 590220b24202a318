namespace BubbleBirds5.Game
{
    /// <summary>
    /// Animation kinds every animated piece understands; passed to StartAnim as an int.
    /// </summary>
    public enum AnimSubTypeDefault
    {
        idle = 0,
        init,
        generate,
        update,
        match,
        blowUp,
        drop,
        fastDestroy,
        finalAnimation,
        eleblink
    }
}
