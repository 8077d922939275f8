using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Makes pairs without spelling out their type arguments.
    /// </summary>
    public static class Tuples
    {
        public static Tuple<T1, T2> Tuple<T1, T2>(T1 value1, T2 value2)
        {
            return new Tuple<T1, T2>(value1, value2);
        }
    }
}
