// Stand-in for Jint's old 0.9 API over the served Jint package, written from the callers.
// JintException is what callers catch from a script: JintCompileException when the
// served parser refuses the text, JintRuntimeException when the running script throws (Value is the
// thrown value). JsException is thrown by host code to raise an exception inside the script.
using System;
using System.Collections.Generic;
using System.Text;
using Jint.Debugger;
using Jint.Native;

namespace Jint
{
    public class JintException : Exception
    {
        public JintException(string message)
            : this(message, 0, null, null, null, null)
        {
        }

        public JintException(string message, int code, SourceCodeDescriptor sourceCode)
            : this(message, code, null, sourceCode, null, null)
        {
        }

        public JintException(string message, int code, JsInstance userData, SourceCodeDescriptor sourceCode, string[] jintStackTrace, Exception innerException)
            : base(message, innerException)
        {
            Code = code;
            UserData = userData;
            SourceCode = sourceCode;
            JintStackTrace = jintStackTrace ?? new string[0];
        }

        public int Code { get; private set; }

        public JsInstance UserData { get; private set; }

        public SourceCodeDescriptor SourceCode { get; private set; }

        public string[] JintStackTrace { get; private set; }
    }

    public class JintRuntimeException : JintException
    {
        public JintRuntimeException(string message, JsInstance value, SourceCodeDescriptor sourceCode, string[] jintStackTrace, Exception innerException)
            : base(message, 0, null, sourceCode, jintStackTrace, innerException)
        {
            Value = value;
        }

        public JsInstance Value { get; private set; }

        /// <summary>
        /// The script's view of the error: its message and where in the script it was thrown.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder(Message);
            foreach (string frame in JintStackTrace)
                text.Append("\n   at ").Append(frame);
            return text.ToString();
        }
    }

    public class JintCompileException : JintException
    {
        public JintCompileException(string message, List<JintCompileError> errors, Exception innerException)
            : base(message, 0, null, null, null, innerException)
        {
            Errors = errors;
        }

        public List<JintCompileError> Errors { get; private set; }
    }

    public class JintCompileError
    {
        public JintCompileError(int lineNumber, int charNumber, string message)
        {
            LineNumber = lineNumber;
            CharNumber = charNumber;
            Message = message;
        }

        public int LineNumber { get; private set; }

        public int CharNumber { get; private set; }

        public string Message { get; private set; }
    }
}

namespace Jint.Native
{
    public class JsException : Exception
    {
        public JsException(JsInstance value)
            : base(value == null ? null : value.ToString())
        {
            Value = value;
        }

        public JsInstance Value { get; private set; }
    }
}
