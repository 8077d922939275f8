// Stand-in for Infragistics.Shared.SubObjectBase (NetAdvantage WinForms): the base of the library's
// sub-objects (tree nodes, tabs, value list items). Callers read the Tag it carries.
using System;

namespace Infragistics.Shared
{
    [Serializable]
    public abstract class SubObjectBase
    {
        /// <summary>
        /// Any object the caller attaches to this item.
        /// </summary>
        public object Tag { get; set; }
    }
}
