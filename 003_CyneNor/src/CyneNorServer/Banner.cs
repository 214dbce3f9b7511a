/*
 * Serializable data contract for one banner: whether it is disabled, its position, an action with
 * its URL or tournament id, and an image or per-platform images.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CyneNorServer {
	[System.Serializable()]
	[DataContract]
	public class Banner {
		/// <summary>
		/// With EmitDefaultValue false, a false flag, a null string or a zero id is left out of
		/// serialized output, so readers see the type default.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public bool Disabled { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Position { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Action { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Url { get; set; }
		/// <summary>
		/// For MTT-Registration action
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public int IdTourmanet { get; set; }
		[DataMember(EmitDefaultValue = false)]
		public string Img { get; set; }
		/// <summary>
		/// Access via img variable do set platform defaults
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public Dictionary<Platform, string> Imgs { get; set; }
	}
}
