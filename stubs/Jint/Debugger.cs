// Stand-in for Jint's old 0.9 API over the served Jint package, written from the callers.
// Describes the piece of script that was running: where it starts and its text.
namespace Jint.Debugger
{
    public class SourceCodeDescriptor
    {
        public SourceCodeDescriptor(string sourceName, int line, int character, string code)
        {
            Start = new Location(sourceName, line, character);
            Code = code;
        }

        public Location Start { get; private set; }

        public string Code { get; private set; }

        public override string ToString()
        {
            return (Start.SourceName ?? "script") + " (" + Start.Line + ", " + Start.Char + "): " + Code;
        }

        public class Location
        {
            public Location(string sourceName, int line, int character)
            {
                SourceName = sourceName;
                Line = line;
                Char = character;
            }

            public string SourceName { get; private set; }

            public int Line { get; private set; }

            public int Char { get; private set; }
        }
    }
}
