/*
 * Carries a VmEventAction and an optional payload object, both set through the constructors and
 * left writable afterwards.
 */
#region Using Directives

using System;

#endregion

namespace XAMLIconStudio.ViewModel
{
	public class VmEventArgs
	{
		#region Properties

		public VmEventAction Action { get; set; }
		public object Value { get; set; }

		#endregion

		#region Constructors
		/// <summary>
		/// Value stays null when only an action is supplied.
		/// </summary>
		public VmEventArgs(VmEventAction action)
		{
			this.Action = action;
		}

		public VmEventArgs(VmEventAction action, object value)
		{
			this.Action = action;
			this.Value = value;
		}
		#endregion
	}
}
