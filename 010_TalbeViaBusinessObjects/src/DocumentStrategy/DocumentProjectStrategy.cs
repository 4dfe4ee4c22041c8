/*
 * Document strategy for resolution projects. It fixes the container type to DOCUMENTPROJECTFOLDER
 * and always reports DocumentType.ResolutionProjects with IsProject true. Its entity name depends
 * on whether the document has a card. The title is built from the document's own attributes.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.CommonGui;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using KeyValuePair = TalbeVia.CommonTypes.KeyValuePair;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Import;
using System.Data;
using CompoundKey = TalbeVia.CommonTypes.CompoundKey;
using Repository = TalbeVia.Repository;
using ParseDataOptions = TalbeVia.BusinessObjects.Interfaces.ParseDataOptions;
using Task = System.Threading.Tasks.Task;
using ClientCore = TalbeVia.Client.Core;
using PublicInterfaceAttribute =TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.PublicInterfaceAttribute;

namespace TalbeVia.BusinessObjects.DocumentStrategy
{
	internal class DocumentProjectStrategy : Document.DocumentStrategyBase
	{
		public DocumentProjectStrategy(Document doc)
			: base(doc)
		{

		}

		public override string ContainerType
		{
			get { return "DOCUMENTPROJECTFOLDER"; }
		}

		public override IModifiableRuntimeObjectList ContainerList
		{
			get
			{
				throw new NotImplementedException("Этот функционал не реализован");
			}
		}

		public override string  EntityName
		{
			get	
			{
				// Without a card the generic DOCUMENTPROJECT entity is used. Otherwise the name is
				// derived from the document type and CardID.
				if (Document.CardID == Guid.Empty) return "DOCUMENTPROJECT";
				
                return Document.BuildDocumentEntityName(DocumentType, Document.CardID);
			}
		}

		public override DocumentType DocumentType
		{
			get { return DocumentType.ResolutionProjects;}
			set {	base.DocumentType = value;	}
		}

		public override bool IsProject
		{
			get { return true; }
		}

		public override string Title
		{
			get
			{
				string containerName = Document.Attributes.GetString("ContainerName");
				// The Name attribute is used as a format string with the container name as {0}.
				// Name "Draft for {0}" and ContainerName "Inbox" give "Draft for Inbox". A Name
				// with malformed braces makes string.Format throw FormatException.
				string result = string.Format(Document.Attributes.GetString("Name"), containerName);
				return result;
			}
		}
    }
}
