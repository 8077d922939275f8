/*
 * Wraps a NodeData record and saves it through INodeDataAccess whenever its id is needed or its
 * name changes. Changing the name clears the stored id before saving, and reading Id when the id
 * is 0 saves the record first.
 */
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using System.Globalization;

namespace Solbenex.Repository
{
    /// <summary>
    /// Wrapper around NodeData
    /// </summary>
    public class PLNode : INode, IIdHolder
    {
        private NodeData nodeData;
        private readonly INodeDataAccess nodeDataAccess;

        public PLNode( Solbenex.PersistentMediaLibrary.NodeData nodeData, Solbenex.PersistentMediaLibrary.INodeDataAccess nodeDataAccess )
        {
            this.nodeData = nodeData;
            this.nodeDataAccess = nodeDataAccess;
        }

        #region INode Members

        public string Id
        {
            get
            {
                // An id of 0 means the record has not been given one yet, so it is saved before
                // the id is read.
                if( nodeData.Id == 0 )
                {
                    Save();
                }
                // Invariant culture keeps the id text independent of the current thread's culture
                // settings.
                return nodeData.Id.ToString( CultureInfo.InvariantCulture );
            }
            private set { Id = value; }
        }

        public string Name
        {
            get { return nodeData.Name; }
            set
            {
                if (value != nodeData.Name)
                {
                    nodeData.Name = value;
                    // The id is reset to 0 before the save whenever the name actually changes;
                    // setting the same name does nothing.
                    nodeData.Id = 0;
                    Save();
                }
            }
        }

        internal NodeData NodeData
        {
            get { return nodeData; }
            set { nodeData = value; }
        }
        #endregion

        public void Save()
        {
            nodeDataAccess.SaveOrUpdate<NodeData>( nodeData );
        }
    }
}
