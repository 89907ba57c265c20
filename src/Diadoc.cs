/*
 * Wraps a DiadocApi client bound to one box, exposing document listing, docflow lookup,
 * counteragent listing, sending, deleting and content download. Auth must run first: it stores the
 * auth token and resolves the box's organization id, which most later calls pass to the API. The
 * Task-returning methods run blocking API calls on the thread pool, while the rest block the
 * caller. Only Auth catches exceptions, reporting their message through GetError and returning
 * false; elsewhere API errors reach the caller or the returned task.
 */
using System;
using System.Threading.Tasks;
using Diadoc.Api;
using Diadoc.Api.Cryptography;
using System.Collections.Generic;
using System.Linq;
using Diadoc.Api.Proto;
using Diadoc.Api.Proto.Docflow;
using Diadoc.Api.Proto.Documents;
using Diadoc.Api.Proto.Events;

namespace DiadocConnector
{
    public class Diadoc
    {
        private readonly DiadocApi _api;
        private readonly WinApiCrypt _crypt;
        /// <summary>
        /// Set by Auth and null until it succeeds; every call that talks to the API with a token
        /// reads it.
        /// </summary>
        private string _authToken;
        private string _myBox;
        /// <summary>
        /// Resolved from _myBox in Auth; MyCounterAgents and PostMessage identify this organization
        /// to the API with it.
        /// </summary>
        private string _myOrg;

        private const string DefaultApiUrl = "https://diadoc-api.kontur.ru";
        private const string DefaultClientId = "YOUR_CLIENT_ID";
        private const string DefaultLogin = "user@mail.example";
        private const string DefaultPassword = "YOUR_PASSWORD";
        /// <summary>
        /// Byte limit checked in PostMessage: 512000 bytes passes, 512001 is refused.
        /// </summary>
        private const int MaximumUploadSize = 512000;

        /// <summary>
        /// Invoked on the Auth worker thread, so handlers may run off the caller's thread.
        /// </summary>
        public EventHandler<string> GetError;
        public Diadoc(string myBox)
        {
            _myBox = myBox;
            _crypt = new WinApiCrypt();
            _api = new DiadocApi(DefaultClientId, DefaultApiUrl, _crypt);
        }
        public Task<bool> Auth()
        {
            return Task<bool>.Run(() =>
            {
                try
                {
                    // If this succeeds but the organization lookup throws, the token stays set
                    // while the task still yields false.
                    _authToken = _api.Authenticate(DefaultLogin, DefaultPassword);
                    _myOrg = _api.GetOrganizationByBoxId(_myBox).OrgId;
                    return true;
                }
                catch (Exception e)
                {
                    GetError?.Invoke(this, e.Message);
                    return false;
                }
            });
        }
        /// <summary>
        /// filter becomes FilterCategory, scoped to this box and optionally one counteragent box.
        /// </summary>
        public Task<List<Document>> GetDocs(string filter, string counteragentBoxId)
        {
            return Task<List<Document>>.Run(() => _api
                    .GetDocuments(_authToken, new DocumentsFilter {BoxId = _myBox, FilterCategory = filter, CounteragentBoxId= counteragentBoxId})
                    .Documents);
        }
        public Task<Organization> GetBoxIdFromInn(string inn)
        {
            return Task<Organization>.Run(() => _api.GetOrganizationByInnKpp(inn,""));
        }
        /// <summary>
        /// Builds one request per document, keyed by its message and entity id with entity content
        /// included, and sends them as a single batch.
        /// </summary>
        public Task<GetDocflowBatchResponse> GetDocumentsFlows(List<Document> docs)
        {
            return Task<GetDocflowBatchResponse>.Run(() =>
            {
                var requestBatch = new GetDocflowBatchRequest();
                foreach (var item in docs)
                    requestBatch.Requests.Add(new GetDocflowRequest
                        {DocumentId = new DocumentId(item.MessageId, item.EntityId), InjectEntityContent = true});

                return _api.GetDocflows(_authToken, _myBox, requestBatch);
            });
        }
        public string GetDocumentStatus(DocumentWithDocflow fl)
        {
            // A null flow yields an empty string instead of a status.
            return fl != null ? fl.Docflow.DocflowStatus.PrimaryStatus.StatusText : "";
        }

        public List<OrzanizationInfo> MyCounterAgents()
        {
            // Each counteragent maps to an OrzanizationInfo carrying the id of its organization's
            // first box.
            return _api.GetCounteragents(_authToken, _myOrg, "", "").Counteragents.Select(counteragent => new OrzanizationInfo
            {
                BoxId = counteragent.Organization.Boxes[0].BoxId,
                Inn = counteragent.Organization.Inn,
                Name = counteragent.Organization.ShortName,
                OrgId = counteragent.Organization.OrgId
            }).ToList();
        }
        public string PostMessage(NewMessage newMessage)
        {
            var counteragentInfo = _api.GetCounteragent(_authToken, _myOrg, newMessage.CounterAgentName);

            // Size failure is reported as a returned string rather than an exception; an empty
            // string at the end means the post went through.
            if (newMessage.Content.Length > MaximumUploadSize) return "Size error";

            var content = new SignedContent
            {
                Content = newMessage.Content,
                SignWithTestSignature = false,
                SignByAttorney = true
            };
            var attachment = new NonformalizedAttachment
            {
                SignedContent = content,
                Comment = newMessage.Comment,
                FileName = newMessage.FileName,
                NeedRecipientSignature = newMessage.NeedRecipientSignature,
                DocumentDate = DateTime.Today.ToString("dd.MM.yyy"),
                NeedReceipt = newMessage.NeedReceipt
            };
            // The recipient is the counteragent's first box.
            var messageToPost = new MessageToPost
            {
                FromBoxId = _myBox,
                ToBoxId = counteragentInfo.Organization.Boxes.First().BoxId,
                IsInternal = newMessage.IsInternal,
                NonformalizedDocuments =
                {
                    attachment
                }
            };
            _api.PostMessage(_authToken, messageToPost);
            return "";
        }
        public void Delete(Document document)
        {
            // The empty entity argument asks the API to delete the message itself.
            _api.Delete(_authToken, _myBox, document.MessageId, "");
        }
        public byte[] LoadContent(Document document)
        {
            return _api.GetEntityContent(_authToken, _myBox, document.MessageId, document.EntityId);
        }
    }
}
