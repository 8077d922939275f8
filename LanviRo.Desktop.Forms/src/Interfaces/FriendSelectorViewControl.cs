namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The fields of the friend selector that can take the focus. The user name field is where the
    /// e-mail address is typed, so EmailAddress names the same field as UserName.
    /// </summary>
    public enum FriendSelectorViewControl
    {
        UserName,
        Password,
        EmailAddress = UserName
    }
}
