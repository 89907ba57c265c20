// Stand-in for the Diadoc API client library and the service behind it: nothing goes over the
// network; organizations, sign-ins and messages live in memory, shared by every DiadocApi.
using System;
using System.Collections.Generic;
using System.Linq;
using Diadoc.Api.Cryptography;
using Diadoc.Api.Proto;
using Diadoc.Api.Proto.Docflow;
using Diadoc.Api.Proto.Documents;
using Diadoc.Api.Proto.Events;

namespace Diadoc.Api.Cryptography
{
    // Empty: DiadocConnector signs by attorney.
    public class WinApiCrypt
    {
    }
}

namespace Diadoc.Api
{
    public class DiadocApi
    {
        private record Stored(MessageToPost Message, NonformalizedAttachment Attachment, Document Document);

        private static readonly List<Organization> _organizations = new();
        private static readonly Dictionary<string, string> _passwords = new();
        private static readonly HashSet<string> _tokens = new();
        private static readonly List<Stored> _documents = new();
        private static readonly HashSet<string> _deleted = new();

        /// <summary>
        /// Ignores clientId, apiUrl and crypt and connects nowhere, unlike the library client,
        /// which sends its requests to apiUrl.
        /// </summary>
        public DiadocApi(string clientId, string apiUrl, WinApiCrypt crypt)
        {
        }

        // What the real service already holds.
        public static void RegisterOrganization(Organization organization)
        {
            _organizations.Add(organization);
        }
        public static void RegisterSignIn(string login, string password)
        {
            _passwords[login] = password;
        }

        public string Authenticate(string login, string password)
        {
            if (!_passwords.TryGetValue(login, out var known) || known != password)
                throw new UnauthorizedAccessException("Wrong login or password");
            var token = Guid.NewGuid().ToString();
            _tokens.Add(token);
            return token;
        }
        public Organization GetOrganizationByBoxId(string boxId)
        {
            return Find(o => o.Boxes.Any(b => b.BoxId == boxId), "box " + boxId);
        }
        public Organization GetOrganizationByInnKpp(string inn, string kpp)
        {
            // The kpp argument is ignored and the first organization with a matching INN wins,
            // whereas the library passes both INN and KPP to the service.
            return Find(o => o.Inn == inn, "INN " + inn);
        }
        /// <summary>
        /// counteragentStatus and afterIndexKey are ignored, so every other registered organization
        /// comes back in one list, whereas the library filters by status and pages from
        /// afterIndexKey.
        /// </summary>
        public CounteragentList GetCounteragents(string authToken, string myOrgId, string counteragentStatus, string afterIndexKey)
        {
            Check(authToken);
            return new CounteragentList {Counteragents = _organizations.Where(o => o.OrgId != myOrgId).Select(o => new Counteragent {Organization = o}).ToList()};
        }
        public Counteragent GetCounteragent(string authToken, string myOrgId, string counteragentOrgId)
        {
            Check(authToken);
            return new Counteragent {Organization = Find(o => o.OrgId == counteragentOrgId && o.OrgId != myOrgId, "id " + counteragentOrgId)};
        }
        public void PostMessage(string authToken, MessageToPost message)
        {
            Check(authToken);
            var messageId = Guid.NewGuid().ToString();
            foreach (var attachment in message.NonformalizedDocuments)
                _documents.Add(new Stored(message, attachment, new Document {MessageId = messageId, EntityId = Guid.NewGuid().ToString()}));
        }
        // FilterCategory is "Type.Class"; a nonformalized document is never an invoice.
        public DocumentList GetDocuments(string authToken, DocumentsFilter filter)
        {
            Check(authToken);
            var documents = InBox(filter.BoxId).Where(d =>
            {
                var sent = d.Message.FromBoxId == filter.BoxId;
                var type = d.Attachment.NeedRecipientSignature ? "AnyBilateralDocumentType." : "AnyUnilateralDocumentType.";
                var documentClass = d.Message.IsInternal ? "Internal" : sent ? "Outbound" : "Inbound";
                var counteragent = sent ? d.Message.ToBoxId : d.Message.FromBoxId;
                return !IsDeleted(filter.BoxId, d.Document) && (filter.FilterCategory == "Any." + documentClass || filter.FilterCategory == type + documentClass)
                    && (string.IsNullOrEmpty(filter.CounteragentBoxId) || filter.CounteragentBoxId == counteragent);
            });
            return new DocumentList {Documents = documents.Select(d => d.Document).ToList()};
        }
        public GetDocflowBatchResponse GetDocflows(string authToken, string boxId, GetDocflowBatchRequest request)
        {
            Check(authToken);
            var documents = request.Requests.Select(r =>
            {
                var d = Get(boxId, r.DocumentId.MessageId, r.DocumentId.EntityId);
                var text = IsDeleted(boxId, d.Document) ? "Deleted"
                    : d.Attachment.NeedRecipientSignature ? "Awaiting signature" : "Delivered";
                var status = new DocflowStatus {PrimaryStatus = new Status {StatusText = text}};
                return new DocumentWithDocflow {Docflow = new Docflow {DocflowStatus = status}};
            });
            return new GetDocflowBatchResponse {Documents = documents.ToList()};
        }
        // An empty documentId deletes the whole message for that box.
        public void Delete(string authToken, string boxId, string messageId, string documentId)
        {
            Check(authToken);
            Get(boxId, messageId, documentId);
            _deleted.Add(boxId + "/" + messageId + "/" + documentId);
        }
        public byte[] GetEntityContent(string authToken, string boxId, string messageId, string entityId)
        {
            Check(authToken);
            return Get(boxId, messageId, entityId).Attachment.SignedContent.Content;
        }

        private static void Check(string authToken)
        {
            if (!_tokens.Contains(authToken))
                throw new UnauthorizedAccessException("Unknown token");
        }
        private static Organization Find(Func<Organization, bool> match, string what)
        {
            return _organizations.FirstOrDefault(match) ?? throw new KeyNotFoundException("No organization with " + what);
        }
        private static IEnumerable<Stored> InBox(string boxId)
        {
            return _documents.Where(d => d.Message.FromBoxId == boxId || d.Message.ToBoxId == boxId);
        }
        private static Stored Get(string boxId, string messageId, string entityId)
        {
            return InBox(boxId).FirstOrDefault(d => d.Document.MessageId == messageId && (entityId == "" || d.Document.EntityId == entityId))
                ?? throw new KeyNotFoundException("No document " + messageId + " in box " + boxId);
        }
        private static bool IsDeleted(string boxId, Document document)
        {
            var message = boxId + "/" + document.MessageId + "/";
            return _deleted.Contains(message) || _deleted.Contains(message + document.EntityId);
        }
    }
}
