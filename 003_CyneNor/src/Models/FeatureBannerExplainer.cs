/*
 * A plain property bag with an id, language, description, location, a list of banner strings and a
 * server error code; it has no behavior.
 */
using System.Collections.Generic;

namespace CyneNor.Models
{
    public class FeatureBannerExplainer
    {
        public string Id { get; set; }
        public string Language { get; set; }
        public string Description { get; set; }
        public FeatureBannerLocation Location { get; set; }
        public List<string> Banners { get; set; }
        public Server.Error ErrorCode { get; set; }
    }
}
