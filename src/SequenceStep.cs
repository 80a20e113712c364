using System;

namespace ModularDriverWizard
{
	/// <summary>
	/// One register access of an interrupt or geographical address sequence.
	/// </summary>
	public class SequenceStep
	{
		/// <summary>
		/// Only the static mask fields are used; the dynamic mask BAR and offset stay at their
		/// defaults.
		/// </summary>
		private StepType m_stepType;
		private SequenceStepAccessType m_accessType;
		private int m_dataWidth;
		private int m_barNum;
		private string m_byteOffset;
		/// <summary>
		/// One field serves both uses: the value written for a write, the value compared against
		/// for a compare.
		/// </summary>
		private string m_writeCompareValue;
		private bool m_useStaticMask;
		private string m_staticMask;
		private bool m_invertMask;
		private int m_dynamicMaskBarNum;
		private string m_dynamicMaskOffset;
		#region constructor
		/// <summary>
		/// A new step is a 32-bit read at an empty offset of BAR0, with StepType None until a step
		/// window sets it.
		/// </summary>
		public SequenceStep()
		{
			m_stepType = StepType.None;
			m_accessType = SequenceStepAccessType.Read;
			m_dataWidth = 32;
			m_barNum = 0;
			m_byteOffset = String.Empty;
			m_writeCompareValue = String.Empty;
			// only static masks are supported
			m_useStaticMask = true;
			m_staticMask = String.Empty;
			m_invertMask = false;
			m_dynamicMaskBarNum = 0;
			m_dynamicMaskOffset = String.Empty;
		}
		#endregion
		#region Accessors
		public StepType StepType
		{
			get { return m_stepType; }
			set { m_stepType = value; }
		}
		public SequenceStepAccessType AccessType
		{
			get { return m_accessType; }
			set { m_accessType = value; }
		}
		/// <summary>
		/// 8, 16, 32 or 64 bits
		/// </summary>
		public int DataWidth
		{
			get { return m_dataWidth; }
			set { m_dataWidth = value; }
		}
		/// <summary>
		/// 0 to 5 for BAR0 to BAR5, 6 for CFG
		/// </summary>
		public int BarNum
		{
			get { return m_barNum; }
			set { m_barNum = value; }
		}
		/// <summary>
		/// hex digits without 0x
		/// </summary>
		public string ByteOffset
		{
			get { return m_byteOffset; }
			set { m_byteOffset = value; }
		}
		public string WriteCompareValue
		{
			get { return m_writeCompareValue; }
			set { m_writeCompareValue = value; }
		}
		public bool UseStaticMask
		{
			get { return m_useStaticMask; }
			set { m_useStaticMask = value; }
		}
		public string StaticMask
		{
			get { return m_staticMask; }
			set { m_staticMask = value; }
		}
		public bool InvertMask
		{
			get { return m_invertMask; }
			set { m_invertMask = value; }
		}
		public int DynamicMaskBarNum
		{
			get { return m_dynamicMaskBarNum; }
			set { m_dynamicMaskBarNum = value; }
		}
		public string DynamicMaskOffset
		{
			get { return m_dynamicMaskOffset; }
			set { m_dynamicMaskOffset = value; }
		}
		#endregion
		#region Grid texts
		/// <summary>
		/// the access as the step windows name it
		/// </summary>
		public string AccessString
		{
			get
			{
				// Read and any value not listed here fall to the default, so a new access type
				// shows as "Read" until it gets a case.
				switch (m_accessType)
				{
					case SequenceStepAccessType.Compare:
						return "Compare (Equals)";
					case SequenceStepAccessType.Write:
						return "Write";
					case SequenceStepAccessType.NotEqualsCompare:
						return "Compare (Not Equals)";
					case SequenceStepAccessType.MaskedRW:
						return "Masked Read/Write";
					case SequenceStepAccessType.MaskedReadOfGeoAddr:
						return "Masked Read";
					default:
						return "Read";
				}
			}
		}
		/// <summary>
		/// the mask, for the accesses that use one
		/// </summary>
		public string MaskString
		{
			get
			{
				// The stored mask is kept but hidden for Read and Write. UseStaticMask is not
				// consulted, so every other access type shows StaticMask.
				if ((m_accessType == SequenceStepAccessType.Read) || (m_accessType == SequenceStepAccessType.Write))
				{
					return String.Empty;
				}
				return m_staticMask;
			}
		}
		/// <summary>
		/// the value written or compared, for the accesses that use one
		/// </summary>
		public string ValueString
		{
			get
			{
				// Only Read hides the value, so a masked read of the geographical address shows
				// it.
				if (m_accessType == SequenceStepAccessType.Read)
				{
					return String.Empty;
				}
				return m_writeCompareValue;
			}
		}
		#endregion
	}
}
