// Stand-in for the AWS SDK's AmazonSecretsManagerClient (AWSSDK.SecretsManager is not served
// here), written from 034_PortalsShared's EmailUtility. Instead of the AWS service it reads the
// local JSON file named by the appSettings key AWSSecretsFile (a path, relative to the
// application's folder or absolute), an object of secret id to secret: a string, or a JSON object
// that is returned as its JSON text. Only the current version (AWSCURRENT) is held. A secret that
// is not there throws ResourceNotFoundException, as the service does.
using Amazon.SecretsManager.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Amazon.SecretsManager
{
    public class AmazonSecretsManagerClient
    {
        public const string SecretsFileSetting = "AWSSecretsFile";

        // The keys and region would reach the AWS service; the local file needs neither.
        public AmazonSecretsManagerClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
        }

        public Task<GetSecretValueResponse> GetSecretValueAsync(GetSecretValueRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Run(() => GetSecretValue(request), cancellationToken);
        }

        GetSecretValueResponse GetSecretValue(GetSecretValueRequest request)
        {
            if (request.VersionStage != null && request.VersionStage != "AWSCURRENT")
            {
                throw new ResourceNotFoundException("Secrets Manager can't find the specified secret value for staging label: " + request.VersionStage);
            }

            var file = ConfigurationManager.AppSettings[SecretsFileSetting];
            JToken secret = null;
            if (!string.IsNullOrEmpty(file))
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                if (File.Exists(path))
                {
                    secret = JObject.Parse(File.ReadAllText(path))[request.SecretId ?? string.Empty];
                }
            }
            if (secret == null || secret.Type == JTokenType.Null)
            {
                throw new ResourceNotFoundException("Secrets Manager can't find the specified secret.");
            }

            return new GetSecretValueResponse
            {
                SecretString = secret.Type == JTokenType.String ? (string)secret : secret.ToString(Newtonsoft.Json.Formatting.None)
            };
        }
    }
}
