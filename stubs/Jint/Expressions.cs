// Stand-in for Jint's old 0.9 API over the served Jint package, written from the callers.
// A Program is a script parsed once by the served parser and run as often as a
// caller likes; an Identifier names a variable for ExecutionVisitor.Visit to look up.
namespace Jint.Expressions
{
    public class Program
    {
        internal Program(Jint.Parser.Ast.Program ast, string source, string sourceName, bool givesValue)
        {
            Ast = ast;
            Source = source;
            SourceName = sourceName;
            GivesValue = givesValue;
        }

        internal Jint.Parser.Ast.Program Ast { get; private set; }

        internal string Source { get; private set; }

        internal string SourceName { get; private set; }

        /// <summary>
        /// Whether running the program gives a value: it returns at the top level, or it is one
        /// expression.
        /// </summary>
        internal bool GivesValue { get; private set; }
    }

    public class Identifier
    {
        public Identifier(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
