/*
 * Ordered sync phases: Planning at -1 runs before Import at 0, and the later steps count up from
 * there.
 */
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
        Finalizing,

        // Names the step views read for the steps above.
        Importing = Import,
        Exporting = Export
    }
}
