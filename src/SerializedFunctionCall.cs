/*
 * Invokes a method by name through reflection, passing the values of its serialized parameters.
 * The target is the serialized GameObject when one is set, else a type looked up by
 * classNameForStatic in this class's assembly, else the object passed to Call. The argument list
 * and the type list used for method lookup are built on first use and cached, so later changes to
 * parameters are not picked up.
 */
using UnityEngine;
using System;
using System.Reflection;

[System.Serializable]
public class SerializedFunctionCall
{
    [SerializeField] private GameObject target;
    [SerializeField] private string classNameForStatic;
    [SerializeField] private string name;
    [SerializeField] private SerializedParameter[] parameters;

    private bool IsStatic { get { return !string.IsNullOrEmpty(classNameForStatic); } }

    private object[] _functionParameters = null;
    private System.Type[] _functionParameterTypes = null;
    private System.Type[] _functionValueTypes = null;

    private object[] FunctionParameters
    {
        get
        {
            if (_functionParameters == null)
            {
                _functionParameters = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; ++i)
                {
                    _functionParameters[i] = parameters[i].Value;
                }
            }
            return _functionParameters;
        }
    }

    private System.Type[] FunctionParameterTypes
    {
        get
        {
            if (_functionParameterTypes == null)
            {
                _functionParameterTypes = new System.Type[parameters.Length];
                for (int i = 0; i < parameters.Length; ++i)
                {
                    _functionParameterTypes[i] = parameters[i].ParamType;
                }
            }
            return _functionParameterTypes;
        }
    }

    private System.Type[] FunctionValueTypes
    {
        get
        {
            if (_functionValueTypes == null)
            {
                var parameters = FunctionParameters;
                _functionValueTypes = new System.Type[parameters.Length];
                for (int i = 0; i < _functionValueTypes.Length; ++i)
                {
                    // Example: values 5 and null, for a string parameter, give [Int32, String]; a
                    // null value falls back to the declared type so lookup still has a type.
                    _functionValueTypes[i] = parameters[i] == null
                        ? FunctionParameterTypes[i] : parameters[i].GetType();
                }
            }
            return _functionValueTypes;
        }
    }

    public bool Call(object target, bool no_warn = false)
    {
        if (this.target != null)
        {
            // A serialized GameObject replaces the argument.
            target = this.target;
        }
        Func<object, Type, BindingFlags, bool> tryInvoke = (object _target, Type t, BindingFlags bindings) =>
        {
            MethodInfo mi = t.GetMethod(this.name, bindings,
                null, this.FunctionValueTypes, null);
            if (mi != null)
            {
                mi.Invoke(_target, FunctionParameters);
                return true;
            }
            return false;
        };

        if (IsStatic)
        {
            // Replaces any target with the type; Assembly.GetType needs the namespace-qualified
            // name.
            target = this.GetType().Assembly.GetType(this.classNameForStatic);
        }

        bool value = false;
        if ((target as GameObject) != null)
        {
            var components = (target as GameObject).GetComponents<Component>();
            foreach (Component component in components)
            {
                // Every component is tried, so each one with a matching method is invoked, and the
                // result is true if at least one was.
                value |= tryInvoke(component, component.GetType(),
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
        }
        else if(IsStatic)
        {
            value |= tryInvoke(null, (Type)target, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }
        else
        {
            value |= tryInvoke(target, target.GetType(),
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        }

        string debugName = (target as GameObject) != null
            ? (target as GameObject).name : target as string;

        // False means no matching method was found on any candidate; exceptions thrown inside the
        // invoked method propagate wrapped by reflection.
        return value;
    }
}
