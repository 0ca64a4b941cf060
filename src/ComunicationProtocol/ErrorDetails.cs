using Newtonsoft.Json;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;

namespace ComunicationProtocol {
    /// <summary>
    /// Error details.
    /// </summary>
    internal class ErrorDetails {
        /// <summary>
        /// Initializes a new instance of the ErrorDetails class.
        /// </summary>
        public ErrorDetails() { }

        /// <summary>
        /// Initializes a new instance of the ErrorDetails class.
        /// </summary>
        /// <param name="code">Error code.</param>
        /// <param name="message">Error message.</param>
        public ErrorDetails(string code, string message) {
            // The constructor does not check its arguments. Call Validate to enforce that neither
            // value is null.
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Gets or sets error code.
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets error message.
        /// </summary>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate() {
            // Code is checked before Message, so when both are null the exception names only
            // "Code". Derived classes may override this with further checks.
            if (Code == null) {
                throw new ValidationException(ValidationRules.CannotBeNull, "Code");
            }
            if (Message == null) {
                throw new ValidationException(ValidationRules.CannotBeNull, "Message");
            }
        }
    }
}
