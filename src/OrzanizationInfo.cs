/*
 * Flat record that MyCounterAgents fills from each counteragent's organization and its first box.
 */
namespace DiadocConnector
{
    public class OrzanizationInfo
    {
        public string Name { get; set; }
        public string OrgId { get; set; }
        public string BoxId { get; set; }
        public string Inn { get; set; }
        public OrzanizationInfo()
        {
        }
    }
}
