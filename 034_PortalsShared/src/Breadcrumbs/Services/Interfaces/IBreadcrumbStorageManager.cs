/*
 * Stores breadcrumb lists per tab under an instance id. In BreadcrumbManager, writes to an
 * instance without a cached dictionary are dropped until Reset creates one.
 */
using System;
using System.Collections.Generic;

namespace Portals.Shared.Breadcrumbs.Services.Interfaces {

    public interface IBreadcrumbStorageManager {

        void Add(Guid tabId, Guid instanceId, IBreadcrumbEntry item);

        void Update(Guid tabId, Guid instanceId, IBreadcrumbEntry item, int index);

        void UpdateLast(Guid tabId, Guid instanceId, IBreadcrumbEntry item);

        void Delete(Guid tabId, Guid instanceId, int index);

        void Reset(Guid tabId, Guid instanceId, IBreadcrumbEntry baseItem);

        /// <summary>
        /// BreadcrumbManager keeps entries 0 through index and drops the rest, so index 1 on four
        /// entries leaves two.
        /// </summary>
        void SetNewEndpoint(Guid tabId, Guid instanceId, int index);

        IEnumerable<IBreadcrumbEntry> Retrieve(Guid tabId, Guid instanceId);

        void Replace(Guid tabId, Guid instanceId, List<IBreadcrumbEntry> items);
    }
}
