/*
 * Holds the outcome of moving one document: the document itself, a result message and a
 * MoveOperationResultType. IsSuccess is worked out from that type and does not hold a value of its
 * own. All setters are private, so values are fixed by the constructors.
 */
using System;
namespace TalbeVia.BusinessObjects
{
    public class MoveDocumentOperationResult
    {
        private Document _document;
        private string _operationResult;
        private bool _isSuccess;

        /// <summary>
        /// A document-only result means success with an empty message.
        /// </summary>
        public MoveDocumentOperationResult(Document document) : this(document, "", MoveOperationResultType.Success)
        {
        }

        public MoveDocumentOperationResult(Document document, string result, MoveOperationResultType type)
        {
            Document = document;
            OperationResult = result;
            Type = type;
        }

        public Document Document
        {
            get
            {
                return _document;
            }
            private set
            {
                _document = value;
            }
        }

        public string DocumentName
        {
            get
            {
                // Reads the name from the stored document, so a null document would make this
                // getter throw.
                return Document.DocumentName;
            }
        }

        public bool IsSuccess
        {
            get
            {
                // Only MoveOperationResultType.Success counts as success. Every other type reads
                // as failure.
                return Type == MoveOperationResultType.Success;
            }
            private set
            {
                Type = MoveOperationResultType.Success;
            }
        }

        public string OperationResult
        {
            get
            {
                return _operationResult;
            }
            private set
            {
                _operationResult = value;
            }
        }

        public MoveOperationResultType Type { get; private set; }
    }
}
