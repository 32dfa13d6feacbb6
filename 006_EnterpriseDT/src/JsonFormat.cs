/// <summary>
/// Holds layout settings for JSON text output: the indent width, whether objects and arrays span
/// several lines, and whether a space follows property names and separates elements. The static
/// constructor builds two shared presets: Default, with no indent and every option off, and Pretty,
/// with a two-space indent and every option on. Every setting has a public setter, so changing a
/// field on Default or Pretty changes it for everyone who uses that shared instance.
/// </summary>
public class JsonFormat
{
    public static JsonFormat Default;

    public static JsonFormat Pretty;

    private int indentSpaceCount;

    private bool isObjectMultiLine;

    private bool isArrayMultiLine;

    private bool isSpaceAfterPropertyName;

    private bool isSpaceBetweenElements;

    public JsonFormat(int indentSpaceCount, bool isObjectMultiLine, bool isArrayMultiLine, bool isSpaceAfterPropertyName, bool isSpaceBetweenElements)
    {
        this.indentSpaceCount = indentSpaceCount;
        this.isObjectMultiLine = isObjectMultiLine;
        this.isArrayMultiLine = isArrayMultiLine;
        this.isSpaceAfterPropertyName = isSpaceAfterPropertyName;
        this.isSpaceBetweenElements = isSpaceBetweenElements;
    }

    public int IndentSpaceCount
    {
        get
        {
            return this.indentSpaceCount;
        }
        set
        {
            this.indentSpaceCount = value;
        }
    }

    public bool IsObjectMultiLine
    {
        get
        {
            return this.isObjectMultiLine;
        }
        set
        {
            this.isObjectMultiLine = value;
        }
    }

    public bool IsArrayMultiLine
    {
        get
        {
            return this.isArrayMultiLine;
        }
        set
        {
            this.isArrayMultiLine = value;
        }
    }

    public bool IsSpaceAfterPropertyName
    {
        get
        {
            return this.isSpaceAfterPropertyName;
        }
        set
        {
            this.isSpaceAfterPropertyName = value;
        }
    }

    public bool IsSpaceBetweenElements
    {
        get
        {
            return this.isSpaceBetweenElements;
        }
        set
        {
            this.isSpaceBetweenElements = value;
        }
    }

    static JsonFormat()
    {
        Default = new JsonFormat(0, false, false, false, false);
        Pretty = new JsonFormat(2, true, true, true, true);
    }
}
