namespace CalveVel.Profile
{
    /// <summary>
    /// One change of a serializable component: the dotted key of the changed value, the value and
    /// how it changed.
    /// </summary>
    public class Operation
    {
        public Operation(string key, object value, OperationType type)
        {
            Key = key;
            Value = value;
            Type = type;
        }

        public string Key { get; private set; }
        public object Value { get; private set; }
        public OperationType Type { get; private set; }
    }
}
