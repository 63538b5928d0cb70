using System;

/// <summary>
/// Applies to properties only.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ManagerAttribute : Attribute
{
	///<summary>
	///Defines the initialization stage of the Manager relative to other
	///managers.  Managers with lower numbers will be initialized (and
	///preinitialized) first.  This value defaults to the value in the
	///MANAGER_HEIRARCHY enumeration, but you can override it with this
	///InitStage="#" parameter if you need a finer level of control.
	///</summary>
	public int? InitStage;

	///<summary>
	///Provides an variant method to instantiate a manager. The typical
	///method uses the property to instantiate a prefab, but in some cases
	///you may wish to use your own explicit camera handling.  For example,
	///CustomHookup="MyClass.InstantiateMyPrefab".
	///</summary>
	public String CustomHookup;

	public ManagerAttribute() {}

	/// <summary>
	/// Returns 0 when InitStage is unset; check InitStage.HasValue to tell unset from 0. int? is
	/// not a valid attribute argument type, so usages set this property, e.g. InitStageArg = 3.
	/// </summary>
	public int InitStageArg
	{
		get { return InitStage.GetValueOrDefault(); }
		set { InitStage = value; }
	}
}
