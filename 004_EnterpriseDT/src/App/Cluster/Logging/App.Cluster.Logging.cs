/*
 * Supplies a log tag whose name combines the base tag name with the current name of a cluster
 * node.
 */
using EnterpriseDT.Util.Debug;
using App.Cluster;

namespace App.Cluster.Logging
{
    internal class ClusterLogTag : LogTag
    {
        private ClusterNode m_node;

        public ClusterLogTag(ClusterNode node) : base("Cluster")
        {
            m_node = node;
        }


        /// <summary>
        /// Built on every read, so a rename picked up by OnServerRowChanged shows at once; a node
        /// named NodeA gives base.Name + ":NodeA".
        /// </summary>
        public override string Name
        {
            get { return base.Name + ":" + m_node.ToString(); }
        }
    }
}
