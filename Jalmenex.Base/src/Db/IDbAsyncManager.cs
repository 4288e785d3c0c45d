/*
 * Declares the awaitable form of the record manager. Each method returns a Task of the same Result
 * type that the synchronous IDbRWManager gives. The Do overloads accept a delegate that receives
 * the synchronous manager and runs several operations in one session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.Base.Db
{
    public interface IDbAsyncManager<T, TId> : IDbAsyncManager where T : IBaseData<TId> where TId : struct, IConvertible
    {
        Task<Result<IEnumerable<T>>> GetAll();
        Task<Result<T>> Get(TId id);
        Task<Result<TId>> Create(T model);
        Task<Result<int>> Create(IEnumerable<T> data);
        Task<Result<int>> Remove(TId id);
        Task<Result<TId>> Edit(T model);
        Task<Result<int>> RemoveAll();
        /// <summary>
        /// The three Do overloads differ only in the delegate's result type, which lets a lambda
        /// return a flag, a single record or a list.
        /// </summary>
        Task<Result<bool>> Do(Func<IDbRWManager<T, TId>, Result<bool>> action);
        Task<Result<T>> Do(Func<IDbRWManager<T, TId>, Result<T>> action);
        Task<Result<IEnumerable<T>>> Do(Func<IDbRWManager<T, TId>, Result<IEnumerable<T>>> action);
    }

    /// <summary>
    /// Marker base of the async managers, whatever their record type.
    /// </summary>
    public interface IDbAsyncManager
    {
    }
}
