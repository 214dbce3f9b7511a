namespace CyneNor.Server.IO {
	public enum ParseErrorAction {
		/// <summary>
		/// Raise a <see cref="ErrorMode.ParsingError"/> event for every parsing error
		/// </summary>
		RaiseEvent = 0,

		/// <summary>
		/// Skip each record with parse errors.
		/// The record reading process continue with the next line.
		/// </summary>
		AdvanceToNextLine = 1,

		/// <summary>
		/// Stop the reading process throwing a <see cref="CyneNor.Server.IO.ParseException"/>
		/// </summary>
		ThrowException = 2
	}
}
