// Stand-in for the image list of a NetAdvantage WinForms item (a tree node's LeftImages): images
// shown beside the item. Adding or clearing tells the owner to show the change.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win
{
    public class ImagesCollection : IEnumerable
    {
        private readonly List<object> images = new List<object>();
        private readonly Action changed;

        internal ImagesCollection(Action changed)
        {
            this.changed = changed;
        }

        /// <summary>
        /// Adds an Image or Icon.
        /// </summary>
        public void Add(object image)
        {
            images.Add(image);
            changed();
        }

        public void Clear()
        {
            images.Clear();
            changed();
        }

        public IEnumerator GetEnumerator()
        {
            return images.GetEnumerator();
        }
    }
}
