/*
 * Runs each database operation on the thread pool through Task.Run and wraps it in its own
 * open/close cycle on the one wrapped DbManager. Every method follows the same order: Open, then
 * stop early if opening failed, then make one synchronous call, then Close, then return that
 * call's result. When Open fails, its error code and message are carried into a result of the
 * method's return type, and Close is not called. The three Do overloads apply the same cycle to a
 * caller's delegate, which gets the open manager and can run several operations in a single
 * session.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.Base.Db
{
    public class BaseDbAsyncManager<TIDbManager, T, TId> : BaseDbAsyncManager<TIDbManager>, IDbAsyncManager<T, TId>
        where TIDbManager : IDbManager<T, TId>
        where T : IBaseData<TId>
        where TId : struct, IConvertible
    {
        /// <summary>
        /// The wrapped manager is handed to the base class, and every method below reaches it
        /// through DbManager.
        /// </summary>
        public BaseDbAsyncManager(TIDbManager dbManager) : base(dbManager) { }
        public async Task<Result<IEnumerable<T>>> GetAll()
        {
            // Task.Run moves the blocking open, query and close off the caller's thread, and await
            // hands back the Result unchanged.
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                // A failed Open yields an error result with an empty payload, so callers must
                // check IsError before reading the records.
                if (openResult.IsError) return new Result<IEnumerable<T>>(openResult.ErrorCode, openResult.Message);
                Result<IEnumerable<T>> result = DbManager.GetAll();
                // Close comes after the query has returned, so the records in the result were
                // already fully read while the connection was open.
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<T>> Get(TId id)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<T>(openResult.ErrorCode, openResult.Message);
                Result<T> result = DbManager.Get(id);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<TId>> Create(T model)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<TId>(openResult.ErrorCode, openResult.Message);
                // On success the result carries the new record's key; the error path gives a
                // Result<TId> holding only the code and message.
                Result<TId> result = DbManager.Create(model);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<int>> Create(IEnumerable<T> data)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<int>(openResult.ErrorCode, openResult.Message);
                // The bulk overload returns an int count rather than keys, and the whole batch
                // runs in the single session opened above.
                Result<int> result = DbManager.Create(data);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<TId>> Edit(T model)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<TId>(openResult.ErrorCode, openResult.Message);
                Result<TId> result = DbManager.Edit(model);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<int>> Remove(TId id)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<int>(openResult.ErrorCode, openResult.Message);
                Result<int> result = DbManager.Remove(id);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<int>> RemoveAll()
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                if (openResult.IsError) return new Result<int>(openResult.ErrorCode, openResult.Message);
                Result<int> result = DbManager.RemoveAll();
                DbManager.Close();
                return result;
            });
        }
        /// <summary>
        /// The overload is picked by the lambda's return type: Result&lt;bool&gt;, Result&lt;T&gt;
        /// or Result&lt;IEnumerable&lt;T&gt;&gt;.
        /// </summary>
        public async Task<Result<bool>> Do(Func<IDbRWManager<T, TId>, Result<bool>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> result = DbManager.Open();
                // The open result already has the right type here, so it is returned as it is,
                // with no conversion.
                if (result.IsError) return result;
                // The same variable now holds the delegate's result, which replaces the open
                // result as the value returned.
                result = action(DbManager);
                DbManager.Close();
                return result;
            });
        }
        public async Task<Result<T>> Do(Func<IDbRWManager<T, TId>, Result<T>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                // ConvertErrorResult turns the bool-typed open error into a Result<T>, because the
                // types differ and the object cannot be returned directly.
                if (openResult.IsError) return Result<T>.ConvertErrorResult(openResult);
                Result<T> actionResult = action(DbManager);
                DbManager.Close();
                return actionResult;
            });
        }
        public async Task<Result<IEnumerable<T>>> Do(Func<IDbRWManager<T, TId>, Result<IEnumerable<T>>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> openResult = DbManager.Open();
                // The list overload uses ConvertListErrorResult to build a Result<IEnumerable<T>>
                // from the open error.
                if (openResult.IsError) return Result<T>.ConvertListErrorResult(openResult);
                Result<IEnumerable<T>> actionResult = action(DbManager);
                DbManager.Close();
                return actionResult;
            });
        }
    }
}
