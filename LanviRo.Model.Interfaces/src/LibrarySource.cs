/*
 * Serializable value type that names one media library source by its added timestamp, path and
 * media type. Equals, GetHashCode and the == and != operators all compare these same three fields,
 * so the type behaves consistently in hash sets and dictionaries.
 */
namespace LanviRo.Model.Interfaces {
     using System;
     using Solbenex.Components.Common;

     [Serializable]
     public struct LibrarySource {

          public long AddedTimeStamp { get; set; }
          public string Path { get; set; }
          public MediaType MediaType { get; set; }

          public override bool Equals(object obj) {
               // Null, or a boxed value of any other type, is never equal.
               if ((obj == null) || !(obj is LibrarySource)) {
                    return false;
               }
               var a = (LibrarySource)obj;
               // The static string.Equals treats two null paths as equal and does not throw on
               // null.
               if ((AddedTimeStamp == a.AddedTimeStamp) && (string.Equals(Path, a.Path)) && (MediaType == a.MediaType)) {
                    return true;
               } else {
                    return false;
               }
          }

          public override int GetHashCode() {
               int hash = 17;
               hash = hash * 23 + AddedTimeStamp.GetHashCode();
               // A null path adds 0, so sources with null paths still hash without throwing.
               hash = hash * 23 + ((Path != null) ? Path.GetHashCode() : 0);
               hash = hash * 23 + MediaType.GetHashCode();
               return hash;
          }

          public static bool operator ==(LibrarySource a, LibrarySource b) {
               // check if we have been passed the same instance
               if (ReferenceEquals(a, b)) {
                    return true;
               }
               // check if one or both are null; if so return false unless both are null
               if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
                    return false;
               }

               // String == compares values ordinally, matching the string.Equals check in Equals.
               return ((a.AddedTimeStamp == b.AddedTimeStamp) && (a.Path == b.Path) && (a.MediaType == b.MediaType));
          }

          public static bool operator !=(LibrarySource a, LibrarySource b) {
               return !(a == b);
          }

     }

}
