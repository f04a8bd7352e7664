/*
 * Read-only translation entries, each keyed by a string plus a locale id, and a repository
 * contract for looking them up.
 */
using System;
using System.Collections.Generic;
using MorseCode.ITask;

namespace JalneTro.Shared.Repository
{
    public interface IGlobalTranslation
    {
        string Key { get; }

        int LCID { get; }

        string Value { get; }
    }

    /// <summary>
    /// The `out` modifier lets a repository of a derived translation type be used where a base
    /// translation repository is expected.
    /// </summary>
    public interface IGlobalTranslationRepository<out T> where T : IGlobalTranslation
    {
        ITask<IEnumerable<T>> GetAllGlobalTranslationsAsync();

        ITask<IEnumerable<T>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids);

        /// <summary>
        /// Each tuple pairs a translation key with an LCID, matching the Key and LCID members of
        /// IGlobalTranslation.
        /// </summary>
        ITask<IEnumerable<T>> GetGlobalTranslationsAsync(IEnumerable<Guid> ids, IEnumerable<(string, int)> keys);

        ITask<IEnumerable<T>> GetGlobalTranslationsAsync(string key);
    }
}
