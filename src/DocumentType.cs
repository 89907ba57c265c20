/*
 * Holds fixed strings naming document type groups, with Any as the catch-all value.
 */
namespace DiadocConnector
{
    public static class DocumentType
    {
        public const string AnyInvoiceDocumentType = "AnyInvoiceDocumentType";
        public const string AnyBilateralDocumentType = "AnyBilateralDocumentType";
        public const string AnyUnilateralDocumentType = "AnyUnilateralDocumentType";
        public const string Any = "Any";
    }
}
