// Stand-in for ExitGames.Client.Photon.Hashtable, the Photon client library's key/value table (room and player properties).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Photon's Hashtable: a Dictionary of object keys and values whose indexer gives null for a missing key.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        /// <summary>The value for the key, or null when the key is not in the table.</summary>
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        /// <summary>Same as ContainsKey.</summary>
        public bool Contains(object key)
        {
            return ContainsKey(key);
        }
    }
}
