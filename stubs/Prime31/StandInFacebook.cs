// Stand-in only (not Prime31 API): Facebook's side of the Graph API requests, for tests that look at what was posted.
using System.Collections.Generic;

namespace Prime31.StandIn
{
    /// <summary>What reached Facebook: the images posted, in order.</summary>
    public static class FacebookGraph
    {
        public static readonly List<byte[]> PostedImages = new List<byte[]>();
    }
}
