/*
 * Defines a fixed set of platform values, each pairing a short identifier with a display name,
 * built once in the static constructor and exposed through read-only static properties. FromId
 * maps an identifier string back to its value.
 */
namespace Platforms
{
  internal class PlatformKind
  {
    private static PlatformKind server;
    private static PlatformKind windows;
    private static PlatformKind none;
    private string id;
    private string name;

    static PlatformKind()
    {
      PlatformKind.server = new PlatformKind("SERVER", "Non-Windows");
      PlatformKind.windows = new PlatformKind("WINDOWS", "Windows");
      PlatformKind.none = new PlatformKind("NONE", "None");
    }

    /// <summary>
    /// The constructor is private, so the three static instances are the only ones and can be
    /// compared by reference.
    /// </summary>
    private PlatformKind(string id, string name)
    {
      this.id = id;
      this.name = name;
    }

    public static PlatformKind WINDOWS
    {
      get
      {
        return PlatformKind.windows;
      }
    }

    public static PlatformKind SERVER
    {
      get
      {
        return PlatformKind.server;
      }
    }

    public static PlatformKind NONE
    {
      get
      {
        return PlatformKind.none;
      }
    }

    /// <summary>
    /// Returns the SERVER instance itself, not a separate value.
    /// </summary>
    public static PlatformKind DEFAULT
    {
      get
      {
        return PlatformKind.SERVER;
      }
    }

    public string ID
    {
      get
      {
        return this.id;
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
    }

    /// <summary>
    /// Comparison is exact and case-sensitive; any other string, including null or "windows",
    /// yields NONE.
    /// </summary>
    public static PlatformKind FromId(string id)
    {
      if (id == PlatformKind.WINDOWS.ID)
        return PlatformKind.WINDOWS;
      return id == PlatformKind.SERVER.ID ? PlatformKind.SERVER : PlatformKind.NONE;
    }
  }
}
