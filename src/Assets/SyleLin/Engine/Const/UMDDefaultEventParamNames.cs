namespace Assets.SyleLin.Engine.Const
{
    /// <summary>
    /// Parameter names the client itself reads back from an event's parameters.
    /// </summary>
    public static class UMDDefaultEventParamNames
    {
        public const string EventType = UMDEventParametersNames.EventType;
    }
}
