namespace Roles
{
    /// <summary>
    /// Owner and Member share the value 3. A stored Role cannot tell them apart, and ToString may
    /// print either name.
    /// </summary>
    internal enum Role
    {
        Owner = 3,
        Guest = 4,
        Member = 3,
    }
}
