/*
 * Generic event payloads that carry two or three typed values, so handlers get several arguments
 * without a dedicated EventArgs class per event.
 */
using System;

namespace Assets.SyleLin.Infrastructure
{
    public class EventArgs<T1, T2> : EventArgs
    {
        public EventArgs(T1 value1, T2 value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        /// <summary>
        /// The setters are private, so only the constructor assigns these values.
        /// </summary>
        public T1 Value1 { get; private set; }
        public T2 Value2 { get; private set; }
    }
    
    
    public class EventArgs<T1, T2, T3> : EventArgs
    {
        public EventArgs(T1 value1, T2 value2, T3 value3)
        {
            Value1 = value1;
            Value2 = value2;
            Value3 = value3;
        }

        public T1 Value1 { get; private set; }
        public T2 Value2 { get; private set; }
        public T3 Value3 { get; private set; }
    }
}
