namespace modernFVC.Views.VFD1
{
    /// <summary>
    /// Значения слова состояния ПЧВ (регистр 0x3000), в порядке, в котором их разбирает InverterStatus.
    /// </summary>
    public enum VFDStatus : ushort
    {
        RotationForward = 1,
        RotationReverse = 2,
        Switching = 3,
        Standby = 4,
        LowVoltage = 5,
        Error = 6
    }
}
