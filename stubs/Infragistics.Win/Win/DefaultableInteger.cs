// Stand-in for Infragistics.Win.DefaultableInteger (NetAdvantage WinForms): an integer setting that
// may be left unset. Forms build it with a value or assign a plain int.
namespace Infragistics.Win
{
    public struct DefaultableInteger
    {
        private readonly int? value;

        public DefaultableInteger(int value)
        {
            this.value = value;
        }

        internal bool IsDefault
        {
            get { return !value.HasValue; }
        }

        internal int Value
        {
            get { return value ?? 0; }
        }

        public static implicit operator DefaultableInteger(int value)
        {
            return new DefaultableInteger(value);
        }
    }
}
