/*
 * Maps a position in the display label list to a filter string, so the order of GetClassesList
 * must match the cases of GetClass.
 */
using System.Collections.Generic;
namespace DiadocConnector
{
    public static class DocumentClass
    {
        public const string  Inbound = "Inbound";
        public const string Outbound = "Outbound";
        public const string Internal = "Internal";
        public static List<string> GetClassesList()
        {
            // Positions 0, 1 and 2 pair with Inbound, Outbound and Internal.
            return new List<string>
            {
                "Входящие документы",
                "Исходящие документы",
                "Внутренние документы"
            };
        }
        public static string GetClass(int index)
        {
            switch (index)
            {
                case 0:
                    return Inbound;
                case 1:
                    return Outbound;
                case 2:
                    return Internal;
                // Any other index, such as -1 or 3, yields an empty string.
                default:
                    return "";
            }
        }
    }
}
