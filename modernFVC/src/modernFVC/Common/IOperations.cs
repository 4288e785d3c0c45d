using System.Xml;
using Configurator;

namespace modernFVC.Common
{    /// <summary>
    /// Операции для компонентов системы.
    /// </summary>
    public interface IOperations
    {
        /// <summary>
        /// Считать информацию о компоненте системы и заполнить списки компонентов.
        /// </summary>
        /// <param name="dev">Текущее устройство.</param>
        /// <param name="listElements">Элементы XML.</param>
        void Read(Device dev, XmlElement[] listElements);

        /// <summary>
        /// Запись компонента в устройство.
        /// </summary>
        /// <param name="dev">Текущее устройство.</param>
        /// <param name="listElements">Элементы XML.</param>
        void Write(Device dev, XmlElement[] listElements);
    }

}
