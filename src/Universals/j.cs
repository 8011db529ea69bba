using System;

namespace HomeWorking.Universals
{
    /// <summary>
    /// Two values sent as a JSON payload, written like the other payloads' tuples:
    /// {"Item1":...,"Item2":...}.
    /// </summary>
    public class j<T1, T2> : Tuple<T1, T2>
    {
        public j(T1 item1, T2 item2) : base(item1, item2)
        {
        }
    }
}
