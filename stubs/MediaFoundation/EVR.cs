// Stands in for MediaFoundation.NET's MediaFoundation.EVR types (the enhanced video renderer; not served on
// NuGet): the display control and the normalized source rectangle the code names.
using MediaFoundation.Misc;

namespace MediaFoundation.EVR
{
    public interface IMFVideoDisplayControl
    {
        void SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
    }

    /// <summary>
    /// A rectangle in fractions of the frame: 0,0 to 1,1 is the whole frame.
    /// </summary>
    public class MFVideoNormalizedRect
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }
}
