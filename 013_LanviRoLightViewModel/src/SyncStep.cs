namespace LanviRo.Light.ViewModel
{
    public enum SyncStep
    {
        Planning = -1,
        Import = 0,
        Addition,
        Deletion,
        Metadata,
        Export,
        Finalizing
    }
}
