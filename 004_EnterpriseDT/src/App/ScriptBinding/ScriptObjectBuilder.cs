/*
 * Builds a Jint JsObject by attaching script-visible properties, functions, overloaded methods,
 * nested objects and plain values, with every adder returning the builder so calls chain. Property
 * variants all end in AddProperty, which wraps a getter and an optional setter in a property
 * descriptor. The reflected and DataRow variants derive a script name starting in lower case and
 * bind closures to the owner object or row. AddMethod keeps one dispatching function per name that
 * chooses among the registered overloads at call time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using App.Converters;
using Jint.Native;
using Jint;
using Jint.Expressions;

namespace App.ScriptBinding
{
    class ScriptObjectBuilder
    {
        private ScriptEngineHost engine;
        private JsObject scriptObject;
        /// <summary>
        /// Maps each script name to the MethodInfos registered through AddMethod; the dispatcher
        /// reads this list on every call, so overloads added later are still seen.
        /// </summary>
        private Dictionary<string, List<MethodInfo>> functionOverloads;

        internal ScriptObjectBuilder(ScriptEngineHost engineHost, JsObject jsObject)
        {
            functionOverloads = new Dictionary<string, List<MethodInfo>>();
            scriptObject = jsObject;
            engine = engineHost;
        }

        public JsObject GetScriptObject()
        {
            return scriptObject;
        }

        public ScriptObjectBuilder AddReadOnlyProperty<T>(String name, Jint.Delegates.Func<T> getter)
        {
            return AddProperty<T>(name, getter, null);
        }

        public ScriptObjectBuilder AddProperty<T>(String name, Jint.Delegates.Func<T> getter, Jint.Delegates.Action<T> setter)
        {
            if (typeof(T) == typeof(JsObject))
                throw new ArgumentException("Properties may not have the type JsObject - use AddField");
            // The getter runs on every script read, and its result passes through
            // engine.ToJsValue, so the script always sees the current value.
            var pd = new PropertyDescriptor<JsObject>(engine.Global, scriptObject, name, o => engine.ToJsValue<T>(getter()));
            if (setter != null)
            {
                // On assignment, the script value's Value is converted to T with
                // Convert.ChangeType, and a null argument becomes default(T); the function then
                // returns a fresh getter result rather than the assigned value.
                pd.SetFunction = engine.Global.FunctionClass.New(new Jint.Delegates.Func<JsObject, JsInstance[], JsObject>
                (
                    (o, parameters) =>
                    {
                        // Call the setter
                        setter(o != null ? (T)Convert.ChangeType(o.Value, typeof(T)) : default(T));

                        // Return the new value (a little inefficient since the getter is called afterwards to, but that's okay)
                        return engine.ToJsValue<T>(getter());
                    }
                ));
            }
            // Enumerable lets the property show up when a script enumerates the object's members.
            pd.Enumerable = true;
            scriptObject.DefineOwnProperty(pd);
            return this;
        }

        public ScriptObjectBuilder AddReflectedProperties<T>(object owner, params String[] propertyNames) where T : JsObject
        {
            foreach (String propertyName in propertyNames)
            {
                AddReflectedProperty<T>(owner, propertyName);
            }
            return this;
        }

        public ScriptObjectBuilder AddReflectedProperty<T>(object owner, String propertyName) where T : JsObject
        {
            // Only the first character is lowered, so "FirstName" becomes "firstName"; an empty
            // propertyName throws here.
            string name = Char.ToLower(propertyName[0]) + propertyName.Substring(1);
            BindReflectedProperty<T>(name, owner, propertyName);
            return this;
        }

        public ScriptObjectBuilder BindReflectedProperty<T>(String name, object owner, String propertyName) where T : JsObject
        {
            var propertyOwner = owner; // For internal anonymous use, don't use "owner"
            // The PropertyInfo is looked up once on the owner's runtime type and reused by both
            // closures on every access.
            PropertyInfo property = propertyOwner.GetType().GetProperty(propertyName);
            return AddProperty<T>(name, () =>
            {
                object currentValue = property.GetValue(propertyOwner, null);
                // DBNull is read as null before conversion; a script null written back is stored
                // as DBNull.Value.
                return (T)(object)engine.ToJsValue<object>(currentValue is DBNull ? null : currentValue);
            }, value => property.SetValue(propertyOwner, value.Value == null ? DBNull.Value : value.Value, null));
        }

        public ScriptObjectBuilder AddDataRowFields<T>(DataRow dataRow, params String[] fieldNames)
        {
            foreach (String fieldName in fieldNames)
            {
                AddDataRowField<T>(dataRow, fieldName);
            }
            return this;
        }

        public ScriptObjectBuilder AddDataRowField<T>(DataRow dataRow, String fieldName)
        {
            // Counts the run of uppercase letters at the start of fieldName; it stops at the first
            // character that is not uppercase.
            Int32 numberOfCapitals = 0;
            for (Int32 i = 0; i < fieldName.Length; i++)
            {
                if (Char.IsUpper(fieldName[i]))
                {
                    numberOfCapitals++;
                    continue;
                }
                break;
            }
            String name;
            // With no leading capitals the name is kept as is, e.g. "amount" stays "amount"; an
            // empty fieldName also lands here and gives "".
            if (numberOfCapitals == 0)
            {
                name = fieldName;
            }
            else
            {
                if (numberOfCapitals == 1)
                {
                    // A single leading capital is lowered, e.g. "Name" becomes "name".
                    name = fieldName.Substring(0, 1).ToLower() + fieldName.Substring(1);
                }
                else
                {
                    if (numberOfCapitals < fieldName.Length)
                    {
                        // Every leading capital except the last is lowered, so that last one
                        // starts the next word; "IDNumber" has three, giving "id" + "Number" =
                        // "idNumber".
                        name = fieldName.Substring(0, numberOfCapitals - 1).ToLower() + fieldName.Substring(numberOfCapitals - 1);
                    }
                    else
                    {
                        // A name made entirely of capitals is lowered whole, e.g. "ID" becomes
                        // "id".
                        name = fieldName.ToLower();
                    }
                }
            }
            BindDataRowField<T>(name, dataRow, fieldName);
            return this;
        }

        public ScriptObjectBuilder BindDataRowField<T>(String name, DataRow row, String field)
        {
            DataRow dataRow = row; // For internal anonymous use, don't use "row"
            String fieldName = field; // For internal anonymous use, don't use "field"
            PropertyInfo property = dataRow.GetType().GetProperty(fieldName);
            // A null column reads as default(T); any other value is cast straight to T, and a null
            // assignment stores DBNull.Value.
            return AddProperty<T>(name, () => dataRow.IsNull(fieldName) ? default(T) : (T)dataRow[fieldName], value => { if (value == null) dataRow[fieldName] = DBNull.Value; else dataRow[fieldName] = value; });
        }

        public ScriptObjectBuilder AddFunction(String name, Delegate function)
        {
            // Replaces any existing member with the same name on the script object.
            scriptObject[name] = engine.Global.FunctionClass.New(function);
            return this;
        }

        public ScriptObjectBuilder AddMethod(String name, MethodInfo methodInfo, object target)
        {
            // Only the first registration of a name creates the dispatching function; later
            // registrations just add to the overload list.
            if (!functionOverloads.ContainsKey(name))
            {
                functionOverloads[name] = new List<MethodInfo>();
                scriptObject[name] = engine.Global.FunctionClass.New<JsInstance>
                (
                    delegate(JsInstance o, JsInstance[] parameters)
                    {
                        MethodInfo correct = null;
                        // The first overload in registration order whose parameter count matches
                        // wins, so an overload with the same count as an earlier one is never
                        // chosen.
                        foreach (MethodInfo method in functionOverloads[name])
                        {
                            if (method.GetParameters().Length == parameters.Length)
                            {
                                correct = method;
                                break;
                            }
                        }
                        if (correct == null)
                            throw new JsException(engine.ToJsValue<string>("Wrong number of arguments in call to " + name));
                        ParameterInfo[] pinfo = correct.GetParameters();
                        object[] realParams = new object[pinfo.Length];
                        for (int i = 0; i < pinfo.Length; i++)
                        {
                            try
                            {
                                // Each argument is converted to the declared parameter type; a
                                // failure becomes a JsException that names the argument index and
                                // the target type.
                                realParams[i] = Convert.ChangeType(parameters[i].Value, pinfo[i].ParameterType);
                            }
                            catch (Exception)
                            {
                                throw new JsException(engine.ToJsValue<string>("Could not convert argument " + i + " to type " + pinfo[i].ParameterType.Name + ": " + parameters[i].Value));
                            }
                        }
                        object returnValue = correct.Invoke(target, realParams);
                        // The return value goes through ConvertToJsInstance and then ToJsValue
                        // before it reaches the script.
                        returnValue = engine.ConvertToJsInstance(returnValue);
                        return engine.ToJsValue<object>(returnValue);
                    }
                );
            }
            functionOverloads[name].Add(methodInfo);
            return this;
        }

        public ScriptObjectBuilder AddObject(String name, ScriptObjectBuilder builder)
        {
            // The builder's own object is stored, so members added through that builder later
            // remain visible through this name.
            scriptObject[name] = builder.GetScriptObject();
            return this;
        }

        public ScriptObjectBuilder AddValue(String name, JsInstance value)
        {
            scriptObject[name] = value;
            return this;
        }
    }
}
