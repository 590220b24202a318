namespace BubbleBirds5.ABTest
{
    /// <summary>
    /// One A/B test; it reads its values from the parameters once they are loaded.
    /// </summary>
    public interface IABTest
    {
        void OnInit(ABTestParametres parametres);
    }
}
