/*
 * Gives a record a read-only key of type T, so managers can fetch and remove it by id.
 */
namespace Jalmenex.Base.Db
{
    public interface IBaseData<T>
    {
        T Id { get; }
    }
}
