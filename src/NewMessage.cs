/*
 * Carries the input for Diadoc.PostMessage, which looks up the counteragent by CounterAgentName,
 * refuses Content over 512000 bytes and copies the remaining values into the attachment.
 */
namespace DiadocConnector
{

    public class NewMessage
    {
        public string CounterAgentName { get; set; }
        public bool IsInternal { get; set; }
        public string Comment { get; set; }
        public string FileName { get; set; }
        public bool NeedRecipientSignature { get; set; }
        public bool NeedReceipt { get; set; }
        public byte[] Content { get; set; }
        public NewMessage()
        {
        }
    }
}
