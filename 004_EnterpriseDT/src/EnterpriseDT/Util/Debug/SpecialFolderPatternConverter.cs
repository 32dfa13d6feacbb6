using System;
using System.IO;

namespace EnterpriseDT.Util.Debug
{
	/// <summary>
	/// Converts a configuration variable into the path of a special folder.
	/// </summary>
	public class SpecialFolderPatternConverter : log4net.Util.PatternConverter
	{
		override protected void Convert(TextWriter writer, object state)
		{ 
			// Option names an Environment.SpecialFolder member, matched without regard to case; an
			// unknown name makes Enum.Parse throw.
			Environment.SpecialFolder folder = 
				(System.Environment.SpecialFolder) Enum.Parse(typeof(Environment.SpecialFolder), Option, true);
			writer.Write(Environment.GetFolderPath(folder));
		}
	}
}
