/*
 * Plain data object whose four string properties map to the JSON keys id, name, type and
 * publishing_status through Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;

namespace ComunicationProtocol {
    internal class DistributionStoreWithoutIsLatest {
        public DistributionStoreWithoutIsLatest() { }
        /// <summary>
        /// All parameters default to null, so any value left out leaves its property null.
        /// </summary>
        public DistributionStoreWithoutIsLatest(string id = null, string name = null, string type = null, string publishingStatus = null) {
            Id = id;
            Name = name;
            Type = type;
            PublishingStatus = publishingStatus;
        }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// The JSON key is snake case, so the property name alone would not match it.
        /// </summary>
        [JsonProperty(PropertyName = "publishing_status")]
        public string PublishingStatus { get; set; }
    }
}
