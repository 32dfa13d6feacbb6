namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// Where a system certificate store lives. The user locations open the current user's
	/// stores, the others the machine's.
	/// </summary>
	public enum StoreLocation
	{
		CurrentUser,
		CurrentUserGroupPolicy,
		LocalMachine,
		LocalMachineEnterprise,
		LocalMachineGroupPolicy,
		Services,
		Users,
	}
}
