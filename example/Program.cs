/*
 * Seeds the in-memory Diadoc service with two organizations, each owning one box, and one shared
 * sign-in, then runs two Diadoc connectors over them: one for the sending box and one for the
 * receiving box. Both connectors must authenticate before any other call, and the first failure
 * ends the program with exit code 1. The sender lists its counteragents, looks up an organization
 * by INN and posts each file named on the command line to its first counteragent. The recipient
 * then reads the documents of the first document class from the sender's box, with each one's
 * docflow status and content size.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Diadoc.Api;
using Diadoc.Api.Proto;

namespace DiadocConnector.Example
{
    public static class Program
    {
        public static async Task<int> Main(string[] files)
        {
            // What the real service already holds, told to the stand-in of stubs/.
            var boxes = new[] {"first@box", "second@box"};
            for (var i = 0; i < boxes.Length; i++)
            {
                var organization = new Organization {OrgId = "org" + i, Inn = "770000000" + i, ShortName = "LLC " + i};
                organization.Boxes.Add(new Box {BoxId = boxes[i]});
                DiadocApi.RegisterOrganization(organization);
            }
            // Both connectors sign in under this one login; the tests show Auth failing once the
            // password registered here no longer matches.
            DiadocApi.RegisterSignIn("user@mail.example", "YOUR_PASSWORD");

            var sender = new Diadoc(boxes[0]);
            var recipient = new Diadoc(boxes[1]);
            foreach (var diadoc in new[] {sender, recipient})
            {
                // The handler is attached before Auth so that an Auth failure message gets
                // printed.
                diadoc.GetError += (source, message) => Console.WriteLine("Error: " + message);
                if (!await diadoc.Auth()) return 1;
            }
            var counteragents = sender.MyCounterAgents();
            foreach (var counteragent in counteragents)
                Console.WriteLine($"Counteragent: {counteragent.Name}, box {counteragent.BoxId}");
            Console.WriteLine("INN 7700000001: " + (await sender.GetBoxIdFromInn("7700000001")).ShortName);

            foreach (var file in files)
            {
                // CounterAgentName is given the counteragent's OrgId, and FileName keeps only the
                // name part of the path.
                var message = new NewMessage {CounterAgentName = counteragents[0].OrgId, FileName = Path.GetFileName(file), Content = File.ReadAllBytes(file)};
                // PostMessage returns an empty string on success and an error text such as "Size
                // error" otherwise; the quotes make the empty success visible.
                Console.WriteLine($"{file}: \"{sender.PostMessage(message)}\"");
            }

            Console.WriteLine(DocumentClass.GetClassesList()[0] + ":");
            // Builds a "Type.Class" filter category; class 0 is "Inbound", so the recipient gets
            // the documents that arrived from boxes[0].
            var docs = await recipient.GetDocs(DocumentType.Any + "." + DocumentClass.GetClass(0), boxes[0]);
            var flows = await recipient.GetDocumentsFlows(docs);
            // flows.Documents is indexed in step with docs, so entry i pairs each document with
            // its own status.
            for (var i = 0; i < docs.Count; i++)
                Console.WriteLine($"{recipient.GetDocumentStatus(flows.Documents[i])}, {recipient.LoadContent(docs[i]).Length} bytes");
            return 0;
        }
    }
}
