/*
 * Loads one page of objects of a named entity, plus selected child collections, and returns them
 * as a DataSet or, in STREAM mode, as a serialized stream. The constructor parses the XML
 * constraint and merges the requested members with the child-mode keys. Execute resolves the
 * entity, lets the row limiter adjust the page, and runs the main list query, which is skipped for
 * the vocabularies list. It then runs one sub-request per loading child, using that child's group,
 * extra attributes and combined constraint. The stream and writer are held in a disposable list,
 * and the request context is disposed once the children have loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using log4net;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Constants;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing
{
	/// <summary>
	/// object list request
	/// optimized getting list of objects
	/// </summary>
	public sealed class GetObjectsListRequest : ReadRequest
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private string objectType;
		private int startPosition;
		private int itemCount;
		private GroupAttributes groupAttributes;
		private string[] members;
		private IConstraint constraint;
		/// <summary>
		/// Per-child load modes keyed by child name; Execute looks them up by child.Name.
		/// </summary>
		private readonly IDictionary<string, ChildLoadMode> _childModes;
		private bool _skipFullTextSearch;
		/// <summary>
		/// Only the BackgroundForUser bit is read here.
		/// </summary>
		private GetListOptions _loadOptions;
		// constructors

		public GetObjectsListRequest(IObjectContainer container, IUserData user, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool skipFullTextSearch) :
			this(container, user, objectType, startPosition, itemCount, groupAttributes, members, constraint, skipFullTextSearch, null, 0)
		{ }

		public GetObjectsListRequest(IObjectContainer container, IUserData user, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool skipFullTextSearch, Dictionary<string, ChildLoadMode> childModes, GetListOptions options) :
			base(container, user, null, null)
		{
			_loadOptions = options;
			this.objectType = objectType;

			MemoryStreamLimit = MemoryStreamLimit;

			this.startPosition = startPosition;
			this.itemCount = itemCount;
			this.groupAttributes = groupAttributes;
			// Children named only in childModes are added to members so that GetLoadingChild also
			// selects them.
			this.members = JoinMembers(members, childModes);
			this.constraint = ConstraintLoader.LoadXmlConstraints(constraint);
			_childModes = childModes.IgnoreCase();
			_skipFullTextSearch = skipFullTextSearch;
		}

		public override bool IsBackgroundForUser
		{
			// The two-argument-shorter constructor passes 0 for options, so this is false for it.
			get { return (_loadOptions & GetListOptions.BackgroundForUser) != 0; }
		}

		public override void Execute()
		{
			IServerEntity entity = null;

			IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
			entity = repository.GetEntity(objectType);
			if (entity == null)
				throw new RepositoryException(log, "Сущность `{0}` не найдена в репозитории", objectType);

			// The name is replaced by the repository's own spelling, so the later VOCABULARIESLIST
			// comparisons match it.
			objectType = entity.Name;

			// Apply global request row limiter
			if (entity.LimitLists)
			{
				// Both values are passed by ref and may be changed before they are copied into the
				// query.
				Request.LimitRowCount(ListRequestKind.Undefined, User, ref itemCount, ref startPosition);
			}

			// In STREAM mode this is replaced by the extractor's DataSet; otherwise it stays empty
			// for the vocabularies list, because no main query runs.
			DataSet ds = new DataSet();

			var listChildren = GetLoadingChild(entity, groupAttributes, members);

			var disposeList = new DisposableList();
			try
			{
				IStreamDataWriter writer = null;
				DataFieldExtractor extractor = null;
				HybridDoubleStream stream;
				if (ResultSerialization == SerializationMode.STREAM)
				{
					stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor);
					disposeList.Add(stream);
					writer = new StreamDataWriter(stream, entity.Name);
					disposeList.Add(writer);
					// Non-key fields that children's owner references point to are extracted as
					// well, so child sub-requests can match rows on them.
					string[] extras = GetExtraRefAttributes(listChildren);
					extractor = new DataFieldExtractor(entity, extras);
					writer.RegisterCallback(entity.Name, true, extractor);
					ds = extractor.DataSet;
				}

				ReadQuery queryList;
				// For the vocabularies list no main query runs; its constraint is instead applied
				// to each child.
				if (objectType != ObjectNames.VOCABULARIESLIST)
				{
					queryList = new ReadQuery(entity, null);
					AddLoadingAttributes(queryList, groupAttributes, members);
					if (constraint != null)
					{
						constraint.SetEntity(entity);
						queryList.AddConstraint(constraint);
					}
					// Only the requested page is read; no total count is computed.
					queryList.CalculateCount = false;
					queryList.StartFrom = startPosition;
					queryList.Count = itemCount;
					if (_skipFullTextSearch)
					{
						queryList.Hints.SkipFullTextSearch = true;
					}

					//Execute
					if (writer != null)
					{
						SimpleDataLoader.GetData(Container.DataManager, queryList, User, writer);
						// The extractor is locked after the main rows are written and before the
						// child sub-requests use its DataSet.
						extractor.Locked = true;
					}
					else
						ds = SimpleDataLoader.GetData(Container.DataManager, queryList, User).Data;
				}

				var queryContext = new RequestContext();
				try
				{
					//this special object request
					bool document = false;
					string DOCUMENT = "DOCUMENT";
					// Documents get a DocumentRequestInfo in the shared context. Its ID comes from
					// ObjectID, or when that is empty, from the first loaded row; for example, a
					// first row with ID 42 gives DocumentID 42.
					if (entity.IsSuccessorOf(repository.GetEntity(DOCUMENT)))
					{
						document = true;
						var docRequest = new DocumentRequestInfo() { DocumentID = ObjectID.ConvertToLong() };
						queryContext.SetData<IDocumentRequestInfo>(docRequest);
						if (!ObjectID.HasValue && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
						{
							queryContext.GetData<IDocumentRequestInfo>().DocumentID = ds.Tables[0].Rows[0].AsLong("ID");
						}
					}

					foreach (IServerChild child in listChildren)
					{
						// For documents, SHEAFS is only logged and is not loaded.
						if (document && String.Compare(child.Name, ObjectChildren.SHEAFS, StringComparison.OrdinalIgnoreCase) == 0)
						{
							//this is call for SHEAFS collection, that must be loaded for current document
							//but it is client function, so it is called manually for simple loading only
							log.Info(ObjectChildren.SHEAFS + " is a client function only");
						}
						else
						{
							//for vocabulary and most other object, loading constraints are fixed
							IConstraint additionalConstraint = null;

							//for specific VocList, the constraints are applied from list constaint
							if (objectType == ObjectNames.VOCABULARIESLIST)
								additionalConstraint = constraint;

							// Normal is used unless a child mode supplies another group.
							GroupAttributes childAttributes = GroupAttributes.Normal;

							var extraAttributes = new HashSet<string>();

							if (_childModes != null)
							{
								ChildLoadMode modeharm;
								// TryGetValue leaves modeharm null when the child has no entry,
								// which keeps the defaults.
								_childModes.TryGetValue(child.Name, out modeharm);
								if (modeharm != null)
								{
									childAttributes = modeharm.Group;
									extraAttributes.AddAll(modeharm.ExtraAttributes);

									log.DebugFormat("Execute. Set child [{0}] load mode ={1}, constraint={2}", child.Name, childAttributes, modeharm.Constraint.LogLong(64));
									if (!string.IsNullOrEmpty(modeharm.Constraint))
									{
										IConstraint childcons = ConstraintLoader.LoadXmlConstraints(modeharm.Constraint);
										// The list constraint, present only for the vocabularies
										// list, is merged with the child's own constraint.
										additionalConstraint = GroupConstraint.Combine(additionalConstraint, childcons);
									}
								}
							}

							// Null rather than an empty array is passed when there are no extra
							// attributes.
							string[] extraAttribeArray = null;
							if (extraAttributes.Count > 0)
								extraAttribeArray = extraAttributes.ToArray();

							if (writer != null)
								ExecSubRequest(entity, child, ds, writer, -1, -1, childAttributes, extraAttribeArray, additionalConstraint, null, queryContext, true);
							else
								ExecSubRequest(entity, child, ds, -1, -1, childAttributes, extraAttribeArray, additionalConstraint, null, queryContext, true);
						}
					}

					// Response holds either the DataSet or the writer's stream, matching the mode
					// chosen above.
					if (writer == null)
						SetResponse(ds);
					else
					{
						Response = writer.GetStream();
					}
				}
				finally
				{
					if (queryContext != null)
						queryContext.Dispose();
				}
			}
			finally
			{
				// The stream and writer are disposed here even when loading throws.
				if (disposeList != null)
					disposeList.Dispose();
			}
		}

		private string[] GetExtraRefAttributes(IEnumerable<IChild> children)
		{
			// A null child sequence yields null, like the case with no matching children.
			if (children == null)
				return null;

			var lst = new HashSet<string>();
			//all attribute references to current query object class
			foreach (IChild child in children)
			{
				IServerOne2ManyChild one2man = child as IServerOne2ManyChild;
				if (one2man != null)
				{
					IServerReferenceAttribute reference = one2man.OwnerReference;
					if (reference != null)
					{
						IServerAttribute attr = reference.ReferencedField;
						// Primary-key targets are skipped; only other referenced fields are
						// collected, without duplicates.
						if (!attr.ModelPrimaryKey && !attr.DatabasePrimaryKey)
						{
							lst.Add(attr.Name);
						}
					}
				}
			}

			// Callers get null rather than an empty array when nothing was found.
			if (lst.Count == 0)
				return null;

			return lst.ToArray();
		}

		/// <summary>
		/// When only one input is non-null, it is returned without removing duplicates. When both
		/// are given, they are joined with duplicates removed ignoring case, and the first
		/// occurrence is kept: members [A, b] with keys [B, C] give [A, b, C].
		/// </summary>
		internal static string[] JoinMembers(string[] members, Dictionary<string, ChildLoadMode> childModes)
		{
			if (members == null)
			{
				if (childModes == null)
					return null;

				return childModes.Keys.ToArray();
			}

			if (childModes == null)
				return members;

			var lst = new List<string>(members);
			lst.AddRange(childModes.Keys);
			return lst.Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		}
	}
}
