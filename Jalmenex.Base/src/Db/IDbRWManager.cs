/*
 * Lists the synchronous record operations over T keyed by TId. Every call reports its outcome
 * through a Result instead of a bare value. Single-record writes return the key, and bulk writes
 * return an int.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Base.Db
{
    public interface IDbRWManager<T, TId> where T : IBaseData<TId> where TId : struct, IConvertible
    {
        Result<TId> Create(T model);
        Result<int> Create(IEnumerable<T> data);
        Result<T> Get(TId id);
        Result<IEnumerable<T>> GetAll();
        Result<TId> Edit(T model);
        Result<int> Edit(IEnumerable<T> model);
        Result<int> Remove(TId id);
        Result<int> RemoveAll();
        Result<int> Count();
        /// <summary>
        /// The transaction argument defaults to true, and callers pass false to leave transaction
        /// handling out of this call.
        /// </summary>
        Result<int> Replace(IEnumerable<T> data, bool transaction = true);
        Result<bool> BeginTransaction();
        Result<bool> CommitTransaction();
        Result<bool> CancelTransaction();
        /// <summary>
        /// This flag is read and written through the interface, and Flush is called explicitly.
        /// </summary>
        bool IsFlush { get; set; }
        void Flush();
    }
}
