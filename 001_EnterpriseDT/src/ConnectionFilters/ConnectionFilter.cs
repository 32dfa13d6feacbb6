namespace ConnectionFilters
{
	/// <summary>
	/// Decides whether the client accepts the server it is connecting to (by its host key);
	/// false ends the connection.
	/// </summary>
	internal delegate bool ConnectionFilter(ConnectionInfos.ConnectionInfo2 info);
}
