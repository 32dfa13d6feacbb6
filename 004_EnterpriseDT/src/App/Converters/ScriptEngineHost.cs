/*
 * Extends a Jint script engine with helpers that turn .NET values into script values, build script
 * objects and temporarily rearrange the visitor's scope stack. ToJsValue maps single values, while
 * ConvertToJsInstance walks dictionaries and lists recursively and hands each leaf to ToJsValue.
 * Compiled programs go into a static cache that every host shares, looked up by script text alone.
 * The scope helpers pop the current scope and push it back in a finally block, so the stack is
 * restored even when a script throws. Disposing the host disposes every object registered through
 * TrackDisposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jint;
using Jint.Debugger;
using Jint.Delegates;
using Jint.Expressions;
using Jint.Native;
using App.ScriptBinding;
using App.Scripting;

namespace App.Converters {
    class ScriptEngineHost : JintEngine, IDisposable {
        /// <summary>
        /// Shared by all hosts; because only the script text is used as the key, a program compiled
        /// under one sourceName or flag is reused for any later call with identical text.
        /// </summary>
        static ProgramCache programCache = new ProgramCache();
        Dictionary<string, bool> flags = new Dictionary<string, bool>();
        List<IDisposable> disposables = new List<IDisposable>();
        bool clrAccessAllowed = false;

        /// <summary>
        /// Disposes in registration order; an exception from one disposable is swallowed so the
        /// remaining ones are still disposed.
        /// </summary>
        public void Dispose() {
            disposables.ForEach(disposable => {
                try {
                    disposable.Dispose();
                } catch {
                }
            });
        }

        public void TrackDisposable(IDisposable disposable) {
            disposables.Add(disposable);
        }

        /// <summary>
        /// Evaluates the name as an identifier expression in the visitor's current state; a binding
        /// that is not a JsFunction makes the cast throw.
        /// </summary>
        public JsFunction GetGlobalFunction(string name) {
            Visitor.Visit(new Identifier(name));
            return (JsFunction)Visitor.Result;
        }

        /// <summary>
        /// Checks run in order: null and DBNull become script null, an existing JsObject passes
        /// through unchanged, and long, int, float and double all become Number, so ToJsValue(5)
        /// yields Number 5. Any other type, such as decimal, throws ArgumentException.
        /// </summary>
        public JsObject ToJsValue<T>(T value) {
            if (value == null || value is DBNull)
                return JsNull.Instance;
            if (value is JsObject)
                return (JsObject)(object)value;
            if (value is bool)
                return Global.BooleanClass.New((bool)(object)value);
            if (value is string)
                return Global.StringClass.New((string)(object)value);
            if (value is DateTime)
                return Global.DateClass.New((DateTime)(object)value);
            if (value is long)
                return Global.NumberClass.New((long)(object)value);
            if (value is int)
                return Global.NumberClass.New((int)(object)value);
            if (value is float)
                return Global.NumberClass.New((float)(object)value);
            if (value is double)
                return Global.NumberClass.New((double)(object)value);
            if (value is byte[])
                return CreateByteArrayObject((byte[])(object)value);
            throw new ArgumentException("Unsupported literal type: " + value.GetType().FullName);
        }

        /// <summary>
        /// Exposes the CLR array with length, getByte, toBase64, and toString, which decodes the
        /// bytes as UTF-8. For a two-byte array, length is 2 and getByte(1) returns the second byte
        /// as a number.
        /// </summary>
        JsObject CreateByteArrayObject(byte[] bytes) {
            var value = bytes;
            return this.WrapObject(value)
              .AddValue("length", this.ToJsValue(value.Length))
              .AddFunction("getByte", new Jint.Delegates.Func<JsNumber, JsNumber>(index => {
                  // The script number is converted to an integer first; any result outside 0 to
                  // Length-1 throws instead of reading past the array.
                  int num = index.ToInteger();
                  if (num < 0 || num >= value.Length)
                      throw new ArgumentOutOfRangeException("index");
                  return (JsNumber)this.ToJsValue<int>(value[num]);
              }))
              .AddFunction("toBase64", new Jint.Delegates.Func<JsString>(() => (JsString)this.ToJsValue(Convert.ToBase64String(value))))
              .AddFunction("toString", new Jint.Delegates.Func<JsString>(() => (JsString)this.ToJsValue(System.Text.Encoding.UTF8.GetString(value))))
              .GetScriptObject();
        }

        public JsArray CreateJsArray() {
            return Global.ArrayClass.New();
        }

        public ScriptObjectBuilder CreateObjectBuilder() {
            return new ScriptObjectBuilder(this, new JsObject());
        }

        public ScriptObjectBuilder WrapObject(object target) {
            return new ScriptObjectBuilder(this, (JsObject)Global.WrapClr(target));
        }

        public ScriptObjectBuilder DefineGlobalObject(string name) {
            var builder = new ScriptObjectBuilder(this, new JsObject());
            // Registered at once under the given name, replacing any global of that name.
            Visitor.GlobalScope[name] = builder.GetScriptObject();
            return builder;
        }

        public JsScope GetCurrentScope() {
            return Visitor.CurrentScope;
        }

        public JsScope GetGlobalScope() {
            return Visitor.GlobalScope;
        }

        /// <summary>
        /// Pops the current scope only to read the scope beneath it, then pushes the popped scope
        /// back, so the caller gets the enclosing scope and the stack is unchanged.
        /// </summary>
        public JsScope DetachCurrentScope() {
            JsScope scope = null;
            try {
                scope = Visitor.ExitScope();
                return Visitor.CurrentScope;
            } finally {
                Visitor.EnterScope(scope);
            }
        }

        /// <summary>
        /// Only script-defined named functions are kept; CLR-backed and anonymous functions are
        /// skipped.
        /// </summary>
        public JsFunction[] GetGlobalFunctions() {
            var list = new List<JsFunction>();
            JsFunction function;
            foreach (var value in Visitor.GlobalScope.GetValues()) {
                if (value is JsFunction) {
                    function = (JsFunction)value;
                    if (!function.IsClr && function.Name != null)
                        list.Add(function);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The current scope is popped so the script runs in the enclosing scope, and it is pushed
        /// back even if the run throws.
        /// </summary>
        public object RunWithoutScope(string script, string sourceName) {
            JsScope tempscope = null;
            try {
                tempscope = Visitor.ExitScope();
                return base.Run(script, sourceName);
            } finally {
                Visitor.EnterScope(tempscope);
            }
        }

        public override Program CompileProgram(string script, string sourceName, bool flag) {
            Program program;
            if (!programCache.TryGetProgram(script, out program)) {
                program = base.CompileProgram(script, sourceName, flag);
                programCache.AddProgram(script, program);
            }
            return program;
        }

        /// <summary>
        /// Elements are replaced in place; a null array is ignored.
        /// </summary>
        public void ConvertArguments(params object[] objects) {
            if (objects == null)
                return;
            for (int num = 0; num < objects.Length; num++) {
                objects[num] = ConvertToJsInstance(objects[num]);
            }
        }

        /// <summary>
        /// A dictionary becomes an object and a list becomes an array. A byte[] also implements
        /// IList, so it is excluded here to stay a byte-array object.
        /// </summary>
        public JsInstance ConvertToJsInstance(object value) {
            if (value is IDictionary)
                return ConvertDictionary((IDictionary)value);
            if (value is IList && !(value is byte[]))
                return ConvertList((IList)value);
            return this.ToJsValue(value);
        }

        JsObject ConvertDictionary(IDictionary dictionary) {
            JsObject result = this.CreateObjectBuilder().GetScriptObject();
            object obj;
            // Keys are cast to string, so a dictionary with non-string keys throws
            // InvalidCastException.
            foreach (string key in dictionary.Keys) {
                obj = dictionary[key];
                if (obj is IDictionary)
                    (result)[key] = ConvertDictionary((IDictionary)obj);
                else if (obj is IList && !(obj is byte[]))
                    (result)[key] = ConvertList((IList)obj);
                else
                    (result)[key] = this.ToJsValue(obj);
            }
            return result;
        }

        JsArray ConvertList(IList list) {
            JsArray result = this.CreateJsArray();
            // Each element keeps its index, and nested dictionaries and lists are converted
            // recursively.
            for (int i = 0; i < list.Count; i++) {
                object value = list[i];
                if (value is IDictionary)
                    result.put(i, ConvertDictionary((IDictionary)value));
                else if (value is IList && !(value is byte[]))
                    result.put(i, ConvertList((IList)value));
                else
                    result.put(i, this.ToJsValue(value));
            }
            return result;
        }

        /// <summary>
        /// Returns the live dictionary, so callers change this host's flags directly.
        /// </summary>
        public Dictionary<string, bool> GetFlags() {
            return flags;
        }

        public bool IsClrAccessAllowed() {
            return clrAccessAllowed;
        }

        /// <summary>
        /// Only stores the value; code that enforces it reads IsClrAccessAllowed.
        /// </summary>
        public void SetClrAccessAllowed(bool allowed) {
            clrAccessAllowed = allowed;
        }
    }
}
