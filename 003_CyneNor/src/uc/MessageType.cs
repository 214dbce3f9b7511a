namespace CyneNor.uc {
    public enum MessageType {
        /// <summary>
        /// Not showing any message
        /// </summary>
        None,
        /// <summary>
        /// Showing informatino message
        /// </summary>
        Information,
        /// <summary>
        /// Server message can hide im back, reseive a timespan
        /// </summary>
        ImBack,
        /// <summary>
        /// Server message with shutdown, does not show im back
        /// </summary>
        ServerShuttingDown,
        /// <summary>
        /// Server message, for information does not show im back
        /// </summary>
        ServerMessage,
	Collapse
    };
}
