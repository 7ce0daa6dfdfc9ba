/*
 * Wraps an SQS client built from short-lived session credentials, which the constructor obtains
 * from STS using the configured long-term keys. Each send or fetch first resolves the queue URL
 * from the queue name and owner account in SQSConfig, then acts on that URL.
 */
using System.Linq;
using Amazon;
using Amazon.SecurityToken;
using Amazon.SecurityToken.Model;
using Amazon.Runtime;
using Amazon.SQS;
using Amazon.SQS.Model;
using DispenseAlpacaWindowsService.Interfaces;
using NLog;

namespace DispenseAlpacaWindowsService.SQSMessage
{
    public class Messenger : IMessenger
    {
        static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly AmazonSQSClient _client;
        private readonly SQSConfig _sqsConfig;
        public Messenger(SQSConfig sqsConfig)
        {
            this._sqsConfig = sqsConfig;
            var tempCredential = GetTemporaryCredentials(sqsConfig.AccessKeyID, sqsConfig.SecretAccessKey);
            // Both a service URL and the ap-southeast-2 region are set on the client config.
            var config = new AmazonSQSConfig()
            {
                ServiceURL = sqsConfig.URL,
                RegionEndpoint = RegionEndpoint.APSoutheast2               
            };
            _client = new AmazonSQSClient(tempCredential, config);
        }
                
        public void SendMessage(string content)
        {
            var request = new GetQueueUrlRequest()
            {
                QueueName = _sqsConfig.AWSSQSQueue,
                QueueOwnerAWSAccountId = _sqsConfig.AWSSQSOwnerAccountId
            };
            
            var queueUrl = _client.GetQueueUrl(request);

            var messageRequest = new SendMessageRequest()
            {
                QueueUrl = queueUrl.QueueUrl,
                MessageBody = content
            };

            _client.SendMessage(messageRequest);
        }

        /// <summary>
        /// Returns the body only when willRemove is true and a message arrived; otherwise it
        /// returns null, and an unremoved message becomes visible again after 60 seconds.
        /// </summary>
        public string FetchMessageFromSQS(bool willRemove = false)
        {
            var request = new GetQueueUrlRequest()
            {
                QueueName = _sqsConfig.AWSSQSQueue,
                QueueOwnerAWSAccountId = _sqsConfig.AWSSQSOwnerAccountId
            };
            
            var queueUrl = _client.GetQueueUrl(request);
            // Waits up to 1 second for a message and hides it from other readers for 60 seconds.
            var receivemessageRequest = new ReceiveMessageRequest()
            {
                QueueUrl = queueUrl.QueueUrl,
                WaitTimeSeconds = 1,
                VisibilityTimeout = 60,                
                AttributeNames = { "All" }
            };
            // At most the first received message is used.
            var message = _client.ReceiveMessage(receivemessageRequest).Messages.FirstOrDefault();

            if (willRemove && message != null)
            {
                // The delete happens right after receiving, before the caller processes the body.
                _client.DeleteMessage(queueUrl.QueueUrl, message.ReceiptHandle);
                return message.Body;
            }
            else
            {
                return null;
            }                       
        }

        private static SessionAWSCredentials GetTemporaryCredentials(string accessKeyId, string secretAccessKeyId)
        {
            using (var stsClient = new AmazonSecurityTokenServiceClient(accessKeyId, secretAccessKeyId))
            {
                var getSessionTokenRequest = new GetSessionTokenRequest();
                // Session credentials last 7200 seconds, which is two hours from when the
                // Messenger is built.
                getSessionTokenRequest.DurationSeconds = 7200;

                GetSessionTokenResponse sessionTokenResponse = stsClient.GetSessionToken(getSessionTokenRequest);
                Credentials credentials = sessionTokenResponse.Credentials;

                var sessionCredentials = new SessionAWSCredentials(credentials.AccessKeyId,
                    credentials.SecretAccessKey,
                    credentials.SessionToken);
                return sessionCredentials;
            }
        }

    }
}
