using System.Threading.Tasks;

namespace Configurator
{
    /// <summary>
    /// Asynchronous action run against a register address and an array id.
    /// </summary>
    public interface ISpecificAction
    {
        Task Do(int regAddress, int arrayId);
    }
}
