using System;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// State of a whole publish run.
    /// </summary>
    public enum PublishingStatus
    {
        Completed,
        Canceled
    }

    /// <summary>
    /// State of one item in a publish run.
    /// </summary>
    public enum PublishingItemStatus
    {
        Reading,
        Uploading,
        Completed,
        Skipped,
        Failed
    }

    public class PublishingStatusEventArgs : EventArgs
    {
        public PublishingStatusEventArgs(PublishingStatus status)
        {
            Status = status;
        }

        public PublishingStatus Status { get; private set; }
    }

    public class PublishingItemStatusEventArgs : EventArgs
    {
        public PublishingItemStatusEventArgs(object id, PublishingItemStatus status, string additionalInformation)
        {
            Id = id;
            Status = status;
            AdditionalInformation = additionalInformation;
        }

        /// <summary>
        /// The Id of the PublishableMedia the state is about.
        /// </summary>
        public object Id { get; private set; }

        public PublishingItemStatus Status { get; private set; }

        /// <summary>
        /// Why an item was skipped or failed; null otherwise.
        /// </summary>
        public string AdditionalInformation { get; private set; }
    }

    public class PublishingProgressEventArgs : EventArgs
    {
        public PublishingProgressEventArgs(object id, string name, double progressPercent)
        {
            Id = id;
            Name = name;
            ProgressPercent = progressPercent;
        }

        public object Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The part of the item sent so far, from 0 to 1.
        /// </summary>
        public double ProgressPercent { get; private set; }
    }
}
