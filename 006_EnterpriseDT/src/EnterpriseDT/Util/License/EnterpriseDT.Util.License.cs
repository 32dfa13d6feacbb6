namespace EnterpriseDT.Util.License {
  public enum Edition {
    Free,
    Standard,
    Professional,
    Enterprise,
    /// <summary>
    /// Trial is an alias with the same value as Enterprise, so the two cannot be told apart.
    /// </summary>
    Trial = Enterprise,
    /// <summary>
    /// The edition above Enterprise; file sharing needs it.
    /// </summary>
    System
  }

  public enum MachineIDType {
    SID, UUID, AWSInstanceName
  }

  public enum LicenseType {
    /// <summary>
    /// Corporate is 2, matching the top nibble of the flags byte; 1 has no name.
    /// </summary>
    MachineID, Corporate = 2
  }

  public enum LinkBoxUserLevel {
    /// <summary>
    /// Order matters because values are cast directly from three bits of the key's flags byte.
    /// </summary>
    UsersDefault, Users5, Users10, Users50, Users100, Users500, Users1000, UsersUnlimited
  }
}
