namespace CyneNorServer.IO
{/// <summary>
/// Actions to perform when a referenced object field missing from data.
/// </summary>
public enum MissingFieldAction
{
    /// <summary>
    /// Parse error.
    /// </summary>
    ParseError = 0,
    /// <summary>
    /// Replace by empty value (for valuetype filed replaced by 0).
    /// </summary>
    ReplaceByEmpty,
    /// <summary>
    /// Replace by null reference (for nullable type fields).
    /// </summary>
    ReplaceByNull
}

/// <summary>
/// Actions to perform when a data line has less fields than
/// <see cref="ITypeWithMetadata.TotalFieldCount">declared value fields count</see>.
/// </summary>
public enum ParseErrorAction
{
    /// <summary>
    /// <see cref="TableCardWithCol.errorOccured">Raise error event</see> and try to parse excess fields.
    /// If parsing is successful, the data will be saved.
    /// </summary>
    RaiseEvent = 0,
    /// <summary>
    /// Mark data as invalid (error occured flag raised) and advance to the next line.
    /// </summary>
    AdvanceToNextLine,
    /// <summary>
    /// <see cref="TableCardWithCol.errorOccured">Raise error event</see> and stop parsing data.
    /// </summary>
    ThrowException
}
}
