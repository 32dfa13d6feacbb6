// Stand-in for Jint's old 0.9 API over the served Jint package, written from the callers.
// Each Js* object stands for one value of the served engine: objects, arrays,
// functions and dates wrap the served engine's own instance (one wrapper per instance, so callers can
// key dictionaries by it), and strings, numbers and booleans carry the primitive. A JsObject made with
// `new JsObject()` keeps its properties until it is first handed to an engine, then becomes a real
// object of that engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jint.Runtime;
using Jint.Runtime.Interop;
using ArrayInstance = Jint.Native.Array.ArrayInstance;
using DateInstance = Jint.Native.Date.DateInstance;
using Engine = Jint.Engine;
using FunctionInstance = Jint.Native.Function.FunctionInstance;
using ObjectInstance = Jint.Native.Object.ObjectInstance;
using ScriptFunctionInstance = Jint.Native.Function.ScriptFunctionInstance;
using ServedDescriptor = Jint.Runtime.Descriptors.PropertyDescriptor;

namespace Jint.Native
{
    /// <summary>
    /// Marks a class whose members scripts are meant to call.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowJintInvocationAttribute : Attribute
    {
    }

    public abstract class JsInstance
    {
        static readonly ConditionalWeakTable<ObjectInstance, JsDictionaryObject> wrappers = new ConditionalWeakTable<ObjectInstance, JsDictionaryObject>();

        object value;

        /// <summary>
        /// The CLR value this script value stands for: the string, number, boolean or date, the
        /// wrapped CLR object, or whatever a caller stored on a plain object.
        /// </summary>
        public virtual object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public virtual bool IsClr
        {
            get { return false; }
        }

        public virtual bool ToBoolean()
        {
            return TypeConverter.ToBoolean(ToJsValue(null));
        }

        public virtual double ToNumber()
        {
            return TypeConverter.ToNumber(ToJsValue(null));
        }

        public int ToInteger()
        {
            return TypeConverter.ToInt32(new JsValue(ToNumber()));
        }

        /// <summary>
        /// The value as a plain CLR object: Value where there is one, else the served engine's own
        /// conversion (an array becomes object[], an object a dictionary).
        /// </summary>
        public virtual object ToObject()
        {
            return Value ?? ToJsValue(null).ToObject();
        }

        public override string ToString()
        {
            return TypeConverter.ToString(ToJsValue(null));
        }

        /// <summary>
        /// The served engine's value; an object not yet in an engine joins the one given.
        /// </summary>
        internal abstract JsValue ToJsValue(Engine engine);

        internal static JsValue ToJsValue(JsInstance instance, Engine engine)
        {
            return instance == null ? JsValue.Null : instance.ToJsValue(engine);
        }

        internal static JsInstance Wrap(JsValue value)
        {
            switch (value.Type)
            {
                case Types.Null:
                    return JsNull.Instance;
                case Types.Boolean:
                    return new JsBoolean(value.AsBoolean());
                case Types.Number:
                    return new JsNumber(value.AsNumber());
                case Types.String:
                    return new JsString(value.AsString());
                case Types.Object:
                    return wrappers.GetValue(value.AsObject(), CreateWrapper);
                default:
                    return JsUndefined.Instance;
            }
        }

        internal static void Register(ObjectInstance target, JsDictionaryObject wrapper)
        {
            wrappers.Add(target, wrapper);
        }

        static JsDictionaryObject CreateWrapper(ObjectInstance target)
        {
            if (target is ArrayInstance)
                return new JsArray(target);
            if (target is FunctionInstance)
                return new JsFunction(target);
            if (target is DateInstance)
                return new JsDate(target);
            return new JsObject(target);
        }
    }

    /// <summary>
    /// A value with named properties.
    /// </summary>
    public class JsDictionaryObject : JsInstance
    {
        ObjectInstance target;
        /// <summary>
        /// Properties given before the object is in an engine: a JsInstance value or a
        /// PropertyDescriptor, in the order they were given.
        /// </summary>
        List<KeyValuePair<string, object>> pending = new List<KeyValuePair<string, object>>();

        protected JsDictionaryObject()
        {
        }

        internal JsDictionaryObject(ObjectInstance target)
        {
            this.target = target;
        }

        internal ObjectInstance Target
        {
            get { return target; }
        }

        public virtual JsInstance this[string key]
        {
            get
            {
                if (target != null)
                    return Wrap(target.Get(key));
                for (int i = pending.Count - 1; i >= 0; i--)
                {
                    if (pending[i].Key == key)
                    {
                        var descriptor = pending[i].Value as PropertyDescriptor;
                        return descriptor != null ? descriptor.GetValue(this) : (JsInstance)pending[i].Value;
                    }
                }
                return JsUndefined.Instance;
            }
            set
            {
                if (target != null)
                    target.Put(key, ToJsValue(value, target.Engine), false);
                else
                    pending.Add(new KeyValuePair<string, object>(key, value ?? JsNull.Instance));
            }
        }

        public JsInstance this[JsInstance key]
        {
            get { return this[key.ToString()]; }
            set { this[key.ToString()] = value; }
        }

        public virtual int Length
        {
            get { return GetKeys().Count(); }
        }

        public virtual bool HasProperty(string key)
        {
            return target != null ? target.HasProperty(key) : pending.Any(entry => entry.Key == key);
        }

        /// <summary>
        /// The names of the object's own enumerable properties, in the order they were added.
        /// </summary>
        public virtual IEnumerable<string> GetKeys()
        {
            if (target == null)
                return pending.Select(entry => entry.Key).Distinct().ToList();
            return target.GetOwnProperties().Where(property => property.Value.Enumerable == true).Select(property => property.Key).ToList();
        }

        public virtual IEnumerable<JsInstance> GetValues()
        {
            return GetKeys().Select(key => this[key]).ToList();
        }

        public void DefineOwnProperty(PropertyDescriptor descriptor)
        {
            if (target != null)
                descriptor.DefineOn(target);
            else
                pending.Add(new KeyValuePair<string, object>(descriptor.Name, descriptor));
        }

        public void DefineOwnProperty(string key, JsInstance value)
        {
            if (target != null)
                target.DefineOwnProperty(key, new ServedDescriptor(ToJsValue(value, target.Engine), true, true, true), false);
            else
                pending.Add(new KeyValuePair<string, object>(key, value ?? JsNull.Instance));
        }

        public override bool ToBoolean()
        {
            return true;
        }

        public override double ToNumber()
        {
            return target != null ? base.ToNumber() : double.NaN;
        }

        public override string ToString()
        {
            return target != null ? base.ToString() : "[object Object]";
        }

        internal override JsValue ToJsValue(Engine engine)
        {
            if (target == null)
            {
                if (engine == null)
                    throw new InvalidOperationException("The object has not been handed to a script engine yet.");
                target = engine.Object.Construct(Arguments.Empty);
                Register(target, this);
                foreach (var entry in pending)
                {
                    var descriptor = entry.Value as PropertyDescriptor;
                    if (descriptor != null)
                        descriptor.DefineOn(target);
                    else
                        target.Put(entry.Key, ((JsInstance)entry.Value).ToJsValue(engine), false);
                }
                pending.Clear();
            }
            return new JsValue(target);
        }
    }

    public class JsObject : JsDictionaryObject
    {
        public JsObject()
        {
        }

        internal JsObject(ObjectInstance target)
            : base(target)
        {
        }

        /// <summary>
        /// True for a CLR object handed to the script.
        /// </summary>
        public override bool IsClr
        {
            get { return Target is IObjectWrapper; }
        }

        public override object Value
        {
            get
            {
                var wrapper = Target as IObjectWrapper;
                return wrapper != null ? wrapper.Target : base.Value;
            }
            set { base.Value = value; }
        }
    }

    /// <summary>
    /// A primitive: it has no properties of its own, and a property set on it is dropped, as in
    /// the language.
    /// </summary>
    public abstract class JsLiteral : JsObject
    {
        readonly JsValue primitive;

        internal JsLiteral(JsValue primitive)
        {
            this.primitive = primitive;
        }

        public override object Value
        {
            get { return primitive.ToObject(); }
            set { }
        }

        public override JsInstance this[string key]
        {
            get { return JsUndefined.Instance; }
            set { }
        }

        public override bool HasProperty(string key)
        {
            return false;
        }

        public override IEnumerable<string> GetKeys()
        {
            return new string[0];
        }

        public override bool ToBoolean()
        {
            return TypeConverter.ToBoolean(primitive);
        }

        public override double ToNumber()
        {
            return TypeConverter.ToNumber(primitive);
        }

        public override string ToString()
        {
            return TypeConverter.ToString(primitive);
        }

        internal override JsValue ToJsValue(Engine engine)
        {
            return primitive;
        }
    }

    public class JsString : JsLiteral
    {
        internal JsString(string value)
            : base(value == null ? JsValue.Null : new JsValue(value))
        {
        }
    }

    public class JsNumber : JsLiteral
    {
        internal JsNumber(double value)
            : base(new JsValue(value))
        {
        }
    }

    public class JsBoolean : JsLiteral
    {
        internal JsBoolean(bool value)
            : base(new JsValue(value))
        {
        }
    }

    public class JsNull : JsLiteral
    {
        public static readonly JsNull Instance = new JsNull();

        JsNull()
            : base(JsValue.Null)
        {
        }
    }

    public class JsUndefined : JsLiteral
    {
        public static readonly JsUndefined Instance = new JsUndefined();

        JsUndefined()
            : base(JsValue.Undefined)
        {
        }
    }

    public class JsDate : JsObject
    {
        /// <summary>
        /// The text form of a date in UTC, as DateTime.ToString and ParseExact read it.
        /// </summary>
        public const string FORMATUTC = "ddd, dd MMM yyyy HH':'mm':'ss 'UTC'";

        internal JsDate(ObjectInstance target)
            : base(target)
        {
        }

        /// <summary>
        /// The date as a UTC DateTime.
        /// </summary>
        public override object Value
        {
            get { return ((DateInstance)Target).ToDateTime(); }
            set { }
        }
    }

    public class JsArray : JsObject
    {
        internal JsArray(ObjectInstance target)
            : base(target)
        {
        }

        public override int Length
        {
            get { return (int)TypeConverter.ToUint32(Target.Get("length")); }
        }

        public JsInstance get(int index)
        {
            return Wrap(Target.Get(index.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sets an element; an index at or past Length makes the array longer.
        /// </summary>
        public void put(int index, JsInstance value)
        {
            Target.Put(index.ToString(CultureInfo.InvariantCulture), ToJsValue(value, Target.Engine), false);
        }

        public override IEnumerable<JsInstance> GetValues()
        {
            var values = new List<JsInstance>();
            for (int i = 0; i < Length; i++)
                values.Add(get(i));
            return values;
        }
    }

    public class JsFunction : JsObject
    {
        internal JsFunction(ObjectInstance target)
            : base(target)
        {
        }

        /// <summary>
        /// The function's declared name, or null for an anonymous function.
        /// </summary>
        public string Name
        {
            get
            {
                JsValue name = Target.Get("name");
                return name.IsString() && name.AsString().Length > 0 ? name.AsString() : null;
            }
        }

        /// <summary>
        /// The names of the parameters the script declared.
        /// </summary>
        public List<string> Arguments
        {
            get { return new List<string>(((FunctionInstance)Target).FormalParameters ?? new string[0]); }
        }

        /// <summary>
        /// True for a function made from CLR code (host functions and the engine's own), false
        /// for one the script wrote.
        /// </summary>
        public override bool IsClr
        {
            get { return !(Target is ScriptFunctionInstance); }
        }

        /// <summary>
        /// The script text of the function, from "function" to its closing brace; null for a
        /// function made from CLR code.
        /// </summary>
        public string GetBody()
        {
            var function = Target as ScriptFunctionInstance;
            if (function == null)
                return null;
            var declaration = declarationField.GetValue(function) as Jint.Parser.Ast.SyntaxNode;
            return declaration == null ? null : JintEngine.SourceText(declaration);
        }

        /// <summary>
        /// The served engine keeps a script function's syntax node in this field and shows no text
        /// for it (its toString gives "function() { ... }").
        /// </summary>
        static readonly FieldInfo declarationField = typeof(ScriptFunctionInstance).GetField("_functionDeclaration", BindingFlags.NonPublic | BindingFlags.Instance);

        internal JsValue Call(JsValue thisObject, JsValue[] arguments)
        {
            return ((FunctionInstance)Target).Call(thisObject, arguments);
        }
    }

    /// <summary>
    /// The variables of one scope. The global scope is the engine's global object; a scope opened
    /// while a host function runs gets an object of its own once something is defined in it.
    /// </summary>
    public class JsScope : JsDictionaryObject
    {
        internal JsScope(JsScope parent)
        {
            Parent = parent;
        }

        internal JsScope(ObjectInstance global)
            : base(global)
        {
        }

        internal JsScope Parent { get; private set; }
    }

    /// <summary>
    /// A property whose value a CLR getter computes on every read, and that a script function sets.
    /// </summary>
    public abstract class PropertyDescriptor
    {
        internal PropertyDescriptor(JsGlobal global, string name)
        {
            Global = global;
            Name = name;
        }

        internal JsGlobal Global { get; private set; }

        public string Name { get; private set; }

        public bool Enumerable { get; set; }

        /// <summary>
        /// Called with the assigned value as its first argument; without one the property is read
        /// only.
        /// </summary>
        public JsFunction SetFunction { get; set; }

        internal abstract JsInstance GetValue(JsDictionaryObject owner);

        internal void DefineOn(ObjectInstance target)
        {
            var owner = (JsDictionaryObject)JsInstance.Wrap(new JsValue(target));
            var getter = new ClrFunctionInstance(target.Engine, (thisObject, arguments) => Global.Owner.CallHost(() => JsInstance.ToJsValue(GetValue(owner), target.Engine)));
            JsValue setter = SetFunction == null ? JsValue.Undefined : SetFunction.ToJsValue(target.Engine);
            target.DefineOwnProperty(Name, new ServedDescriptor(new JsValue(getter), setter, Enumerable, true), false);
        }
    }

    public class PropertyDescriptor<T> : PropertyDescriptor where T : JsInstance
    {
        readonly Jint.Delegates.Func<T, JsInstance> getter;

        public PropertyDescriptor(JsGlobal global, JsDictionaryObject owner, string name, Jint.Delegates.Func<T, JsInstance> getter)
            : base(global, name)
        {
            this.getter = getter;
        }

        internal override JsInstance GetValue(JsDictionaryObject owner)
        {
            return getter((T)(JsInstance)owner);
        }
    }

    /// <summary>
    /// Makes the engine's values from CLR values.
    /// </summary>
    public class JsGlobal
    {
        internal JsGlobal(JintEngine owner)
        {
            Owner = owner;
            BooleanClass = new JsBooleanConstructor();
            StringClass = new JsStringConstructor();
            NumberClass = new JsNumberConstructor();
            DateClass = new JsDateConstructor(owner.Engine);
            ArrayClass = new JsArrayConstructor(owner.Engine);
            FunctionClass = new JsFunctionConstructor(owner);
        }

        internal JintEngine Owner { get; private set; }

        public JsBooleanConstructor BooleanClass { get; private set; }

        public JsStringConstructor StringClass { get; private set; }

        public JsNumberConstructor NumberClass { get; private set; }

        public JsDateConstructor DateClass { get; private set; }

        public JsArrayConstructor ArrayClass { get; private set; }

        public JsFunctionConstructor FunctionClass { get; private set; }

        /// <summary>
        /// The script's view of a CLR value: a primitive, a date, or the object itself with its
        /// public members.
        /// </summary>
        public JsInstance WrapClr(object value)
        {
            return JsInstance.Wrap(Owner.ToJsValue(value));
        }
    }

    public class JsBooleanConstructor
    {
        internal JsBooleanConstructor()
        {
        }

        public JsBoolean New(bool value)
        {
            return new JsBoolean(value);
        }
    }

    public class JsStringConstructor
    {
        internal JsStringConstructor()
        {
        }

        public JsString New(string value)
        {
            return new JsString(value);
        }
    }

    public class JsNumberConstructor
    {
        internal JsNumberConstructor()
        {
        }

        public JsNumber New(double value)
        {
            return new JsNumber(value);
        }
    }

    public class JsDateConstructor
    {
        readonly Engine engine;

        internal JsDateConstructor(Engine engine)
        {
            this.engine = engine;
        }

        public JsDate New(DateTime value)
        {
            return (JsDate)JsInstance.Wrap(new JsValue(engine.Date.Construct(value)));
        }
    }

    public class JsArrayConstructor
    {
        readonly Engine engine;

        internal JsArrayConstructor(Engine engine)
        {
            this.engine = engine;
        }

        public JsArray New()
        {
            return (JsArray)JsInstance.Wrap(new JsValue(engine.Array.Construct(Arguments.Empty)));
        }
    }

    public class JsFunctionConstructor
    {
        readonly JintEngine owner;

        internal JsFunctionConstructor(JintEngine owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// A script function that calls the delegate, each argument converted to the type of its
        /// parameter; a last parameter of type JsInstance[] takes the remaining arguments.
        /// </summary>
        public JsFunction New(Delegate function)
        {
            return owner.CreateFunction(function, false);
        }

        /// <summary>
        /// A script function that calls the delegate with the object it was called on and all its
        /// arguments.
        /// </summary>
        public JsFunction New<T>(Jint.Delegates.Func<T, JsInstance[], JsInstance> function) where T : JsInstance
        {
            return owner.CreateFunction(function, true);
        }
    }
}
