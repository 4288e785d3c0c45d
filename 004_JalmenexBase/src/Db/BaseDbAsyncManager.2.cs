using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.Base.Db
{
    /// <summary>
    /// Async facade over a synchronous manager: each call runs on a thread-pool task and brackets
    /// one operation between Open and Close on the same wrapped manager.
    /// </summary>
    public class BaseDbAsyncManager<TIDbManager, T, TId> : BaseDbAsyncManager<TIDbManager>, IDbAsyncManager<T, TId>
        where TIDbManager : IDbManager<T, TId>
        where T : IBaseData<TId>
        where TId : struct, IConvertible
    {
        public BaseDbAsyncManager(TIDbManager dbManager) : base(dbManager) { }
        public async Task<Result<IEnumerable<T>>> GetAll()
        {
            return await Task.Run(() =>
            {
                // If Open fails, the error code and message are copied into a result of the call's
                // own type and the operation is never run.
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<IEnumerable<T>>(oR.ErrorCode, oR.Message);
                Result<IEnumerable<T>> r = DbManager.GetAll();
                // Close runs only on the normal path; if the operation throws, the connection is
                // left open and the exception surfaces through the awaited task.
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<T>> Get(TId id)
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<T>(oR.ErrorCode, oR.Message);
                Result<T> r = DbManager.Get(id);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<TId>> Create(T model)
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<TId>(oR.ErrorCode, oR.Message);
                Result<TId> r = DbManager.Create(model);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<int>> Create(IEnumerable<T> data)
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<int>(oR.ErrorCode, oR.Message);
                Result<int> r = DbManager.Create(data);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<TId>> Edit(T model)
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<TId>(oR.ErrorCode, oR.Message);
                Result<TId> r = DbManager.Edit(model);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<int>> Remove(TId id)
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<int>(oR.ErrorCode, oR.Message);
                Result<int> r = DbManager.Remove(id);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<int>> RemoveAll()
        {
            return await Task.Run(() =>
            {
                Result<bool> oR = DbManager.Open();
                if (oR.IsError) return new Result<int>(oR.ErrorCode, oR.Message);
                Result<int> r = DbManager.RemoveAll();
                DbManager.Close();
                return r;
            });
        }
        /// <summary>
        /// Runs a caller-supplied sequence of operations inside a single open/close, so several
        /// reads or writes share one connection.
        /// </summary>
        public async Task<Result<bool>> Do(Func<IDbRWManager<T, TId>, Result<bool>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> r = DbManager.Open();
                // The open result already has the return type, so it is passed back unchanged.
                if (r.IsError) return r;
                // The action's result replaces the open result; any transaction it begins must be
                // committed or cancelled inside the action, since Close follows directly.
                r = action(DbManager);
                DbManager.Close();
                return r;
            });
        }
        public async Task<Result<T>> Do(Func<IDbRWManager<T, TId>, Result<T>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> r = DbManager.Open();
                // The open error is converted into a Result of T, carrying the failure rather than
                // a value.
                if (r.IsError) return Result<T>.ConvertErrorResult(r);
                Result<T> _r = action(DbManager);
                DbManager.Close();
                return _r;
            });
        }
        public async Task<Result<IEnumerable<T>>> Do(Func<IDbRWManager<T, TId>, Result<IEnumerable<T>>> action)
        {
            return await Task.Run(() =>
            {
                Result<bool> r = DbManager.Open();
                // The list-typed overload needs its own conversion helper for the open error.
                if (r.IsError) return Result<T>.ConvertListErrorResult(r);
                Result<IEnumerable<T>> _r = action(DbManager);
                DbManager.Close();
                return _r;
            });
        }
    }
}
