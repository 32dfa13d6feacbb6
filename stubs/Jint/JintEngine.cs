// Stand-in for Jint's old 0.9 API over the served Jint package, written from the callers.
// JintEngine runs scripts on one engine of the served package: Run parses (through
// the overridable CompileProgram) and executes, CallFunction calls a script function, SetFunction and
// the Global constructors turn CLR delegates into script functions whose arguments are converted to
// the delegate's parameter types. Values cross as the Js* wrappers of Jint.Native, or as plain CLR
// values (string, double, bool, DateTime) where callers take an object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using Jint.Debugger;
using Jint.Expressions;
using Jint.Native;
using Jint.Parser;
using Jint.Runtime;
using Jint.Runtime.Interop;
using DateInstance = Jint.Native.Date.DateInstance;
using FunctionInstance = Jint.Native.Function.FunctionInstance;
using ObjectInstance = Jint.Native.Object.ObjectInstance;
using Program = Jint.Expressions.Program;

namespace Jint
{
    public class JintEngine
    {
        const string IllegalReturn = "Illegal return statement";

        readonly Engine engine;
        readonly Options options;
        /// <summary>
        /// Each parsed program by the source key its syntax nodes carry (one string instance per
        /// program), to find a node's source name and text.
        /// </summary>
        static readonly ConditionalWeakTable<string, Program> programs = new ConditionalWeakTable<string, Program>();
        static int compiled;
        /// <summary>
        /// The CLR exception behind each script error made from one, so callers still see it as
        /// the inner exception.
        /// </summary>
        readonly ConditionalWeakTable<ObjectInstance, Exception> hostErrors = new ConditionalWeakTable<ObjectInstance, Exception>();
        SourceCodeDescriptor errorSource;
        bool clrAllowed;
        bool securityDisabled;
        bool debugMode;

        public JintEngine()
        {
            Options served = null;
            engine = new Engine(o => served = o);
            options = served;
            Global = new JsGlobal(this);
            Visitor = new ExecutionVisitor(this);
        }

        internal Engine Engine
        {
            get { return engine; }
        }

        public JsGlobal Global { get; private set; }

        public ExecutionVisitor Visitor { get; private set; }

        /// <summary>
        /// Where the script was when the last Run or CallFunction failed, else the code the engine
        /// ran last: the source name, line, column and the text of that line.
        /// </summary>
        public SourceCodeDescriptor CurrentSourceCode
        {
            get { return errorSource ?? Describe(engine.GetLastSyntaxNode()); }
        }

        public object Run(string script)
        {
            return Run(script, null);
        }

        /// <summary>
        /// Runs the script in the global scope. Returns the value of a return at the top level;
        /// a script that is one expression (as typed at a prompt) returns its value. Null when
        /// there is none or it is undefined.
        /// </summary>
        public object Run(string script, string sourceName)
        {
            errorSource = null;
            Program program = CompileProgram(script, sourceName, true);
            object result = Unwrap(Guard(() =>
            {
                engine.Execute(program.Ast);
                return engine.GetCompletionValue();
            }));
            return program.GivesValue ? result : null;
        }

        /// <summary>
        /// Parses the script; allowGlobalReturn lets it return at the top level. A syntax error
        /// throws JintCompileException.
        /// </summary>
        public virtual Program CompileProgram(string script, string sourceName, bool allowGlobalReturn)
        {
            string key = (sourceName ?? "script") + "#" + Interlocked.Increment(ref compiled);
            Jint.Parser.Ast.Program ast;
            try
            {
                ast = new JavaScriptParser().Parse(script, new ParserOptions { Source = key, Tolerant = allowGlobalReturn });
            }
            catch (ParserException e)
            {
                throw CompileError(new List<ParserException> { e });
            }
            var errors = (ast.Errors ?? new List<ParserException>()).Where(e => !e.Message.EndsWith(IllegalReturn)).ToList();
            if (errors.Count > 0)
                throw CompileError(errors);
            bool globalReturn = ast.Errors != null && ast.Errors.Any(e => e.Message.EndsWith(IllegalReturn));
            bool expression = ast.Body.Count() == 1 && ast.Body.First() is Jint.Parser.Ast.ExpressionStatement;
            var program = new Program(ast, script, sourceName, globalReturn || expression);
            programs.Add(key, program);
            return program;
        }

        static Program FindProgram(string key)
        {
            Program program = null;
            if (key != null)
                programs.TryGetValue(key, out program);
            return program;
        }

        /// <summary>
        /// The text of a syntax node, cut from the program it was parsed from; null if unknown.
        /// </summary>
        internal static string SourceText(Jint.Parser.Ast.SyntaxNode node)
        {
            Program program = node.Location == null ? null : FindProgram(node.Location.Source);
            if (program == null || node.Range == null || node.Range[0] < 0 || node.Range[0] > node.Range[1] || node.Range[1] > program.Source.Length)
                return null;
            return program.Source.Substring(node.Range[0], node.Range[1] - node.Range[0]);
        }

        /// <summary>
        /// Calls the global function of that name. Arguments are CLR values or Js* values; the
        /// result is a CLR value for a primitive or a date, JsNull for null, null for undefined,
        /// else the Js* object.
        /// </summary>
        public object CallFunction(string name, params object[] args)
        {
            errorSource = null;
            return Unwrap(Guard(() =>
            {
                JsValue function = engine.Global.Get(name);
                if (!function.IsObject() || !(function.AsObject() is FunctionInstance))
                    throw new JavaScriptException(engine.TypeError, name + " is not a function");
                return ((FunctionInstance)function.AsObject()).Call(JsValue.Undefined, ToJsValues(args));
            }));
        }

        public object CallFunction(JsFunction function, params object[] args)
        {
            return CallFunction(function, true, args);
        }

        /// <summary>
        /// As CallFunction; with unwrap false the result stays a Js* value.
        /// </summary>
        public object CallFunction(JsFunction function, bool unwrap, params object[] args)
        {
            errorSource = null;
            JsValue result = Guard(() => function.Call(JsValue.Undefined, ToJsValues(args)));
            return unwrap ? Unwrap(result) : JsInstance.Wrap(result);
        }

        /// <summary>
        /// Defines a global function that calls the delegate.
        /// </summary>
        public JintEngine SetFunction(string name, Delegate function)
        {
            engine.Global.Put(name, CreateFunction(function, false).ToJsValue(engine), false);
            return this;
        }

        /// <summary>
        /// In debug mode a script error carries where in the script it was thrown.
        /// </summary>
        public void SetDebugMode(bool debugMode)
        {
            this.debugMode = debugMode;
        }

        /// <summary>
        /// With CLR access allowed and security disabled, scripts reach CLR types through the
        /// global System namespace and importNamespace.
        /// </summary>
        public void AllowClr(bool allowed)
        {
            clrAllowed = allowed;
            UpdateClrAccess();
        }

        public void DisableSecurity()
        {
            securityDisabled = true;
            UpdateClrAccess();
        }

        void UpdateClrAccess()
        {
            if (clrAllowed && securityDisabled)
            {
                options.AllowClr(AppDomain.CurrentDomain.GetAssemblies());
                engine.Global.Put("System", new JsValue(new NamespaceReference(engine, "System")), false);
                engine.Global.Put("importNamespace", new JsValue(new ClrFunctionInstance(engine, (thisObject, arguments) => new JsValue(new NamespaceReference(engine, TypeConverter.ToString(arguments.At(0)))))), false);
            }
            else
            {
                engine.Global.Delete("System", false);
                engine.Global.Delete("importNamespace", false);
            }
        }

        /// <summary>
        /// Turns a delegate into a script function. withThis: the delegate takes the object the
        /// function is called on and an array of all arguments.
        /// </summary>
        internal JsFunction CreateFunction(Delegate function, bool withThis)
        {
            ParameterInfo[] parameters = function.GetType().GetMethod("Invoke").GetParameters();
            Type returnType = function.GetType().GetMethod("Invoke").ReturnType;
            var served = new HostFunction(engine, (thisObject, arguments) => CallHost(() =>
            {
                object[] values = new object[parameters.Length];
                if (withThis)
                {
                    values[0] = FromJsValue(thisObject, parameters[0].ParameterType, false);
                    values[1] = arguments.Select(JsInstance.Wrap).ToArray();
                }
                else
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        Type type = parameters[i].ParameterType;
                        if (i == parameters.Length - 1 && type == typeof(JsInstance[]))
                            values[i] = arguments.Skip(i).Select(JsInstance.Wrap).ToArray();
                        else
                            values[i] = FromJsValue(i < arguments.Length ? arguments[i] : JsValue.Undefined, type, i >= arguments.Length);
                    }
                }
                object result;
                try
                {
                    result = function.DynamicInvoke(values);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
                return returnType == typeof(void) ? JsValue.Undefined : ToJsValue(result);
            }), withThis ? 0 : parameters.Length);
            return (JsFunction)JsInstance.Wrap(new JsValue(served));
        }

        /// <summary>
        /// A script function made from CLR code. Called with new, it gives the object the code
        /// returns (a new empty object if it returns none).
        /// </summary>
        sealed class HostFunction : FunctionInstance, IConstructor
        {
            readonly Func<JsValue, JsValue[], JsValue> body;

            internal HostFunction(Engine engine, Func<JsValue, JsValue[], JsValue> body, int length)
                : base(engine, null, null, false)
            {
                this.body = body;
                Prototype = engine.Function.PrototypeObject;
                FastAddProperty("length", length, false, false, false);
                Extensible = true;
            }

            public override JsValue Call(JsValue thisObject, JsValue[] arguments)
            {
                return body(thisObject, arguments);
            }

            public ObjectInstance Construct(JsValue[] arguments)
            {
                JsValue result = body(JsValue.Undefined, arguments);
                return result.IsObject() ? result.AsObject() : Engine.Object.Construct(Arguments.Empty);
            }
        }

        /// <summary>
        /// Runs CLR code called from the script in a scope of its own. An exception it throws
        /// becomes a script exception the script can catch: a JsException throws its value, any
        /// other exception an Error with its message.
        /// </summary>
        internal JsValue CallHost(Func<JsValue> body)
        {
            Visitor.EnterScope(new JsScope(Visitor.CurrentScope));
            try
            {
                return body();
            }
            catch (JavaScriptException)
            {
                throw;
            }
            catch (JsException e)
            {
                throw new JavaScriptException(JsInstance.ToJsValue(e.Value, engine));
            }
            catch (JintRuntimeException e) when (e.Value != null)
            {
                throw new JavaScriptException(e.Value.ToJsValue(engine));
            }
            catch (Exception e)
            {
                ObjectInstance error = engine.Error.Construct(new[] { new JsValue(e.Message) });
                hostErrors.Add(error, e);
                throw new JavaScriptException(new JsValue(error));
            }
            finally
            {
                Visitor.ExitScope();
            }
        }

        JsValue Guard(Func<JsValue> run)
        {
            try
            {
                return run();
            }
            catch (JavaScriptException e)
            {
                JsValue error = e.Error;
                string message = error.IsString() ? error.AsString() : e.Message;
                if (error.IsObject() && (error.AsObject().Class == "Error" || string.IsNullOrEmpty(message)))
                    message = SafeToString(error);
                Exception inner = e;
                if (error.IsObject())
                    hostErrors.TryGetValue(error.AsObject(), out inner);
                Location location = e.Location ?? LastLocation();
                errorSource = Describe(location);
                return Throw(new JintRuntimeException(message, JsInstance.Wrap(error), errorSource, Trace(location), inner ?? e));
            }
            catch (JintException)
            {
                throw;
            }
            catch (Exception e)
            {
                Location location = LastLocation();
                errorSource = Describe(location);
                return Throw(new JintRuntimeException(e.Message, null, errorSource, Trace(location), e));
            }
        }

        string SafeToString(JsValue value)
        {
            try
            {
                return TypeConverter.ToString(value);
            }
            catch (Exception)
            {
                return value.AsObject().Class;
            }
        }

        Location LastLocation()
        {
            var node = engine.GetLastSyntaxNode();
            return node == null ? null : node.Location;
        }

        SourceCodeDescriptor Describe(Jint.Parser.Ast.SyntaxNode node)
        {
            return node == null ? null : Describe(node.Location);
        }

        static SourceCodeDescriptor Describe(Location location)
        {
            if (location == null)
                return null;
            Program program = FindProgram(location.Source);
            string code = null;
            if (program != null)
            {
                string[] lines = program.Source.Split('\n');
                if (location.Start.Line >= 1 && location.Start.Line <= lines.Length)
                    code = lines[location.Start.Line - 1].Trim();
            }
            return new SourceCodeDescriptor(program == null ? null : program.SourceName, location.Start.Line, location.Start.Column, code);
        }

        static JsValue Throw(Exception e)
        {
            throw e;
        }

        string[] Trace(Location location)
        {
            if (!debugMode || location == null)
                return new string[0];
            Program program = FindProgram(location.Source);
            return new[] { (program == null ? "script" : program.SourceName ?? "script") + ":" + location.Start.Line + ":" + location.Start.Column };
        }

        static JintCompileException CompileError(List<ParserException> errors)
        {
            return new JintCompileException(errors[0].Message, errors.Select(e => new JintCompileError(e.LineNumber, e.Column, string.IsNullOrEmpty(e.Description) ? Regex.Replace(e.Message, "^Line [0-9]+: ", "") : e.Description)).ToList(), errors[0]);
        }

        JsValue[] ToJsValues(object[] args)
        {
            return (args ?? new object[0]).Select(ToJsValue).ToArray();
        }

        /// <summary>
        /// A CLR value as the script sees it: primitives and dates as such, a delegate as a
        /// function, any other object with its public members.
        /// </summary>
        internal JsValue ToJsValue(object value)
        {
            if (value == null)
                return JsValue.Null;
            var instance = value as JsInstance;
            if (instance != null)
                return instance.ToJsValue(engine);
            if (value is string)
                return new JsValue((string)value);
            if (value is char)
                return new JsValue(value.ToString());
            if (value is bool)
                return new JsValue((bool)value);
            if (value is DateTime)
                return new JsValue(engine.Date.Construct((DateTime)value));
            if (IsNumeric(value.GetType()))
                return new JsValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            var function = value as Delegate;
            if (function != null)
                return CreateFunction(function, false).ToJsValue(engine);
            return JsValue.FromObject(engine, value);
        }

        /// <summary>
        /// A script value as a CLR value for the caller: see CallFunction.
        /// </summary>
        internal object Unwrap(JsValue value)
        {
            switch (value.Type)
            {
                case Types.Null:
                    return JsNull.Instance;
                case Types.Boolean:
                    return value.AsBoolean();
                case Types.Number:
                    return value.AsNumber();
                case Types.String:
                    return value.AsString();
                case Types.Object:
                    ObjectInstance o = value.AsObject();
                    if (o is DateInstance)
                        return ((DateInstance)o).ToDateTime();
                    if (o is IObjectWrapper)
                        return ((IObjectWrapper)o).Target;
                    return JsInstance.Wrap(value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A script argument for a parameter of the given type. Js* parameters get the wrapper
        /// (null when the argument is missing, or null or undefined unless the type is JsInstance);
        /// CLR parameters get the converted value.
        /// </summary>
        internal object FromJsValue(JsValue value, Type type, bool missing)
        {
            if (typeof(JsInstance).IsAssignableFrom(type))
            {
                if (missing)
                    return null;
                JsInstance instance = JsInstance.Wrap(value);
                if (type == typeof(JsInstance))
                    return instance;
                if (instance is JsNull || instance is JsUndefined)
                    return null;
                if (type.IsInstanceOfType(instance))
                    return instance;
                if (type == typeof(JsString))
                    return Global.StringClass.New(TypeConverter.ToString(value));
                if (type == typeof(JsNumber))
                    return Global.NumberClass.New(TypeConverter.ToNumber(value));
                if (type == typeof(JsBoolean))
                    return Global.BooleanClass.New(TypeConverter.ToBoolean(value));
                throw new JavaScriptException(engine.TypeError, "Expected a " + type.Name.Substring(2).ToLowerInvariant() + " argument");
            }
            if (missing || value.IsUndefined() || value.IsNull())
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(object))
                return Unwrap(value);
            if (type == typeof(string))
                return TypeConverter.ToString(value);
            if (type == typeof(bool))
                return TypeConverter.ToBoolean(value);
            if (type == typeof(DateTime))
                return value.IsDate() ? value.AsDate().ToDateTime() : DateTime.Parse(TypeConverter.ToString(value), CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return value.IsString() ? Enum.Parse(type, value.AsString(), true) : Enum.ToObject(type, TypeConverter.ToInt32(value));
            if (IsNumeric(type))
            {
                double number = type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? TypeConverter.ToNumber(value) : TypeConverter.ToInteger(value);
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            var wrapper = value.IsObject() ? value.AsObject() as IObjectWrapper : null;
            if (wrapper != null && type.IsInstanceOfType(wrapper.Target))
                return wrapper.Target;
            return engine.ClrTypeConverter.Convert(value.ToObject(), type, CultureInfo.InvariantCulture);
        }

        static bool IsNumeric(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return !type.IsEnum;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// The engine's scopes: the global scope at the bottom, one scope more while each host
    /// function runs. Visit looks a name up from the current scope outwards.
    /// </summary>
    public class ExecutionVisitor
    {
        readonly Stack<JsScope> scopes = new Stack<JsScope>();

        internal ExecutionVisitor(JintEngine owner)
        {
            GlobalScope = new JsScope(owner.Engine.Global);
            scopes.Push(GlobalScope);
        }

        /// <summary>
        /// The value Visit found; null when the name is not defined.
        /// </summary>
        public JsInstance Result { get; set; }

        public JsScope GlobalScope { get; private set; }

        public JsScope CurrentScope
        {
            get { return scopes.Count > 0 ? scopes.Peek() : null; }
        }

        public JsScope ExitScope()
        {
            return scopes.Pop();
        }

        public void EnterScope(JsScope scope)
        {
            scopes.Push(scope);
        }

        public void Visit(Identifier identifier)
        {
            Result = null;
            for (JsScope scope = CurrentScope ?? GlobalScope; scope != null; scope = scope.Parent)
            {
                if (scope.HasProperty(identifier.Text))
                {
                    Result = scope[identifier.Text];
                    return;
                }
            }
        }
    }
}
