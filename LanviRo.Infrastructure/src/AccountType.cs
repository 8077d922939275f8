/*
 * Lists account kinds; LanviRo is zero, so default(AccountType) is LanviRo.
 */
namespace LanviRo.Infrastructure
{
    public enum AccountType
    {
        LanviRo = 0,
        Facebook,
        YouTube,
        Flickr,
        Other
    }
}
