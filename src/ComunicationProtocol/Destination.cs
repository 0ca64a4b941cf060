/*
 * Carries destination fields that Newtonsoft.Json maps to snake_case names such as
 * publishing_status. The parameterless constructor leaves every property null, and the other sets
 * only what is passed. IsLatest is a nullable bool, so a missing value stays distinct from false.
 */
using Newtonsoft.Json;

namespace ComunicationProtocol
{
    internal class Destination
    {
        public Destination()
        {
        }

        public Destination(bool? isLatest = null, string type = null, string publishingStatus = null, string destinationType = null)
        {
            IsLatest = isLatest;
            Type = type;
            PublishingStatus = publishingStatus;
            DestinationType = destinationType;
        }

        [JsonProperty(PropertyName = "is_latest")]
        public bool? IsLatest { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "publishing_status")]
        public string PublishingStatus { get; set; }

        [JsonProperty(PropertyName = "destination_type")]
        public string DestinationType { get; set; }
    }
}
