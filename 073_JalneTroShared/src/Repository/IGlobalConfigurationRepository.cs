/*
 * Contract for loading global configuration entries, either all of them or filtered by id and key.
 * Returning ITask instead of Task keeps the result covariant, so `out T` is allowed.
 */
using System;
using System.Collections.Generic;
using MorseCode.ITask;

namespace JalneTro.Shared.Repository
{
    public interface IGlobalConfigurationRepository<out T> where T:IGlobalConfiguration
    {
        ITask<IEnumerable<T>> GetAllGlobalConfigurationsAsync();

        ITask<IEnumerable<T>> GetGlobalConfigurationAsync(IEnumerable<Guid> ids);

        ITask<IEnumerable<T>> GetGlobalConfigurationAsync(
            IEnumerable<Guid> ids,
            IEnumerable<string> keys);
    }
}
