namespace Assets.Scripts.CalveVel.Download
{
    /// <summary>
    /// Result of a download; NotProcessed means nothing has run yet.
    /// </summary>
    public enum ProcessResultState
    {
        Ok, 
        Error, 
        //No space in device
        NoSpace, 
        //Error writing file to HDD
        SaveError, 
        NotProcessed
    }
}
