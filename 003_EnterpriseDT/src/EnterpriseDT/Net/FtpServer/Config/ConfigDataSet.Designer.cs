namespace EnterpriseDT.Net.FtpServer.Config
{
	using System.Data;

	/// <summary>
	///Represents a strongly typed in-memory cache of data.
	///</summary>
	public partial class ConfigDataSet : DataSet {
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		private void InitClass() {
			this.DataSetName = "ConfigDataSet";
			this.Prefix = "";
			this.Namespace = "http://tempuri.org/ConfigDataSet.xsd";
			this.EnforceConstraints = true;
			// Sent without its schema, which both ends know: the schema alone (some 60 KB) would
			// not fit in a SITE command of the admin API.
			this.SchemaSerializationMode = global::System.Data.SchemaSerializationMode.ExcludeSchema;
			this.tableGroup = new GroupDataTable();
			base.Tables.Add(this.tableGroup);
			this.tableMembership = new MembershipDataTable();
			base.Tables.Add(this.tableMembership);
			this.tableLanguage = new LanguageDataTable();
			base.Tables.Add(this.tableLanguage);
			this.tableLanguageMessage = new LanguageMessageDataTable();
			base.Tables.Add(this.tableLanguageMessage);
			this.tableMessage = new MessageDataTable();
			base.Tables.Add(this.tableMessage);
			this.tablePlugIn = new PlugInDataTable();
			base.Tables.Add(this.tablePlugIn);
			this.tableUser = new UserDataTable();
			base.Tables.Add(this.tableUser);
			this.tablePlugInType = new PlugInTypeDataTable();
			base.Tables.Add(this.tablePlugInType);
			this.tableNodeType = new NodeTypeDataTable();
			base.Tables.Add(this.tableNodeType);
			this.tableAuthenticationType = new AuthenticationTypeDataTable();
			base.Tables.Add(this.tableAuthenticationType);
			this.tableAuthorizationType = new AuthorizationTypeDataTable();
			base.Tables.Add(this.tableAuthorizationType);
			this.tableServer = new ServerDataTable();
			base.Tables.Add(this.tableServer);
			this.tableServerSite = new ServerSiteDataTable();
			base.Tables.Add(this.tableServerSite);
			this.tableSiteUser = new SiteUserDataTable();
			base.Tables.Add(this.tableSiteUser);
			this.tableSite = new SiteDataTable();
			base.Tables.Add(this.tableSite);
			this.tableListingFormat = new ListingFormatDataTable();
			base.Tables.Add(this.tableListingFormat);
			this.tableNode = new NodeDataTable();
			base.Tables.Add(this.tableNode);
			this.tableVersion = new VersionDataTable();
			base.Tables.Add(this.tableVersion);
			this.tableGlobal = new GlobalDataTable();
			base.Tables.Add(this.tableGlobal);
			this.tableIPFilter = new IPFilterDataTable();
			base.Tables.Add(this.tableIPFilter);
			this.tableIPFilterRule = new IPFilterRuleDataTable();
			base.Tables.Add(this.tableIPFilterRule);
			this.tableGroupPlugInPermission = new GroupPlugInPermissionDataTable();
			base.Tables.Add(this.tableGroupPlugInPermission);
			this.tableUserPlugInPermission = new UserPlugInPermissionDataTable();
			base.Tables.Add(this.tableUserPlugInPermission);
			this.tableRuntimeVariable = new RuntimeVariableDataTable();
			base.Tables.Add(this.tableRuntimeVariable);
			global::System.Data.ForeignKeyConstraint fkc;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_Group_Membership", new global::System.Data.DataColumn[] {
								this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
								this.tableMembership.GroupIDColumn});
			this.tableMembership.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_User_Membership", new global::System.Data.DataColumn[] {
								this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
								this.tableMembership.UserIDColumn});
			this.tableMembership.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("Language_LanguageMessage", new global::System.Data.DataColumn[] {
								this.tableLanguage.LanguageIDColumn}, new global::System.Data.DataColumn[] {
								this.tableLanguageMessage.LanguageIDColumn});
			this.tableLanguageMessage.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("Message_LanguageMessage", new global::System.Data.DataColumn[] {
								this.tableMessage.MessageIDColumn}, new global::System.Data.DataColumn[] {
								this.tableLanguageMessage.MessageIDColumn});
			this.tableLanguageMessage.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("PlugInType_PlugIn", new global::System.Data.DataColumn[] {
								this.tablePlugInType.PlugInTypeIDColumn}, new global::System.Data.DataColumn[] {
								this.tablePlugIn.PlugInTypeIDColumn});
			this.tablePlugIn.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("AuthorizationType_User", new global::System.Data.DataColumn[] {
								this.tableAuthorizationType.AuthorizationTypeIDColumn}, new global::System.Data.DataColumn[] {
								this.tableUser.AuthorizationTypeIDColumn});
			this.tableUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("UserType_User", new global::System.Data.DataColumn[] {
								this.tableAuthenticationType.AuthenticationTypeIDColumn}, new global::System.Data.DataColumn[] {
								this.tableUser.AuthenticationTypeIDColumn});
			this.tableUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("Language_User", new global::System.Data.DataColumn[] {
								this.tableLanguage.LanguageIDColumn}, new global::System.Data.DataColumn[] {
								this.tableUser.LanguageIDColumn});
			this.tableUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_PlugIn_NodeType", new global::System.Data.DataColumn[] {
								this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
								this.tableNodeType.PlugInIDColumn});
			this.tableNodeType.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_Site_ServerSite", new global::System.Data.DataColumn[] {
								this.tableSite.SiteIDColumn}, new global::System.Data.DataColumn[] {
								this.tableServerSite.SiteIDColumn});
			this.tableServerSite.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_Server_ServerSite", new global::System.Data.DataColumn[] {
								this.tableServer.ServerIDColumn}, new global::System.Data.DataColumn[] {
								this.tableServerSite.ServerIDColumn});
			this.tableServerSite.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_User_SiteUser", new global::System.Data.DataColumn[] {
								this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
								this.tableSiteUser.UserIDColumn});
			this.tableSiteUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_Site_SiteUser", new global::System.Data.DataColumn[] {
								this.tableSite.SiteIDColumn}, new global::System.Data.DataColumn[] {
								this.tableSiteUser.SiteIDColumn});
			this.tableSiteUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("SiteUser_Node", new global::System.Data.DataColumn[] {
								this.tableNode.NodeIDColumn}, new global::System.Data.DataColumn[] {
								this.tableSiteUser.NodeIDColumn});
			this.tableSiteUser.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_User_Site", new global::System.Data.DataColumn[] {
								this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
								this.tableSite.AnonymousUserIDColumn});
			this.tableSite.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_ListingFormat_Site", new global::System.Data.DataColumn[] {
								this.tableListingFormat.ListingFormatIDColumn}, new global::System.Data.DataColumn[] {
								this.tableSite.ListingFormatIDColumn});
			this.tableSite.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("Node_User", new global::System.Data.DataColumn[] {
								this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
								this.tableNode.OwnerIDColumn});
			this.tableNode.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("NodeType_Node", new global::System.Data.DataColumn[] {
								this.tableNodeType.NodeTypeIDColumn}, new global::System.Data.DataColumn[] {
								this.tableNode.NodeTypeIDColumn});
			this.tableNode.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("Node_Group", new global::System.Data.DataColumn[] {
								this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
								this.tableNode.GroupIDColumn});
			this.tableNode.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.SetNull;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_Group_GroupPlugInPermission", new global::System.Data.DataColumn[] {
								this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
								this.tableGroupPlugInPermission.GroupIDColumn});
			this.tableGroupPlugInPermission.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_PlugIn_GroupPlugInPermission", new global::System.Data.DataColumn[] {
								this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
								this.tableGroupPlugInPermission.PlugInIDColumn});
			this.tableGroupPlugInPermission.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_PlugIn_UserPlugInPermission", new global::System.Data.DataColumn[] {
								this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
								this.tableUserPlugInPermission.PlugInIDColumn});
			this.tableUserPlugInPermission.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			fkc = new global::System.Data.ForeignKeyConstraint("FK_User_UserPlugInPermission", new global::System.Data.DataColumn[] {
								this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
								this.tableUserPlugInPermission.UserIDColumn});
			this.tableUserPlugInPermission.Constraints.Add(fkc);
			fkc.AcceptRejectRule = global::System.Data.AcceptRejectRule.None;
			fkc.DeleteRule = global::System.Data.Rule.Cascade;
			fkc.UpdateRule = global::System.Data.Rule.None;
			this.relationFK_Group_Membership = new global::System.Data.DataRelation("FK_Group_Membership", new global::System.Data.DataColumn[] {
						this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
						this.tableMembership.GroupIDColumn}, false);
			this.Relations.Add(this.relationFK_Group_Membership);
			this.relationFK_User_Membership = new global::System.Data.DataRelation("FK_User_Membership", new global::System.Data.DataColumn[] {
						this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
						this.tableMembership.UserIDColumn}, false);
			this.Relations.Add(this.relationFK_User_Membership);
			this.relationLanguage_LanguageMessage = new global::System.Data.DataRelation("Language_LanguageMessage", new global::System.Data.DataColumn[] {
						this.tableLanguage.LanguageIDColumn}, new global::System.Data.DataColumn[] {
						this.tableLanguageMessage.LanguageIDColumn}, false);
			this.Relations.Add(this.relationLanguage_LanguageMessage);
			this.relationMessage_LanguageMessage = new global::System.Data.DataRelation("Message_LanguageMessage", new global::System.Data.DataColumn[] {
						this.tableMessage.MessageIDColumn}, new global::System.Data.DataColumn[] {
						this.tableLanguageMessage.MessageIDColumn}, false);
			this.Relations.Add(this.relationMessage_LanguageMessage);
			this.relationPlugInType_PlugIn = new global::System.Data.DataRelation("PlugInType_PlugIn", new global::System.Data.DataColumn[] {
						this.tablePlugInType.PlugInTypeIDColumn}, new global::System.Data.DataColumn[] {
						this.tablePlugIn.PlugInTypeIDColumn}, false);
			this.Relations.Add(this.relationPlugInType_PlugIn);
			this.relationAuthorizationType_User = new global::System.Data.DataRelation("AuthorizationType_User", new global::System.Data.DataColumn[] {
						this.tableAuthorizationType.AuthorizationTypeIDColumn}, new global::System.Data.DataColumn[] {
						this.tableUser.AuthorizationTypeIDColumn}, false);
			this.Relations.Add(this.relationAuthorizationType_User);
			this.relationUserType_User = new global::System.Data.DataRelation("UserType_User", new global::System.Data.DataColumn[] {
						this.tableAuthenticationType.AuthenticationTypeIDColumn}, new global::System.Data.DataColumn[] {
						this.tableUser.AuthenticationTypeIDColumn}, false);
			this.Relations.Add(this.relationUserType_User);
			this.relationLanguage_User = new global::System.Data.DataRelation("Language_User", new global::System.Data.DataColumn[] {
						this.tableLanguage.LanguageIDColumn}, new global::System.Data.DataColumn[] {
						this.tableUser.LanguageIDColumn}, false);
			this.Relations.Add(this.relationLanguage_User);
			this.relationFK_PlugIn_NodeType = new global::System.Data.DataRelation("FK_PlugIn_NodeType", new global::System.Data.DataColumn[] {
						this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
						this.tableNodeType.PlugInIDColumn}, false);
			this.Relations.Add(this.relationFK_PlugIn_NodeType);
			this.relationFK_Site_ServerSite = new global::System.Data.DataRelation("FK_Site_ServerSite", new global::System.Data.DataColumn[] {
						this.tableSite.SiteIDColumn}, new global::System.Data.DataColumn[] {
						this.tableServerSite.SiteIDColumn}, false);
			this.Relations.Add(this.relationFK_Site_ServerSite);
			this.relationFK_Server_ServerSite = new global::System.Data.DataRelation("FK_Server_ServerSite", new global::System.Data.DataColumn[] {
						this.tableServer.ServerIDColumn}, new global::System.Data.DataColumn[] {
						this.tableServerSite.ServerIDColumn}, false);
			this.Relations.Add(this.relationFK_Server_ServerSite);
			this.relationFK_User_SiteUser = new global::System.Data.DataRelation("FK_User_SiteUser", new global::System.Data.DataColumn[] {
						this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSiteUser.UserIDColumn}, false);
			this.Relations.Add(this.relationFK_User_SiteUser);
			this.relationFK_Site_SiteUser = new global::System.Data.DataRelation("FK_Site_SiteUser", new global::System.Data.DataColumn[] {
						this.tableSite.SiteIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSiteUser.SiteIDColumn}, false);
			this.Relations.Add(this.relationFK_Site_SiteUser);
			this.relationSiteUser_Node = new global::System.Data.DataRelation("SiteUser_Node", new global::System.Data.DataColumn[] {
						this.tableNode.NodeIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSiteUser.NodeIDColumn}, false);
			this.Relations.Add(this.relationSiteUser_Node);
			this.relationFK_User_Site = new global::System.Data.DataRelation("FK_User_Site", new global::System.Data.DataColumn[] {
						this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSite.AnonymousUserIDColumn}, false);
			this.Relations.Add(this.relationFK_User_Site);
			this.relationFK_ListingFormat_Site = new global::System.Data.DataRelation("FK_ListingFormat_Site", new global::System.Data.DataColumn[] {
						this.tableListingFormat.ListingFormatIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSite.ListingFormatIDColumn}, false);
			this.Relations.Add(this.relationFK_ListingFormat_Site);
			this.relationNode_User = new global::System.Data.DataRelation("Node_User", new global::System.Data.DataColumn[] {
						this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
						this.tableNode.OwnerIDColumn}, false);
			this.Relations.Add(this.relationNode_User);
			this.relationNodeType_Node = new global::System.Data.DataRelation("NodeType_Node", new global::System.Data.DataColumn[] {
						this.tableNodeType.NodeTypeIDColumn}, new global::System.Data.DataColumn[] {
						this.tableNode.NodeTypeIDColumn}, false);
			this.Relations.Add(this.relationNodeType_Node);
			this.relationNode_Group = new global::System.Data.DataRelation("Node_Group", new global::System.Data.DataColumn[] {
						this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
						this.tableNode.GroupIDColumn}, false);
			this.Relations.Add(this.relationNode_Group);
			this.relationFK_Group_GroupPlugInPermission = new global::System.Data.DataRelation("FK_Group_GroupPlugInPermission", new global::System.Data.DataColumn[] {
						this.tableGroup.GroupIDColumn}, new global::System.Data.DataColumn[] {
						this.tableGroupPlugInPermission.GroupIDColumn}, false);
			this.Relations.Add(this.relationFK_Group_GroupPlugInPermission);
			this.relationFK_PlugIn_GroupPlugInPermission = new global::System.Data.DataRelation("FK_PlugIn_GroupPlugInPermission", new global::System.Data.DataColumn[] {
						this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
						this.tableGroupPlugInPermission.PlugInIDColumn}, false);
			this.Relations.Add(this.relationFK_PlugIn_GroupPlugInPermission);
			this.relationFK_PlugIn_UserPlugInPermission = new global::System.Data.DataRelation("FK_PlugIn_UserPlugInPermission", new global::System.Data.DataColumn[] {
						this.tablePlugIn.PlugInIDColumn}, new global::System.Data.DataColumn[] {
						this.tableUserPlugInPermission.PlugInIDColumn}, false);
			this.Relations.Add(this.relationFK_PlugIn_UserPlugInPermission);
			this.relationFK_User_UserPlugInPermission = new global::System.Data.DataRelation("FK_User_UserPlugInPermission", new global::System.Data.DataColumn[] {
						this.tableUser.UserIDColumn}, new global::System.Data.DataColumn[] {
						this.tableUserPlugInPermission.UserIDColumn}, false);
			this.Relations.Add(this.relationFK_User_UserPlugInPermission);
			this.relationSite_IPFilter = new global::System.Data.DataRelation("Site_IPFilter", new global::System.Data.DataColumn[] {
						this.tableIPFilter.IPFilterIDColumn}, new global::System.Data.DataColumn[] {
						this.tableSite.IPFilterIDColumn}, false);
			this.Relations.Add(this.relationSite_IPFilter);
			this.relationIPFilter_IPFilterRule = new global::System.Data.DataRelation("IPFilter_IPFilterRule", new global::System.Data.DataColumn[] {
						this.tableIPFilter.IPFilterIDColumn}, new global::System.Data.DataColumn[] {
						this.tableIPFilterRule.IPFilterIDColumn}, false);
			this.Relations.Add(this.relationIPFilter_IPFilterRule);
			this.InitClassMain();
		}
		
}
}
