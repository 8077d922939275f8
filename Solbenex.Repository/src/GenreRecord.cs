/*
 * Genre row holding only an id and a name.
 */
namespace Solbenex.Repository
{
    public class GenreRecord : INameIdRecord
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
    }
}
