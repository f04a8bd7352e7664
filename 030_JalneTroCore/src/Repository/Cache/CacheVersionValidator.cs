namespace JalneTro.Core.Repository.Cache
{
    /// <summary>
    /// Tells whether a cache was written in the layout this client reads.
    /// </summary>
    public static class CacheVersionValidator
    {
        /// <summary>
        /// True when the "CacheVersion" marker is 3, the value RepositoryProxy writes; false for a
        /// cache without marker, such as a new one.
        /// </summary>
        public static bool Validate(ObjectFileCache cache)
        {
            return cache.GetOrDefaultStruct<int>("CacheVersion") == 3;
        }
    }
}
