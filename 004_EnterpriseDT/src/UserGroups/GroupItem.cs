/*
 * Wraps one group row from the configuration data set. GroupID and Name are read from the row, and
 * Name's setter writes straight back into it. Accept leaves membership to the user's
 * IsMemberOfGroup.
 */
namespace UserGroups {
    using EnterpriseDT.Net.FtpServer.Config;
    using GroupRow = EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.GroupRow;
    using EnterpriseDT.Util.Debug;
    using Users;
    using System;

    internal class GroupItem {
        private Logger log;
        private GroupRow groupRow;

        /// <summary>
        /// The row is stored as given, so renaming through this item changes the configuration data
        /// it came from.
        /// </summary>
        internal GroupItem(GroupRow groupRow) {
            this.log = EnterpriseDT.Util.Debug.Logger.GetLogger("Group");
            this.groupRow = groupRow;
        }

        public Guid GroupID =>
            this.groupRow.GroupID;

        public string Name {
            get => 
                this.groupRow.Name;
            set {
                this.groupRow.Name = value;
            }
        }

        public bool Accept(FtpUser user) => 
            user.IsMemberOfGroup(this);
    }
}
