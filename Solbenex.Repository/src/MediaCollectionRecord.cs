/*
 * Holds one collection's stored data as a plain property bag: identity, path, dates, a type, an
 * optional thumbnail, text metadata and the media records it contains. Every member is a virtual
 * auto-property with no logic. Unassigned values keep their defaults: null references, zero and
 * DateTime.MinValue.
 */
using System;

namespace Solbenex.Repository {
    using System.Collections.Generic;
    
    public class MediaCollectionRecord {
        public virtual int Id {
            get;
            set;
        }
        public virtual string Signature {
            get;
            set;
        }
        public virtual string Path {
            get;
            set;
        }
        public virtual string Name {
            get;
            set;
        }
        public virtual DateTime ModificationDate {
            get;
            set;
        }
        public virtual DateTime ImportDate {
            get;
            set;
        }
        public virtual Solbenex.Components.Common.MediaCollectionType MediaCollectionType {
            get;
            set;
        }
        public virtual ThumbnailRecord Thumbnail {
            get;
            set;
        }
        public virtual string Properties {
            get;
            set;
        }
        public virtual string Description {
            get;
            set;
        }
        public virtual string Homepage {
            get;
            set;
        }
        public virtual string Author {
            get;
            set;
        }
        public virtual string Language {
            get;
            set;
        }
        public virtual string Url {
            get;
            set;
        }
        public virtual DateTime LastUpdate {
            get;
            set;
        }
        /// <summary>
        /// Pairs with MediaRecord.MediaCollections to link records both ways. Changing this list
        /// leaves those back-references untouched, and the list is null until assigned.
        /// </summary>
        public virtual IList<MediaRecord> Items {
            get;
            set;
        }
    }
}
