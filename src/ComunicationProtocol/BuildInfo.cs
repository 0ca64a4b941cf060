/*
 * Holds a build's branch, commit hash and commit message, serialised by Newtonsoft.Json under
 * snake_case names such as commit_hash. Either constructor leaves any value that is not passed as
 * null.
 */
using Newtonsoft.Json;

namespace ComunicationProtocol
{
    internal class BuildInfo
    {
        public BuildInfo()
        {
        }

        public BuildInfo(string branch = null, string commitHash = null, string commitMessage = null)
        {
            Branch = branch;
            CommitHash = commitHash;
            CommitMessage = commitMessage;
        }

        [JsonProperty(PropertyName = "branch")]
        public string Branch { get; set; }

        [JsonProperty(PropertyName = "commit_hash")]
        public string CommitHash { get; set; }

        [JsonProperty(PropertyName = "commit_message")]
        public string CommitMessage { get; set; }
    }
}
