using System.Windows.Forms;

namespace ModularDriverWizard
{
	/// <summary>
	/// Holds grid column information.
	/// </summary>
	public enum GridColumns
	{
		// Do not change order because index represents grid columns.
		Access = 0,
		Width  = 1,
		Space  = 2,
		Offset = 3,
		Mask   = 4,
		/// <summary>
		/// Six columns, indices 0 to 5; a new column must come after Value.
		/// </summary>
		Value  = 5
	};

	/// <summary>
	/// Different types of sequence step accesses.
	/// </summary>
	public enum SequenceStepAccessType
	{
		Read = 0,
		Compare = 1,
		Write = 2,
		NotEqualsCompare = 3,
		MaskedRW = 4,
		MaskedReadOfGeoAddr = 5
	};

	/// <summary>
	/// Sequence include step, exclude step
	/// editing step, etc
	/// </summary>
	public enum StepOperation
	{
		AddStepAfter=0,
		AddStepBefore=1,
		EditStep=2,
		DeleteStep=3
	}

	/// <summary>
	/// Defines the Sequence include/exclude step types
	/// </summary>
	public enum StepType
	{
		None = 0,
		//starts at 1 for translation purposes
		InterruptDetect,
		/// <summary>
		/// Implicit values follow: 2, 3, 4. Inserting a member renumbers every later one.
		/// </summary>
		InterruptQuisce,
		FailSafe,
		GeographicalAddress
	}

}
