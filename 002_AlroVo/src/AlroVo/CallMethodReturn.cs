/*
 * Holds a list of entities of one BaseEntity-derived type together with an EntityTypes value
 * describing them.
 */
using System;

using System.Collections.Generic;


using SkyVuEngine.SkyVuNetwork.Client.Entities;

namespace AlroVo
{
     public class CallMethodReturn<T> where T : BaseEntity
    {
        public EntityTypes EntityType { get; set; }
        public List<T> Entities { get; set; }
        
        public static Action<String> Populate(String json)
        {
            return null;
        }
        
    }
}
