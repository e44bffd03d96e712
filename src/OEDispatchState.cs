namespace OutlookConverter
{
	/// <summary>
	/// What an export writes to: ReadFolderStructureEWS creates folders and uploads items only for
	/// the Graph (Office 365) and IMAP-style (Outlook.com) targets, whose values are the export types.
	/// </summary>
	public enum OEDispatchState
	{
		imapcreated = 11,
		mboxcreated = 14,
		msggraphcreated = 15
	}
}
