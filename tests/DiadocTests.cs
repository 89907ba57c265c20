/*
 * xUnit tests that drive the Diadoc connector against the in-memory stub service, whose store is
 * static and shared by every test. Register adds an organization whose id, INN and box are all
 * derived from a fresh GUID. SignIn authenticates a connector for an organization's box, and Send
 * posts a zero-filled message of a chosen size. Together these let each test build its own senders
 * and recipients and then check filtering, statuses, size limits, deletion and counteragent
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Diadoc.Api;
using Diadoc.Api.Proto;
using Xunit;

namespace DiadocConnector.Tests
{
    public class DiadocTests
    {
        private static Organization Register()
        {
            // The store outlives each test, so a fresh GUID keeps this organization's id, INN and
            // box distinct from those of every other test.
            var id = Guid.NewGuid().ToString();
            var organization = new Organization {OrgId = id, Inn = id};
            organization.Boxes.Add(new Box {BoxId = id + "@box"});
            DiadocApi.RegisterOrganization(organization);
            return organization;
        }
        private static async Task<Diadoc> SignIn(Organization organization)
        {
            // Re-registering resets the password to the one the connector uses, which matters
            // because the Auth failure test sets it to "other".
            DiadocApi.RegisterSignIn("user@mail.example", "YOUR_PASSWORD");
            var diadoc = new Diadoc(organization.Boxes[0].BoxId);
            Assert.True(await diadoc.Auth());
            return diadoc;
        }
        private static string Send(Diadoc from, Organization to, int size, bool sign = false)
        {
            return from.PostMessage(new NewMessage {CounterAgentName = to.OrgId, NeedRecipientSignature = sign, Content = new byte[size]});
        }

        [Fact]
        public async Task Auth_FailsOnUnknownBoxOrWrongPassword()
        {
            await SignIn(Register());
            var errors = new List<string>();
            var diadoc = new Diadoc("unknown@box");
            diadoc.GetError += (sender, message) => errors.Add(message);
            Assert.False(await diadoc.Auth());
            DiadocApi.RegisterSignIn("user@mail.example", "other");
            Assert.False(await diadoc.Auth());
            Assert.Equal(new[] {"No organization with box unknown@box", "Wrong login or password"}, errors);
        }

        [Fact]
        public async Task GetDocs_FiltersByClassTypeAndCounteragent()
        {
            // a sends one bilateral document to b, and a third organization sends one unilateral
            // document to b. That gives a one outbound and no inbound documents, b two inbound,
            // one of them bilateral, and one inbound from a's box.
            Organization a = Register(), b = Register();
            Diadoc fromA = await SignIn(a), toB = await SignIn(b);
            Send(fromA, b, 1, sign: true);
            Send(await SignIn(Register()), b, 1);
            Assert.Single(await fromA.GetDocs("Any.Outbound", null));
            Assert.Empty(await fromA.GetDocs("Any.Inbound", null));
            Assert.Equal(2, (await toB.GetDocs("Any.Inbound", null)).Count);
            Assert.Single(await toB.GetDocs("AnyBilateralDocumentType.Inbound", null));
            Assert.Single(await toB.GetDocs("Any.Inbound", a.Boxes[0].BoxId));
        }

        [Fact]
        public async Task GetBoxIdFromInn_FindsOrganization()
        {
            var organization = Register();
            // Same holds because the stub returns the very Organization object that was
            // registered.
            Assert.Same(organization, await (await SignIn(Register())).GetBoxIdFromInn(organization.Inn));
        }

        [Fact]
        public async Task MyCounterAgents_LeavesOutOwnOrganization()
        {
            Organization mine = Register(), other = Register();
            var counteragents = (await SignIn(mine)).MyCounterAgents();
            Assert.DoesNotContain(counteragents, info => info.OrgId == mine.OrgId);
            Assert.Equal(other.Boxes[0].BoxId, Assert.Single(counteragents, info => info.OrgId == other.OrgId).BoxId);
        }

        [Fact]
        public async Task GetDocumentsFlows_GivesStatusPerDocument()
        {
            var fromA = await SignIn(Register());
            var b = Register();
            Send(fromA, b, 1, sign: true);
            Send(fromA, b, 1);
            var flows = await fromA.GetDocumentsFlows(await fromA.GetDocs("Any.Outbound", null));
            // Statuses come back in posting order: the signed document reads "Awaiting signature"
            // and the unsigned one "Delivered". A null flow gives an empty string.
            Assert.Equal(new[] {"Awaiting signature", "Delivered"}, flows.Documents.Select(fromA.GetDocumentStatus));
            Assert.Equal("", fromA.GetDocumentStatus(null));
        }

        [Fact]
        public async Task PostMessage_KeepsContentUpToSizeLimit()
        {
            Organization a = Register(), b = Register();
            Diadoc fromA = await SignIn(a), toB = await SignIn(b);
            // 512000 bytes is the largest content accepted; one byte more gives "Size error" and
            // stores nothing, so b holds a single document.
            Assert.Equal("", Send(fromA, b, 512000));
            Assert.Equal("Size error", Send(fromA, b, 512001));
            var doc = Assert.Single(await toB.GetDocs("Any.Inbound", null));
            Assert.Equal(new byte[512000], toB.LoadContent(doc));
        }

        [Fact]
        public async Task Delete_RemovesDocumentFromBox()
        {
            var fromA = await SignIn(Register());
            Send(fromA, Register(), 1);
            // The stub records deletions per box, so this removes the document from the sender's
            // listing.
            fromA.Delete(Assert.Single(await fromA.GetDocs("Any.Outbound", null)));
            Assert.Empty(await fromA.GetDocs("Any.Outbound", null));
        }

        [Fact]
        public void DocumentClass_CaptionsMatchValues()
        {
            // There are three captions; GetClass maps 0 to 2 to Inbound, Outbound and Internal,
            // and gives an empty string for 3.
            Assert.Equal(3, DocumentClass.GetClassesList().Count);
            Assert.Equal(new[] {"Inbound", "Outbound", "Internal", ""}, new[] {0, 1, 2, 3}.Select(DocumentClass.GetClass));
        }
    }
}
