using Amazon.SQS;
using Amazon.SQS.Model;

namespace DispenseAlpacaWindowsService.Interfaces
{
    /// <summary>
    /// Message Reader
    /// </summary>
    public interface IMessenger
    {
        /// <summary>
        /// SendMessage
        /// </summary>
        /// <param name="content"></param>
        void SendMessage(string content);

        /// <summary>
        /// FetchMessage
        /// </summary>
        /// <param name="willRemove"></param>
        /// <returns></returns>
        string FetchMessageFromSQS(bool willRemove = false);
    }
}
