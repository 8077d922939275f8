/*
 * Adds no behaviour to FileMedia; the display name defaults to the file name.
 */
using System;

namespace Solbenex.Repository
{
    public class TempFileMedia : FileMedia
    {
        public TempFileMedia (String filePath) : base(filePath)
        {
      
        }
    }
}
