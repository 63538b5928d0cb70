/*
 * Stores a parameter as a kind plus raw text. After Unity deserializes it, the text is parsed into
 * a typed field, and before serializing the typed field is written back. Value boxes the typed
 * field for bool, int and float, returns the raw text for strings, and is null for the enum and
 * object kinds.
 */
using System;

using UnityEngine;

/// <summary>
/// Serializable parameter of a SerializedFunctionCall. The value is stored as raw text
/// and parsed into its typed field after deserialization.
/// </summary>
[System.Serializable]
public class SerializedParameter : ISerializationCallbackReceiver
{
	[SerializeField] private type _type = type.bool_;
	[SerializeField] private string rawValue;

	private bool _bool;
	private int _int;
	private float _float;
	private Type _paramType;

	public enum type
	{
		bool_,
		int_,
		float_,
		string_,
		enum_,
		object_
	}

	/// <summary>
	/// Order must match the type enum, since Typemap indexes it by the enum's integer value.
	/// </summary>
	private static Type[] typemap = new Type[]
	{
		typeof(bool),
		typeof(int),
		typeof(float),
		typeof(string),
		typeof(System.Enum),
		typeof(UnityEngine.Object)
	};

	public static Type Typemap(int typeEnumIndex, int typeID)
	{
		return typemap[typeEnumIndex];
	}

	public object Value
	{
		get
		{
			switch (_type)
			{
			case type.bool_: return _bool;
			case type.int_: return _int;
			case type.float_: return _float;
			case type.string_: return rawValue;
			}
			return null;
		}
	}

	public bool Bool
	{
		get { return _bool; }
	}

	public int Int
	{
		get { return _int; }
	}

	public float Float
	{
		get { return _float; }
	}

	public string String
	{
		get { return rawValue; }
	}

	public Type ParamType
	{
		get
		{
			return _paramType ?? (_paramType = SerializedParameter.Typemap((int)_type, _int));
		}
	}

	public void OnAfterDeserialize()
	{
		switch (_type)
		{
		// Parse throws if rawValue is null or not valid text for the kind; float text is read and
		// written in the current culture.
		case type.bool_: _bool = bool.Parse(rawValue); break;
		case type.int_: _int = int.Parse(rawValue); break;
		case type.float_: _float = float.Parse(rawValue); break;
		case type.string_: break;
		}
	}

	public void OnBeforeSerialize()
	{
		switch (_type)
		{
		case type.bool_: rawValue = _bool.ToString(); break;
		case type.int_: rawValue = _int.ToString(); break;
		case type.float_: rawValue = _float.ToString(); break;
		case type.string_: break;
		}
	}
}
