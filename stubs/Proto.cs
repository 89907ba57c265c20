// Stand-in for the Diadoc API client library: the message classes that DiadocConnector uses.
using System.Collections.Generic;

namespace Diadoc.Api.Proto
{
    public class Box
    {
        public string BoxId;
    }
    public class Organization
    {
        public string OrgId;
        public string Inn;
        public string ShortName;
        public List<Box> Boxes = new();
    }
    public class Counteragent
    {
        public Organization Organization;
    }
    public class CounteragentList
    {
        public List<Counteragent> Counteragents;
    }
    public class DocumentId(string messageId, string entityId)
    {
        public readonly string MessageId = messageId;
        public readonly string EntityId = entityId;
    }
}

namespace Diadoc.Api.Proto.Documents
{
    public class Document
    {
        public string MessageId;
        public string EntityId;
    }
    public class DocumentList
    {
        public List<Document> Documents;
    }
    public class DocumentsFilter
    {
        public string BoxId;
        public string FilterCategory;
        public string CounteragentBoxId;
    }
}

namespace Diadoc.Api.Proto.Docflow
{
    public class GetDocflowRequest
    {
        public DocumentId DocumentId;
        public bool InjectEntityContent;
    }
    public class GetDocflowBatchRequest
    {
        public List<GetDocflowRequest> Requests = new();
    }
    public class Status
    {
        public string StatusText;
    }
    public class DocflowStatus
    {
        public Status PrimaryStatus;
    }
    public class Docflow
    {
        public DocflowStatus DocflowStatus;
    }
    public class DocumentWithDocflow
    {
        public Docflow Docflow;
    }
    public class GetDocflowBatchResponse
    {
        public List<DocumentWithDocflow> Documents;
    }
}

namespace Diadoc.Api.Proto.Events
{
    public class SignedContent
    {
        public byte[] Content;
        public bool SignWithTestSignature;
        public bool SignByAttorney;
    }
    public class NonformalizedAttachment
    {
        public SignedContent SignedContent;
        public string Comment;
        public string FileName;
        public bool NeedRecipientSignature;
        public string DocumentDate;
        public bool NeedReceipt;
    }
    public class MessageToPost
    {
        public string FromBoxId;
        public string ToBoxId;
        public bool IsInternal;
        public List<NonformalizedAttachment> NonformalizedDocuments = new();
    }
}
