/*
 * Roles numbered 3 to 5, so the default value 0 names no role.
 */
namespace Roles
{
    internal enum Role
    {
        Owner = 3,
        Guest = 4,
        Member = 5,
    }
}
