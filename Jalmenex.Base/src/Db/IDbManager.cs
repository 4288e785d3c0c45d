using System;

namespace Jalmenex.Base.Db
{
    /// <summary>
    /// Connection lifetime shared by all managers; Open reports failure through its result.
    /// </summary>
    public interface IDbManager
    {
        string Path { get; }
        bool IsClosed();
        Result<bool> Open();
        void Close();
    }

    /// <summary>
    /// A manager that both holds a connection and reads/writes records of T keyed by TId.
    /// </summary>
    public interface IDbManager<T, TId> : IDbManager, IDbRWManager<T, TId> where T : IBaseData<TId> where TId : struct, IConvertible
    {
    }
}
