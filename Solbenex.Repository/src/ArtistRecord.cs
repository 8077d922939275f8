/*
 * Artist row holding an id, a display name and a sort name.
 */
namespace Solbenex.Repository
{
    public class ArtistRecord : INameIdRecord
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string SortName { get; set; }
    }
}
