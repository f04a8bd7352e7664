/*
 * Reads and writes templates, their relations and their stored document blobs in the shared
 * `_proxyDataSet`, and keeps a recently-used list in `ObjectFileCache`. Each template version has
 * its own row `Id`, and all versions of one template share a `TemplateId`. `Save` clears the
 * published or draft flag on sibling versions, so the version just saved keeps it. Deleting a
 * version also repoints the rows that refer to it, removes its documents and relations, then logs
 * the change and raises a template update event. Writes that touch several rows go through one
 * transaction from `CreateTransaction`.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using JalneTro.Core.Classes;
using JalneTro.Core.Network;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Security;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Events;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.Repository
{
	public partial class RepositoryProxy : IRepositoryProxy
	{
		/// <summary>
		/// Rebuilds the list stored under `target`: any old entry for `id` is dropped and a fresh
		/// entry with the current local time is appended. Only a new id can grow the list. For
		/// example, 25 entries plus a new id gives 26, so the entry with the oldest timestamp is
		/// removed and 25 remain.
		/// </summary>
		private void AddToRecentlyUsed(string target, Guid id)
		{
			var recentUsed = ObjectFileCache.LoadOrDefault<List<Tuple<Guid, DateTime>>>(target) ?? new List<Tuple<Guid, DateTime>>();
			var removedCount = recentUsed.RemoveAll(x => x.Item1 == id);
			recentUsed.Add(new Tuple<Guid, DateTime>(id, DateTime.Now));

			// already have been contained, room enough, I won't clean up old items
			if (removedCount <= 0 && recentUsed.Count > 25)
			{
				var oldest = recentUsed.OrderBy(x => x.Item2).FirstOrDefault();
				if (oldest != null)
				{
					recentUsed.Remove(oldest);
				}
			}

			ObjectFileCache.Save(target, recentUsed);
		}

		public event EventHandler RecentListUpdatedEvent;

		/// <summary>
		/// Entries are sorted newest first. Each stored Guid is looked up as a shared `TemplateId`,
		/// and only published versions are kept, so ids with no published version drop out of the
		/// result.
		/// </summary>
		public List<Template> GetRecentlyUsedTemplates()
		{
			return (ObjectFileCache.LoadOrDefault<List<Tuple<Guid, DateTime>>>(_recentlyUsedTemplatesKey) ?? new List<Tuple<Guid, DateTime>>())
				.OrderByDescending(x => x.Item2).SelectMany(x => _proxyDataSet.Templates.GetViaIndex("TemplateId", x.Item1)).Where(t => t.IsPublished).ToList();
		}

		public List<Template> GetPublishedTemplatesOfGroupOrdered(Guid templateGroupId, Guid? metaTemplateId = null)
		{
			// `Guid.Empty` means no group filter. The search then starts from all templates, or
			// from the meta-template index when `metaTemplateId` is given.
			var result = templateGroupId == Guid.Empty
				? metaTemplateId == null ? _proxyDataSet.Templates : _proxyDataSet.Templates.GetViaIndex("MetaTemplateId", metaTemplateId.Value)
				: _proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", templateGroupId);

			// This also narrows a group lookup to one meta template. When the group is empty, it
			// repeats the index filter without changing the result.
			if (metaTemplateId != null) result = result.Where(t => t.MetaTemplateId == metaTemplateId.Value);

			result = result.Where(t => t.IsPublished);

			// Results are ordered by `Sort`, the value `Save` assigns per group.
			return result.OrderBy(x => x.Sort).ToList();
		}

		/// <summary>
		/// Returns relations owned by the template, matched on their `TemplateId` column.
		/// </summary>
		public List<TemplateRelation> GetAttachedTemplateRelations(Guid templateId)
		{
			return _proxyDataSet.TemplateRelations.GetViaIndex("TemplateId", templateId).ToList();
		}

		/// <summary>
		/// Returns relations that point at the template through `TargetTemplateId`.
		/// </summary>
		public List<TemplateRelation> GetTargetTemplateRelations(Guid templateId)
		{
			return _proxyDataSet.TemplateRelations.GetViaIndex("TargetTemplateId", templateId).ToList();
		}

		/// <summary>
		/// Replaces the template's relation set: every existing attached relation is deleted first,
		/// then each given relation is upserted. An empty list leaves none. These writes are not
		/// wrapped in a transaction.
		/// </summary>
		public void AttachTemplateRelations(Guid templateId, List<TemplateRelation> relations)
		{
			foreach (var x in GetAttachedTemplateRelations(templateId))
			{
				_proxyDataSet.TemplateRelations.Delete(x);
			}

			foreach (var x in relations)
			{
				_proxyDataSet.TemplateRelations.InsertOrUpdate(x);
			}
		}

		/// <summary>
		/// Covers all groups, because `Guid.Empty` skips the group filter.
		/// </summary>
		public List<Template> GetPublishedTemplatesOrdered(Guid? metaTemplateId = null)
		{
			return GetPublishedTemplatesOfGroupOrdered(Guid.Empty, metaTemplateId);
		}

		public Template GetTemplate(TemplateIds id, CreationMode mode)
		{
			// Returns null when neither id is set. When several flags are set, Specific
			// wins over Published, and Published wins over Draft.
			if (id.InternalTemplateId == null && (id.TemplateId == null)) return null;

			// Specific looks up one version by its row key; the other modes look up the
			// version by the shared TemplateId.
			if (mode.HasFlag(CreationMode.Specific))
			{
				// If only `TemplateId` is set, this lookup uses `Guid.Empty` as the row key.
				return _proxyDataSet.Templates.Get(id.InternalTemplateId.GetValueOrDefault());
			}
			if (mode.HasFlag(CreationMode.Published))
			{
				return _proxyDataSet.Templates.GetViaIndex("TemplateId", id.TemplateId.GetValueOrDefault()).FirstOrDefault(t => t.IsPublished);
			}
			if (mode.HasFlag(CreationMode.Draft))
			{
				return _proxyDataSet.Templates.GetViaIndex("TemplateId", id.TemplateId.GetValueOrDefault()).FirstOrDefault(t => t.IsDraft);
			}
			throw new ArgumentException("Invalid creation mode!");
		}

		/// <summary>
		/// Uses the same flag priority as `GetTemplate`, but scans all templates. In Specific mode
		/// with only `TemplateId` set, the nullable comparison matches no row, so the result is
		/// false.
		/// </summary>
		public bool TemplateExists(TemplateIds id, CreationMode mode)
		{
			if (id.InternalTemplateId == null && (id.TemplateId == null)) return false;

			if (mode.HasFlag(CreationMode.Specific))
			{
				return _proxyDataSet.Templates.Any(t => t.Id == id.InternalTemplateId);
			}
			if (mode.HasFlag(CreationMode.Published))
			{
				return _proxyDataSet.Templates.Any(t => t.TemplateId == id.TemplateId && t.IsPublished);
			}
			if (mode.HasFlag(CreationMode.Draft))
			{
				return _proxyDataSet.Templates.Any(t => t.TemplateId == id.TemplateId && t.IsDraft);
			}
			throw new ArgumentException("Invalid creation mode!");
		}

		public IEnumerable<Template> GetAllAvailableTemplates()
		{
			return _proxyDataSet.Templates;
		}

		public IEnumerable<Template> GetAllVersions(Guid templateId)
		{
			return _proxyDataSet.Templates.GetViaIndex("TemplateId", templateId);
		}

		public IEnumerable<TemplateRelation> GetAllRelations()
		{
			return _proxyDataSet.TemplateRelations;
		}

		public void Save(Template srcTemplate)
		{
			// A template counts as new when no row with its `Id` exists yet. Only new templates
			// get a sort position.
			var isNew = !_proxyDataSet.Templates.ContainsKey(srcTemplate.Id);

			if (isNew)
			{
				// `DefaultIfEmpty` turns an empty group into 0. Group sorts {3, 7} give 8, an
				// empty group gives 1, and `int.MaxValue` stays there instead of overflowing.
				var maxSort = _proxyDataSet.Templates.GetViaIndex("TemplateGroup_Id", srcTemplate.TemplateGroup_Id).Select(x => x.Sort).DefaultIfEmpty().Max();
				srcTemplate.Sort = maxSort == int.MaxValue ? int.MaxValue : maxSort + 1;
			}

			List<Template> changedDrafts = new List<Template>(), changedPublished = new List<Template>();
			// Lists the sibling versions, meaning the same `TemplateId` with a different `Id`.
			var allTemplatesByTemplateId = _proxyDataSet.Templates.GetViaIndex("TemplateId", srcTemplate.TemplateId).Where(x => x.Id != srcTemplate.Id).ToList();

			// Saving a published version unpublishes every published sibling and records who
			// changed it and when.
			if (srcTemplate.IsPublished)
			{
				foreach (var t in allTemplatesByTemplateId.Where(t => t.IsPublished))
				{
					t.IsPublished = false;
					t.IsPublishedChangedBy = CurrentUser.LoginName;
					t.IsPublishedChangedOn = DateTime.UtcNow;
					changedPublished.Add(t);
				}
			}

			// The same rule applies to the draft flag.
			if (srcTemplate.IsDraft)
			{
				foreach (var t in allTemplatesByTemplateId.Where(t => t.IsDraft))
				{
					t.IsDraft = false;
					t.IsDraftChangedBy = CurrentUser.LoginName;
					t.IsDraftChangedOn = DateTime.UtcNow;
					changedDrafts.Add(t);
				}
			}

			// The flag changes above only touched in-memory objects. Here the saved template, its
			// log entry and every changed sibling are written in one transaction.
			using (var tx = _proxyDataSet.CreateTransaction())
			{
				tx.InsertOrUpdate<Template, Guid>(srcTemplate);
				WriteLogEntry(isNew ? LogActionType.Create : LogActionType.Update, LogObjectType.Template, srcTemplate.Id, srcTemplate.GetName(), null);

				foreach (var t in changedPublished)
				{
					tx.InsertOrUpdate<Template, Guid>(t);
				}

				foreach (var t in changedDrafts)
				{
					tx.InsertOrUpdate<Template, Guid>(t);
				}

				tx.Complete();
			}
		}

		public void Save(IDocumentFunctionData docFunction)
		{
			// Upserts the function and publishes a change event carrying its id.
			_proxyDataSet.DocumentFunctions.InsertOrUpdate(docFunction as DocumentFunction);

			EventAggregator.GetEvent<DocumentFunctionChangedEvent>().Publish(new DocumentFunctionUpdatedEventArgs(docFunction.Id));
		}

		/// <summary>
		/// Deletes one version by row `Id`. An unknown id does nothing, with no log entry and no
		/// event.
		/// </summary>
		public void DeleteTemplateInternal(Guid id)
		{
			var template = _proxyDataSet.Templates.Get(id);

			if (template != null)
			{
				string templateName = template.GetName();
				using (var tx = _proxyDataSet.CreateTransaction())
				{
					// This runs before the delete, so excluding `id` asks whether this is the last
					// version. If it is, templates that use this `TemplateId` as their base get
					// `Guid.Empty` instead.
					if (!_proxyDataSet.Templates.GetViaIndex("TemplateId", template.TemplateId).Any(t => t.Id != id))
					{
						var changedBaseReferences = _proxyDataSet.Templates.Where(x => x.BaseTemplateId == template.TemplateId).ToList();
						changedBaseReferences.ForEach(x => x.BaseTemplateId = Guid.Empty);
						changedBaseReferences.ForEach(tx.InsertOrUpdate<Template, Guid>);
					}
					// Versions branched from the deleted one are repointed to its own parent and
					// marked as not directly branched.
					if (template.BranchedFrom != null)
					{
						var changedReferences = _proxyDataSet.Templates.GetViaIndex("TemplateId", template.TemplateId).Where(x => x.BranchedFrom != null && x.BranchedFrom == template.Id).ToList();

						foreach (var i in changedReferences)
						{
							i.BranchedFrom = template.BranchedFrom;
							i.IsDirectlyBranchedFrom = false;
						}

						changedReferences.ForEach(tx.InsertOrUpdate<Template, Guid>);
					}

					// Deleting the draft hands the draft flag to the published sibling, if there
					// is one.
					if (template.IsDraft)
					{
						var published = _proxyDataSet.Templates.GetViaIndex("TemplateId", template.TemplateId).FirstOrDefault(x => x.IsPublished);
						if (published != null)
						{
							published.IsDraft = true;
							published.IsDraftChangedBy = CurrentUser.LoginName;
							published.IsDraftChangedOn = DateTime.UtcNow;
							tx.InsertOrUpdate<Template, Guid>(published);
						}
					}

					tx.Delete<Template, Guid>(id);
					_proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", id).Select(x => x.Id).ToList().ForEach(tx.Delete<TemplateDocument, Guid>);
					// Deletes relations owned by this row `Id` together with relations that target
					// the shared `TemplateId`. `Distinct` stops one relation from being deleted
					// twice.
					_proxyDataSet.TemplateRelations.GetViaIndex("TemplateId", template.Id).Select(r => r.Id).Union(_proxyDataSet.TemplateRelations.GetViaIndex("TargetTemplateId", template.TemplateId).Select(r => r.Id)).Distinct().ToList().ForEach(tx.Delete<TemplateRelation, Guid>);

					tx.Complete();
				}

				// Logging and the event happen only after the transaction completes.
				WriteLogEntry(LogActionType.Delete, LogObjectType.Template, id, templateName, null);
				EventAggregator.RaiseTemplateUpdate(id, template.TemplateId, TemplateUpdateEventArgs.EventType.Deleted);
			}
		}

		public void DeleteTemplate(Guid templateId)
		{
			// `ToList` takes a snapshot, so the loop does not enumerate the index while rows are
			// being removed. The last version deleted is the one that clears base references.
			foreach (var template in _proxyDataSet.Templates.GetViaIndex("TemplateId", templateId).ToList())
			{
				DeleteTemplateInternal(template.Id);
			}
		}

		/// <summary>
		/// Throws when the version does not exist. The blob is cleaned before it is stored.
		/// </summary>
		public void SaveTemplateData(Guid internalTemplateId, BlobTypeEnum blobType, string extension, byte[] data)
		{
			var template = _proxyDataSet.Templates.Get(internalTemplateId);

			if (template == null) throw new Exception("Template not found!");

			StripExtraData(internalTemplateId, extension, ref data);

			var metaTemplate = DocumentEngine.Documents.MetaTemplateDirectory.Instance.Get(template.MetaTemplateId);

			// A content type is stored only for Document blobs of the external template kinds. In
			// that case the extension is kept as the content type.
			var contentTypeFromDocument = blobType == BlobTypeEnum.Document && (metaTemplate is DocumentEngine.Documents.External.ExternalTemplate || metaTemplate is DocumentEngine.Documents.External.ExternalDistributionTemplate);

			using (_proxyDataSet.CreateScope())
			{
				// Reuses the version's existing document of this blob type, or creates one keyed
				// to the row id.
				var templateDocument = _proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", internalTemplateId).FirstOrDefault(x => x.Type == blobType) ?? new TemplateDocument
				{
					Id = Guid.NewGuid(),
					TemplateId = internalTemplateId,
					Type = blobType,
				};

				templateDocument.Document.Content = data;
				if (contentTypeFromDocument)
				{
					templateDocument.ContentType = extension;
				}
				_proxyDataSet.TemplateDocuments.InsertOrUpdate(templateDocument);
			}

			WriteLogEntry(LogActionType.Update, LogObjectType.Template, internalTemplateId, template.GetName(), $"Updated template data (blobtype: {blobType.ToString()}, extension: {extension}");
		}

		private static void StripExtraData(Guid internalTemplateId, string contentType, ref byte[] data)
		{
			// Both helpers take the array by `ref` and may replace it. Parts are cleaned up first,
			// then styles are adjusted.
			DocumentEngine.Helpers.TemplateHelper.CleanUpDocumentParts(ref data, contentType);
			DocumentEngine.Helpers.TemplateHelper.AdjustStyles(ref data, contentType);
		}

		public bool HasTemplateDocument(Template template, BlobTypeEnum blobType)
		{
			var doc = _proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", template.Id).FirstOrDefault(x => x.Type == blobType);
			// False when there is no document row of this type or its `Document` is null.
			if (doc == null || doc.Document == null)
			{
				return false;
			}
			return true;
		}

		public byte[] GetTemplateDocument(Template template, BlobTypeEnum blobType)
		{
			var templateId = template.Id;
			var doc = _proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", templateId).FirstOrDefault(x => x.Type == blobType);
			// Missing documents are traced and give null instead of throwing.
			if (doc == null || doc.Document == null)
			{
				Trace.TraceInformation("BlobType {0} in template {1} not found", blobType, templateId);
				return null;
			}
			return doc.Document.Content;
		}

		public byte[] GetTemplateData(Guid internalTemplateId, BlobTypeEnum blobType)
		{
			// Returns null for an empty id or an unknown version.
			if (internalTemplateId == Guid.Empty) return null;

			var template = _proxyDataSet.Templates.Get(internalTemplateId);

			if (template == null) return null;

			return GetTemplateDocument(template, blobType);
		}

		public string GetTemplateDocumentContentType(Guid templateId)
		{
			// Documents are keyed by version row id, the same key `SaveTemplateData` uses. The
			// result can be null when the document exists but its content type was never set.
			var doc = _proxyDataSet.TemplateDocuments.GetViaIndex("TemplateId", templateId).FirstOrDefault(x => x.Type == BlobTypeEnum.Document);
			if (doc == null)
			{
				Trace.TraceInformation("TemplateDocument for template {0} not found", templateId);
				return null;
			}
			return doc.ContentType;
		}

		public byte[] GetMergedTemplateData(TemplateIds id, int lcid, Guid profileId, CreationMode mode, DocumentEngine.Pipeline.TemplatePipeline.PipelineVersion pipelineVersion)
		{
			// Builds a pipeline over this proxy, then a tree from the template ids in the given
			// mode. A chain is made for the profile, the requested language and the current UI
			// language, and is run with legacy services. The current template data comes back as
			// bytes.
			var srcPipeline = new ClientSideJalneTroPipeline(this);
			int currentUILCID = GetUILanguage().LCID;

			var srcTree = srcPipeline.CreateTreeFromTemplate(id, mode, pipelineVersion);
			var creationChain = srcPipeline.CreateChain(srcTree, new JalneTro.Shared.DocumentFunction.Profile(profileId), lcid, currentUILCID, null, pipelineVersion: pipelineVersion);

			var result = creationChain.Execute(srcPipeline.GetLegacyServices(srcTree, creationChain, null, IntPtr.Zero, new JalneTro.Shared.DocumentFunction.Profile(profileId), lcid, currentUILCID, null, null));

			return result.ResultData.Data.GetCurrentTemplateData<byte[]>(true);
		}

		public IEnumerable<DocumentFunction> GetDocumentFunctions()
		{
			return _proxyDataSet.DocumentFunctions.ToList();
		}

		public bool Failover => _cache.Failover;
		public bool IsOnline => ConnectivityManager.IsConnected();
		/// <summary>
		/// This is kept in `_cache` under the "LastSyncTime" key, and reads give the default
		/// `DateTime` when nothing is stored.
		/// </summary>
		public DateTime LastSucceededSyncTime { get { return _cache.GetOrDefaultStruct<DateTime>("LastSyncTime"); } set { _cache.Insert("LastSyncTime", value); } }
		/// <summary>
		/// A separate in-memory value. It is not backed by the cache key above.
		/// </summary>
		public DateTime LastSyncTime { get; set; }
		public bool IsSyncing { get; private set; }
	}
}
