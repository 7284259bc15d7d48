// Stand-in for the AWS SDK's Secrets Manager request, response and not-found error
// (Amazon.SecretsManager.Model), written from 034_PortalsShared's EmailUtility.
using System;

namespace Amazon.SecretsManager.Model
{
    public class GetSecretValueRequest
    {
        public string SecretId { get; set; }

        public string VersionStage { get; set; }
    }

    public class GetSecretValueResponse
    {
        public string SecretString { get; set; }
    }

    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
