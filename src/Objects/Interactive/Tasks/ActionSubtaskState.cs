namespace ElteVan.Mimicry.Objects.Interactive.Tasks
{
	/// <summary>
	/// Disabled is zero, so unset subtasks read as Disabled.
	/// </summary>
	public enum ActionSubtaskState
	{
		Disabled,
		ToDo,
		InProgress,
		Done
	}
}
