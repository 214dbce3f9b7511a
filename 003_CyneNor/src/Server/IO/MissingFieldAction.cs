namespace CyneNor.Server.IO {
	/// <summary>
	/// Actions to perform when a field is missing in the header record.
	/// </summary>
	public enum MissingFieldAction {
		/// <summary>
		/// Stop procesing and throw an exception. (Default)
		/// </summary>
		ParseError = 0,

		/// <summary>
		/// Replace missing field by <see cref="String.Empty"/> value.
		/// </summary>
		ReplaceByEmpty = 1,

		/// <summary>
		/// Replace missing field by <see langword="null"/>
		/// </summary>
		ReplaceByNull = 2
	}
}
