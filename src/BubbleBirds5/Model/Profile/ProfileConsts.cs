namespace BubbleBirds5.Model.Profile
{
    /// <summary>
    /// Prefs keys the profile keeps outside its saved JSON.
    /// </summary>
    public static class ProfileConsts
    {
        public const string CurrentPlanetIdPefsKey = "CurrentPlanetId";
    }
}
