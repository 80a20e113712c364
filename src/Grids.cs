using System;
using System.Collections;

namespace ModularDriverWizard
{
	/// <summary>
	/// Represents an object that can be used for context-sensitive help.
	/// </summary>
	/// <remarks>A ContextHelpItem object contains information about a Help topic that can
	/// be used as context-sensitive help for an application, form, or control. ContextHelpItem
	/// objects can be maintained by the Help object.</remarks>
	public class ContextHelpItem
	{
		/// <summary>
		/// The constructor overwrites all four fields with its arguments unchecked, so these empty
		/// defaults never survive construction, and any property can return null if null was
		/// passed.
		/// </summary>
		string m_helpAvailableLayer = "";
		string m_helpTopicPrefix = "";
		string m_helpTopicSuffix = "";
		string m_helpFilePath = "";

		/// <summary>
		/// Returns the name of the layer that supports the Help topic.
		/// </summary>
		/// <returns>String</returns>
		public string AvailableLayer
		{
			get
			{
				return m_helpAvailableLayer;
			}
		}

		/// <summary>
		/// Returns the fixed portion of the Help topic identifier.
		/// </summary>
		/// <returns>String</returns>
		public string TopicPrefix 
		{
			get
			{
				return m_helpTopicPrefix;
			}
		}

		/// <summary>
		/// Returns the variable portion of the Help topic identifier.
		/// </summary>
		/// <returns>String</returns>
		public string TopicSuffix
		{
			get
			{
				return m_helpTopicSuffix;
			}
		}

		/// <summary>
		/// Returns the path to the Help file containing the Help topic.
		/// </summary>
		/// <returns>String</returns>
		public string FilePath
		{
			get
			{
				return m_helpFilePath;
			}
		}

		/// <summary>
		/// Initializes a new instance of the ContextHelpItem class.
		/// </summary>
		/// <param name="helpAvailableLayer">Name of the layer that supports the item.</param>
		/// <param name="helpTopicPrefix">Fixed portion of the Help topic identifier.</param>
		/// <param name="helpTopicSuffix">Variable portion of the Help topic identifier.</param>
		/// <param name="helpFilePath">Path to the Help file.</param>
		public ContextHelpItem( string helpAvailableLayer, string helpTopicPrefix,
			string helpTopicSuffix, string helpFilePath )
		{
			m_helpAvailableLayer = helpAvailableLayer;
			m_helpTopicPrefix = helpTopicPrefix;
			m_helpTopicSuffix = helpTopicSuffix;
			m_helpFilePath = helpFilePath;
		}
	}


	/// <summary>
	/// Grid class allows to manulate how rows are added/merged to other rows   
	/// </summary>
	public class Steps
	{
		private ArrayList m_steps;
		private Int32 m_IdxMappedToRow1;
		private Int32 m_SelectedMapIdx;
		#region constructor
		public Steps()
		{
			// Starts empty, so the list is non-null until a caller assigns through the setter.
			m_steps = new ArrayList();
			// Neither index is checked against the list's count; callers must keep both within
			// range themselves.
			m_IdxMappedToRow1 = 0;
			m_SelectedMapIdx = 0;
			
		}
		#endregion
		#region Accessors
		/// <summary>
		/// access the array list of strings
		/// </summary>
		public ArrayList ArrayList
		{
			get { return m_steps; }
			// Swaps the reference without copying, so later edits to the old list no longer show
			// here; null is accepted.
			set { m_steps = value; }
		}
		public Int32 IdxMappedToRow1
		{
			get { return m_IdxMappedToRow1; }
			set { m_IdxMappedToRow1 = value;}
		}
		public Int32 SelectedMapIdx
		{
			get {return m_SelectedMapIdx; }
			set {m_SelectedMapIdx = value; }
		}
		#endregion
	
	}
}
