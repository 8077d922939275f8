/*
 * Describes an import folder path with a creation timestamp, a file-name short form and a lazily
 * loaded icon, and compares locations by path while ignoring case.
 */
using System.Drawing;
using System.IO;
using System.Windows.Media;

namespace LanviRo.Light.ViewModel
{   
    public class ImportLocation
    {
        public ImportLocation(string path, long timestamp)
        {
            this.Location = path;
            this.CreatedDate = timestamp;
        }

        public string Location { get; private set; }

        public long CreatedDate { get; private set; }

        public string ShortName
        {
            get
            {
                // For a path ending in a separator this gives an empty name, since
                // Path.GetFileName takes the part after the last separator.
                return Path.GetFileName(Location);
            }
        }

        private ImageSource image;

        public ImageSource Image
        {
            get
            {
                var path = Location;
                // Loads once and caches. The system icon for Location is tried first, then the
                // temp folder's icon. If that also fails the loop breaks and null is returned, so
                // the lookup is retried on the next read.
                while (image == null)
                {
                    Icon icon = SafeNativeMethods.GetSystemIcon(path);
                    if (icon != null)
                    {
                        image = VMUtilities.CreateImageSource(icon);
                    }
                    else
                    {
                        if (path == Path.GetTempPath())
                        {                      
                            break;
                        }
                        path = Path.GetTempPath();
                    }
                }                                
                return image;
            }
        }

        public override bool Equals(object obj)
        {
            ImportLocation importLoc = obj as ImportLocation;
            if (importLoc == null)
            {
                return false;
            }

            // Equal when the paths match ordinally ignoring case, so C:\Music and c:\music are the
            // same location.
            return this.Location.Equals(importLoc.Location, System.StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // This hash ignores case, as Equals does, so paths differing only in case hash alike.
            return System.StringComparer.OrdinalIgnoreCase.GetHashCode(this.Location);
        }
    }
}
