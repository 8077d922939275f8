namespace LanviRo.Model.Interfaces
{
     /// <summary>
     /// Implicit values run 0 to 3, so reordering renumbers members.
     /// </summary>
     public enum RootFolder {
          Pictures,
          Videos,
          Music,
          Subscriptions,

          /// <summary>
          /// The preferences screen's name for the subscriptions folder.
          /// </summary>
          SyncedPodcasts = Subscriptions
     }
}
