/*
 * Maps the release JSON's assets list for DataContractJsonSerializer.
 */
using System.Runtime.Serialization;

namespace JalreVex
{
    [DataContract]
    public class Release
    {
        /// <summary>
        /// Binds the lowercase "assets" JSON key.
        /// </summary>
        [DataMember(Name = "assets")]
        public Asset[] Assets { get; set; }
    }
}
