/*
 * Base for async database managers that keeps the synchronous manager given at construction for
 * subclasses to use.
 */
namespace Jalmenex.Base.Db
{
    public class BaseDbAsyncManager<TIDbManager> : IDbAsyncManager
        where TIDbManager : IDbManager
    {
        protected TIDbManager DbManager { get; private set; }

        public BaseDbAsyncManager(TIDbManager dbManager)
        {
            DbManager = dbManager;
        }
    }
}
