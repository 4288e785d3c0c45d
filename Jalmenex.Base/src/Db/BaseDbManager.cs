/*
 * Two abstract decorators that hold a manager and pass each call straight to it, adding no logic
 * of their own. The first covers the connection members (Path, Open, IsClosed, Close). The second
 * adds record CRUD, counting, replacing, transactions and flushing. Subclasses can override
 * behaviour by wrapping any IDbManager of the matching type, and all state stays in the wrapped
 * object.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Base.Db
{
    public abstract class BaseDbManager<TIDbManager> : IDbManager where TIDbManager : IDbManager
    {
        /// <summary>
        /// The private setter means only the constructor assigns the inner manager, so every
        /// forwarded call goes to the same instance.
        /// </summary>
        protected TIDbManager DbManager { get; private set; }
        public BaseDbManager(TIDbManager dbManager)
        {
            DbManager = dbManager;
        }
        /// <summary>
        /// Path is read from the inner manager on every access and is never cached.
        /// </summary>
        public string Path { get => DbManager.Path; }
        public Result<bool> Open()
        {
            return DbManager.Open();
        }
        public bool IsClosed()
        {
            return DbManager.IsClosed();
        }
        public void Close()
        {
            DbManager.Close();
        }
    }
    public abstract class BaseDbManager<TIDbManager, T, TId> : BaseDbManager<TIDbManager>, IDbManager<T, TId>
        where TIDbManager : IDbManager<T, TId>
        where T : IBaseData<TId>
        where TId : struct, IConvertible
    {
        public BaseDbManager(TIDbManager dbManager) : base(dbManager) { }
        public Result<TId> Create(T model)
        {
            return DbManager.Create(model);
        }
        public Result<int> Create(IEnumerable<T> data)
        {
            return DbManager.Create(data);
        }
        public Result<TId> Edit(T model)
        {
            return DbManager.Edit(model);
        }
        public Result<int> Edit(IEnumerable<T> data)
        {
            return DbManager.Edit(data);
        }
        public Result<T> Get(TId id)
        {
            return DbManager.Get(id);
        }
        public Result<IEnumerable<T>> GetAll()
        {
            return DbManager.GetAll();
        }
        public Result<int> Remove(TId id)
        {
            return DbManager.Remove(id);
        }
        public Result<int> RemoveAll()
        {
            return DbManager.RemoveAll();
        }
        public Result<int> Count()
        {
            return DbManager.Count();
        }
        /// <summary>
        /// A default parameter value is bound at compile time from the static type, so calls
        /// through this class and calls through IDbRWManager each use their own declared default,
        /// and both defaults are true.
        /// </summary>
        public Result<int> Replace(IEnumerable<T> data, bool transaction = true)
        {
            return DbManager.Replace(data, transaction);
        }
        public Result<bool> BeginTransaction()
        {
            return DbManager.BeginTransaction();
        }
        public Result<bool> CommitTransaction()
        {
            return DbManager.CommitTransaction();
        }
        public Result<bool> CancelTransaction()
        {
            return DbManager.CancelTransaction();
        }
        /// <summary>
        /// Both get and set go to the inner manager, so the flag lives there, and setting it
        /// through the wrapper changes the wrapped object.
        /// </summary>
        public bool IsFlush { get => DbManager.IsFlush; set => DbManager.IsFlush = value; }
        public void Flush()
        {
            DbManager.Flush();
        }
    }
}
