/*
 * Connection settings for Messenger: the endpoint URL, decrypted access keys, the queue name and
 * the owner account. OnStart fills everything except AWSSQSQueue, which is set once the pharmacy
 * configuration arrives.
 */
namespace DispenseAlpacaWindowsService.SQSMessage
{
    public class SQSConfig
    {
        public string URL { get; set; }
        public string AccessKeyID { get; set; }
        public string SecretAccessKey { get; set; }
        public string AWSSQSQueue { get; set; }
        public string AWSSQSOwnerAccountId { get; set; }
    }
}
