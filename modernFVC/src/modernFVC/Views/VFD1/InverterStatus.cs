namespace modernFVC.Views.VFD1
{
    using modernFVC.Views.m01;

    /// <summary>
    /// Класс содержит информацию о статусе преобразователя частоты (ПЧВ),
    /// управляемого через протокол Modbus.
    /// </summary>
    public class InverterStatus
    {
        // Свойства, обозначающие текущее состояние ПЧВ.

        /// <summary>
        /// Статус: вращение вперёд.
        /// Соответствует состоянию RotationForward в VFDStatus.
        /// </summary>
        public bool RotationForward { get; }

        /// <summary>
        /// Статус: вращение назад.
        /// Соответствует состоянию RotationReverse в VFDStatus.
        /// </summary>
        public bool RotationReverse { get; }

        /// <summary>
        /// Статус: переключение.
        /// Соответствует состоянию Switching в VFDStatus.
        /// </summary>
        public bool Switching { get; }

        /// <summary>
        /// Статус: режим ожидания.
        /// Соответствует состоянию Standby в VFDStatus.
        /// </summary>
        public bool Standby { get; }

        /// <summary>
        /// Статус: пониженное напряжение.
        /// Соответствует состоянию LowVoltage в VFDStatus.
        /// </summary>
        public bool LowVoltage { get; }

        /// <summary>
        /// Статус: ошибка.
        /// Соответствует состоянию Error в VFDStatus.
        /// </summary>
        public bool Error { get; }

        /// <summary>
        /// Конструктор класса InverterStatus, который преобразует числовое значение статусного слова
        /// в соответствующий статусный флаг, используя приведение типа.
        /// </summary>
        /// <param name="value">Значение статусного слова (16 бит), полученное от ПЧВ.</param>
        public InverterStatus(ushort value)
        {
            // Приведение числового значения к типу VFDStatus.
            switch ((VFDStatus)value)
            {
                // The match is on the whole 16-bit value, not on individual bits. Exactly one
                // property ends up true, and the properties are get-only, so the result never
                // changes after construction.
                case VFDStatus.RotationForward:
                    RotationForward = true;
                    break;
                case VFDStatus.RotationReverse:
                    RotationReverse = true;
                    break;
                case VFDStatus.Switching:
                    Switching = true;
                    break;
                case VFDStatus.Standby:
                    Standby = true;
                    break;
                case VFDStatus.LowVoltage:
                    LowVoltage = true;
                    break;
                case VFDStatus.Error:
                    Error = true;
                    break;
                // This also catches any value that combines several states or is zero, because the
                // cast accepts every ushort without failing.
                default:
                    // Если значение не соответствует ни одному из определённых состояний,
                    // можно считать, что статус неопределён – выставляем ошибку.
                    Error = true;
                    // An unrecognised word is therefore indistinguishable from a real error state
                    // to callers reading Error.
                    break;
            }
        }
    }

}
