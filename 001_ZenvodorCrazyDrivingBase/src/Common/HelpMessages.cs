/*
 * Stores the shown help codes in the encrypted "cdhelps" file of the "settings" folder through
 * CDStorage; a missing or unreadable file loads as a new, empty list.
 */
using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Common
{
	/// <summary>
	/// Codes of the help messages already shown, so each is shown once.
	/// </summary>
	public class HelpMessages
	{
		#region Constants and Fields

		private const string PREF_FOLDER = "settings";

		private const string PREF_NAME = "cdhelps";

		#endregion

		#region Properties

		public List<string> DisplayedMessagesCodes { get; set; }

		#endregion

		#region Ctor

		public HelpMessages()
		{
			this.DisplayedMessagesCodes = new List<string>();
		}

		#endregion

		#region Load/Save

		public static HelpMessages Load()
		{
			return CDStorage.Load<HelpMessages>(PREF_FOLDER, PREF_NAME);
		}

		/// <summary>
		/// Writes the whole list each time; CDStorage only logs a failed write, so codes added
		/// since the last good save are not kept after a restart.
		/// </summary>
		public void Save()
		{
			CDStorage.Save(PREF_FOLDER, PREF_NAME, this);
		}

		#endregion
	}
}
