using EnterpriseDT.Util;
using Xunit;

namespace Tests
{
  public class GetOptTests
  {
    private static string Parse(string options, params string[] args)
    {
      var getOpt = new GetOpt("test", args, 0, options) { Opterr = false };
      string result = "";
      int option;
      while ((option = getOpt.Getopt()) != -1)
        result += (char)option + (getOpt.OptArg != null ? "=" + getOpt.OptArg : "") + " ";
      return result.Trim() + "|" + getOpt.ErrorMessages;
    }

    [Fact]
    public void ValuesFollowOrJoinTheirLetterAndFlagsGroup()
    {
      Assert.Equal("c=config.db e=out|", Parse("c:de:i:h", "-c", "config.db", "-eout"));
      Assert.Equal("d h|", Parse("c:de:i:h", "-dh"));
      Assert.Equal("o|", Parse("o::", "-o"));
    }

    [Fact]
    public void MissingValuesUnknownLettersAndOperandsAreErrors()
    {
      Assert.Equal("?|Argument required for option 'c' but not found.", Parse("c:d", "-c"));
      Assert.Equal("d ?|Unknown option 'x'.", Parse("c:d", "-dx"));
      Assert.Equal("?|", Parse("c:d", "-x"));
      Assert.Equal("?|Invalid syntax 'file'.", Parse("c:d", "file"));
    }
  }
}
