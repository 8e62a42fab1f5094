/*
 * Data-contract message whose serialized member names are the single letters a to d, mapped to
 * action, data, latitude and longitude.
 */
using System.Runtime.Serialization;

namespace ValreVo.App.Models
{
    [DataContract]
    public class IosMessageData
    {
        [DataMember(Name = "a")]
        public string action { get; set; }

        [DataMember(Name = "b")]
        public string data { get; set; }

        [DataMember(Name = "c")]
        public double lat { get; set; }

        [DataMember(Name = "d")]
        public double lon { get; set; }
    }
}
