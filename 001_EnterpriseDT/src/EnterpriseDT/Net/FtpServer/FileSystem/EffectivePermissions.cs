namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Provides accessors into a PermissionBits value
	/// </summary>
	public class EffectivePermissions
	{
        #region Fields

        PermissionBits      bits                = PermissionBits.None;

        #endregion    

        #region Construction

        /// <summary>
        /// Create a new EffectivePermissions with the given permissions 
        /// </summary>
        /// <param name="permissionBits">The permissions</param>
        public EffectivePermissions( PermissionBits permissionBits ) 
        {
            this.bits = permissionBits;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Get whether a permission is set
        /// </summary>
        public bool this[ PermissionBits bit ] 
        {
            // True when any bit of the queried mask is set, not all of them. With bits 0b0101, a
            // query of 0b0110 gives true; None always gives false.
            get { return (bits & bit) != 0; }
        }

        /// <summary>
        /// The permissions either holds
        /// </summary>
        public static EffectivePermissions operator |( EffectivePermissions a, EffectivePermissions b )
        {
            return new EffectivePermissions( a.bits | b.bits );
        }

        #endregion
    }
}
